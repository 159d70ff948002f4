// Stand-in for the game's PHP web backend: a loopback HTTP/1.1 server (also usable as the game's http_proxy) that answers the account endpoints.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace AccountServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			System.Globalization.CultureInfo.DefaultThreadCurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
			int port = 8088;
			string db = Environment.GetEnvironmentVariable("ACCOUNT_DB");
			string envPort = Environment.GetEnvironmentVariable("ACCOUNT_PORT");
			if (!string.IsNullOrEmpty(envPort) && !int.TryParse(envPort, out port))
			{
				Console.Error.WriteLine("ACCOUNT_PORT is not a number: " + envPort);
				return 2;
			}
			for (int i = 0; i < args.Length; i++)
			{
				string a = args[i];
				if ((a == "--port" || a == "-p") && i + 1 < args.Length) { a = args[++i]; if (!int.TryParse(a, out port)) return Usage(); }
				else if (a == "--db" && i + 1 < args.Length) db = args[++i];
				else if (a == "--help" || a == "-h") return Usage();
				else if (int.TryParse(a, out int p)) port = p;
				else db = a;
			}

			var backend = new Backend(string.IsNullOrEmpty(db) ? null : db);
			var listener = new TcpListener(IPAddress.Loopback, port);
			try
			{
				listener.Start();
			}
			catch (SocketException e)
			{
				Console.Error.WriteLine("AccountServer: cannot listen on 127.0.0.1:" + port + ": " + e.Message);
				return 1;
			}
			Console.WriteLine("AccountServer listening on 127.0.0.1:" + port + (db != null && db != "" ? " (accounts file " + db + ")" : " (accounts in memory only)"));
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => Serve(client, backend));
			}
		}

		static int Usage()
		{
			Console.Error.WriteLine("usage: AccountServer [--port N | N] [--db FILE | FILE]   (env ACCOUNT_PORT, ACCOUNT_DB; default port 8088)");
			return 2;
		}

		// One connection: requests one after another while the client keeps it alive.
		static void Serve(TcpClient client, Backend backend)
		{
			using (client)
			{
				try
				{
					client.ReceiveTimeout = 30000;
					var stream = client.GetStream();
					var input = new BufferedStream(stream);
					while (true)
					{
						string requestLine = ReadLine(input);
						if (requestLine == null) return;
						if (requestLine.Length == 0) continue;
						string[] parts = requestLine.Split(' ');
						if (parts.Length != 3 || !parts[2].StartsWith("HTTP/1."))
						{
							Write(stream, 400, "Bad Request", "bad request line", true);
							return;
						}
						string method = parts[0].ToUpperInvariant();
						var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						string line;
						while ((line = ReadLine(input)) != null && line.Length > 0)
						{
							int colon = line.IndexOf(':');
							if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
						}
						if (line == null) return;

						if (headers.TryGetValue("Expect", out string expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
						{
							byte[] cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
							stream.Write(cont, 0, cont.Length);
						}
						byte[] body = ReadBody(input, headers);
						if (body == null)
						{
							Write(stream, 400, "Bad Request", "bad body", true);
							return;
						}
						bool close = parts[2] == "HTTP/1.0" || (headers.TryGetValue("Connection", out string c) && c.Equals("close", StringComparison.OrdinalIgnoreCase))
							|| (headers.TryGetValue("Proxy-Connection", out string pc) && pc.Equals("close", StringComparison.OrdinalIgnoreCase));

						if (method == "CONNECT")
						{
							Write(stream, 405, "Method Not Allowed", "tunnels are not supported", true);
							return;
						}

						Uri uri = TargetUri(parts[1], headers);
						if (uri == null)
						{
							Write(stream, 400, "Bad Request", "bad target", close);
							if (close) return;
							continue;
						}

						var fields = new Dictionary<string, string>(StringComparer.Ordinal);
						ParseForm(uri.Query.TrimStart('?'), fields);
						if (body.Length > 0)
						{
							string type = headers.TryGetValue("Content-Type", out string t) ? t : "";
							if (type.Length == 0 || type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
								ParseForm(Encoding.UTF8.GetString(body), fields);
						}

						int status;
						string reply = backend.Handle(uri.AbsolutePath, fields, out status);
						Console.WriteLine(method + " " + uri.GetLeftPart(UriPartial.Path) + " -> " + status + " " + Short(reply));
						Write(stream, status, status == 200 ? "OK" : "Not Found", reply, close);
						if (close) return;
					}
				}
				catch (IOException)
				{
				}
				catch (SocketException)
				{
				}
				catch (ObjectDisposedException)
				{
				}
			}
		}

		// Absolute form (proxy) or origin form with the Host header.
		static Uri TargetUri(string target, Dictionary<string, string> headers)
		{
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
				return Uri.TryCreate(target, UriKind.Absolute, out Uri abs) ? abs : null;
			if (!target.StartsWith("/")) return null;
			string host = headers.TryGetValue("Host", out string h) && h.Length > 0 ? h : "localhost";
			return Uri.TryCreate("http://" + host + target, UriKind.Absolute, out Uri u) ? u : null;
		}

		static string ReadLine(Stream s)
		{
			var sb = new StringBuilder();
			while (true)
			{
				int b = s.ReadByte();
				if (b < 0) return sb.Length == 0 ? null : sb.ToString();
				if (b == '\n') break;
				if (b != '\r') sb.Append((char)b);
				if (sb.Length > 65536) throw new IOException("line too long");
			}
			return sb.ToString();
		}

		static byte[] ReadBody(Stream s, Dictionary<string, string> headers)
		{
			if (headers.TryGetValue("Transfer-Encoding", out string te) && te.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0)
			{
				var ms = new MemoryStream();
				while (true)
				{
					string sizeLine = ReadLine(s);
					if (sizeLine == null) return null;
					int semi = sizeLine.IndexOf(';');
					if (semi >= 0) sizeLine = sizeLine.Substring(0, semi);
					if (!int.TryParse(sizeLine.Trim(), System.Globalization.NumberStyles.HexNumber, null, out int size) || size < 0) return null;
					if (size == 0)
					{
						string trailer;
						while ((trailer = ReadLine(s)) != null && trailer.Length > 0) { }
						return ms.ToArray();
					}
					byte[] chunk = ReadExactly(s, size);
					if (chunk == null) return null;
					ms.Write(chunk, 0, chunk.Length);
					ReadLine(s);
				}
			}
			if (headers.TryGetValue("Content-Length", out string cl))
			{
				if (!int.TryParse(cl, out int length) || length < 0 || length > 1 << 20) return null;
				return ReadExactly(s, length);
			}
			return new byte[0];
		}

		static byte[] ReadExactly(Stream s, int length)
		{
			byte[] buf = new byte[length];
			int got = 0;
			while (got < length)
			{
				int n = s.Read(buf, got, length - got);
				if (n <= 0) return null;
				got += n;
			}
			return buf;
		}

		public static void ParseForm(string text, Dictionary<string, string> fields)
		{
			if (string.IsNullOrEmpty(text)) return;
			foreach (string pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				fields[Decode(key)] = Decode(value);
			}
		}

		static string Decode(string s)
		{
			try
			{
				return Uri.UnescapeDataString(s.Replace('+', ' '));
			}
			catch (UriFormatException)
			{
				return s;
			}
		}

		static void Write(Stream stream, int status, string reason, string text, bool close)
		{
			byte[] body = Encoding.UTF8.GetBytes(text);
			string head = "HTTP/1.1 " + status + " " + reason + "\r\n"
				+ "Content-Type: text/html; charset=utf-8\r\n"
				+ "Content-Length: " + body.Length + "\r\n"
				+ (close ? "Connection: close\r\n" : "Connection: keep-alive\r\n")
				+ "\r\n";
			byte[] h = Encoding.ASCII.GetBytes(head);
			stream.Write(h, 0, h.Length);
			stream.Write(body, 0, body.Length);
			stream.Flush();
		}

		static string Short(string s)
		{
			s = s.Replace("\n", " ");
			return s.Length > 80 ? s.Substring(0, 80) + "..." : s;
		}
	}
}
