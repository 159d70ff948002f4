// Stand-in for the game's PHP web backend: a loopback HTTP/1.1 server, the game's http_proxy, that answers the account endpoints.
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
			if (args.Length > 0 && int.TryParse(args[0], out int p)) port = p;

			var backend = new Backend();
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
			Console.WriteLine("AccountServer listening on 127.0.0.1:" + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				Task.Run(() => Serve(client, backend));
			}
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

						byte[] body = ReadBody(input, headers);
						if (body == null)
						{
							Write(stream, 400, "Bad Request", "bad body", true);
							return;
						}
						bool close = headers.TryGetValue("Connection", out string c) && c.Equals("close", StringComparison.OrdinalIgnoreCase);

						Uri uri = TargetUri(parts[1]);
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

		// Absolute form, as a proxy gets it.
		static Uri TargetUri(string target)
		{
			if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				return Uri.TryCreate(target, UriKind.Absolute, out Uri abs) ? abs : null;
			return null;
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
