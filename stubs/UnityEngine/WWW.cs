// Stand-in for the game engine (UnityEngine): WWW does real HTTP with HttpClient (which honours the
// standard http_proxy variable), file:// URLs read the file; WWWForm builds url-encoded form data.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static HttpClient s_client;
		static string s_proxy;

		// The client goes through the proxy named by http_proxy, read again when the variable changes
		// (a host may start its server stand-in on another port between runs).
		static HttpClient Client
		{
			get
			{
				string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
				if (s_client == null || proxy != s_proxy)
				{
					HttpClientHandler handler = new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.None };
					if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
					s_client = new HttpClient(handler) { Timeout = Timeout.InfiniteTimeSpan };
					s_proxy = proxy;
				}
				return s_client;
			}
		}

		readonly string m_url;
		readonly Task m_task;
		volatile bool m_done;
		byte[] m_bytes;
		string m_error;
		Dictionary<string, string> m_headers = new Dictionary<string, string>();
		Texture2D m_texture;
		AudioClip m_audioClip;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			m_url = url;
			HttpClient client = Client;
			m_task = Task.Run(() => Fetch(client, postData, headers));
			lock (EngineHost.s_requests) EngineHost.s_requests.Add(this);
		}

		async Task Fetch(HttpClient client, byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (m_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					m_bytes = await File.ReadAllBytesAsync(new Uri(m_url).LocalPath);
					return;
				}
				HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, m_url);
				if (postData != null) req.Content = new ByteArrayContent(postData);
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (req.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
						if (req.Content != null) req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				}
				using (HttpResponseMessage resp = await client.SendAsync(req))
				{
					Dictionary<string, string> hs = new Dictionary<string, string>();
					hs["STATUS"] = "HTTP/" + resp.Version + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_headers = hs;
					m_bytes = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
				m_bytes = new byte[0];
			}
			finally
			{
				m_done = true;
			}
		}

		// Gives pending requests up to one frame step of real time to finish, so that a frame of the
		// game takes about as long as on a device while it waits for the network.
		internal static void WaitPending()
		{
			Task[] pending;
			lock (EngineHost.s_requests)
			{
				EngineHost.s_requests.RemoveAll(w => w.m_done);
				pending = EngineHost.s_requests.ConvertAll(w => w.m_task).ToArray();
			}
			if (pending.Length > 0) Task.WaitAll(pending, 33);
		}

		public string url { get { return m_url; } }

		public bool isDone { get { return m_done; } }

		public float progress { get { return m_done ? 1f : 0f; } }

		public float uploadProgress { get { return m_done ? 1f : 0f; } }

		public string error { get { return m_done ? m_error : null; } }

		public byte[] bytes { get { return m_done ? m_bytes ?? new byte[0] : new byte[0]; } }

		public int size { get { return bytes.Length; } }

		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		public Dictionary<string, string> responseHeaders { get { return m_done ? m_headers : new Dictionary<string, string>(); } }

		// No image decoding: a blank texture.
		public Texture2D texture
		{
			get { return m_texture ?? (m_texture = new Texture2D(2, 2)); }
		}

		// No audio decoding: a blank clip.
		public AudioClip audioClip
		{
			get { return m_audioClip ?? (m_audioClip = new AudioClip()); }
		}

		public void Dispose() { }
	}

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		// A new dictionary each time, as the engine gives.
		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in m_fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}
}
