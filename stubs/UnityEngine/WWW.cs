// Stand-in for Unity's WWW and WWWForm: a real HTTP GET (or POST of the form) over HttpClient in the
// background; isDone, text, error and responseHeaders once it has finished. Yieldable in coroutines.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		internal HttpContent content() { return new FormUrlEncodedContent(fields); }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		volatile bool done;
		byte[] body = new byte[0];
		string err;
		Dictionary<string, string> headers;

		public WWW(string url) : this(url, (WWWForm) null) { }
		public WWW(string url, WWWForm form) {
			this.url = url;
			Task.Run(async () => {
				try {
					using (var resp = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.content())) {
						body = await resp.Content.ReadAsByteArrayAsync();
						var h = new Dictionary<string, string> { ["STATUS"] = "HTTP/1.1 " + (int) resp.StatusCode + " " + resp.ReasonPhrase };
						foreach (var kv in resp.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
						foreach (var kv in resp.Content.Headers) h[kv.Key.ToUpperInvariant()] = string.Join(", ", kv.Value);
						headers = h;
						if (!resp.IsSuccessStatusCode) err = (int) resp.StatusCode + " " + resp.ReasonPhrase;
					}
				} catch (Exception e) {
					err = e.GetBaseException().Message;
				}
				done = true;
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public string error { get { return done ? err : null; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		// Header names in upper case, as Unity's WWW gives them; "STATUS" holds the status line.
		public Dictionary<string, string> responseHeaders { get { return done && headers != null ? headers : new Dictionary<string, string>(); } }
		public void Dispose() { }
	}
}
