// Stand-in for the Unity engine: WWW and WWWForm, a real HTTP request (HttpClient through the proxy named by http_proxy), usable as a yield.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
		/// <summary>
		/// The encoding argument is ignored here and values are always URL-encoded as UTF-8, while
		/// Unity encodes with the given encoding.
		/// </summary>
		public void AddField(string fieldName, string value, Encoding e)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

		public byte[] data => Encoding.UTF8.GetBytes(body.ToString());
		public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
	}

	public class WWW : CustomYieldInstruction
	{
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

		volatile bool done;
		byte[] m_Bytes = new byte[0];
		string m_Error;

		public bool isDone => done;
		public override bool keepWaiting => !done;
		public string error => done ? m_Error : null;
		public string text => done ? new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF') : "";

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (postData != null)
				{
					req.Content = new ByteArrayContent(postData);
					req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (var h in headers)
					{
						if (req.Content != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						{
							req.Content.Headers.Remove("Content-Type");
							req.Content.Headers.TryAddWithoutValidation("Content-Type", h.Value);
						}
						else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			}
			catch (Exception e) { m_Error = e.Message; done = true; return; }
			Send(req);
		}

		// One client per proxy setting; http_proxy (or HTTP_PROXY) is read when the request starts.
		static HttpClient Client()
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
			lock (clients)
			{
				if (!clients.TryGetValue(proxy, out HttpClient c))
				{
					HttpClientHandler handler = new HttpClientHandler { UseProxy = true };
					if (proxy != "") handler.Proxy = new WebProxy(new Uri(proxy)) { BypassProxyOnLocal = false };
					clients[proxy] = c = new HttpClient(handler);
				}
				return c;
			}
		}

		async void Send(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage res = await Client().SendAsync(req).ConfigureAwait(false))
				{
					m_Bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!res.IsSuccessStatusCode) m_Error = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e) { m_Error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			finally { req.Dispose(); done = true; }
		}
	}
}
