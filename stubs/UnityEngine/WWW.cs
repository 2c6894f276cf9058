// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine {
	/// <summary>
	/// The request runs on a background task with a 10-second timeout and uses http_proxy only for
	/// plain-HTTP URLs; progress jumps from 0 to 1, and texture is an 8 by 8 placeholder named
	/// after the URL, not a decoded image as in Unity.
	/// </summary>
	public class WWW : IDisposable {
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool done;
		internal bool disposed;
		string _error;
		byte[] _bytes = new byte[0];
		string _text;
		Texture2D _texture;

		public string url { get; private set; }

		public WWW(string url) {
			Begin(url, null);
		}

		public WWW(string url, WWWForm form) {
			Begin(url, form == null ? null : form.Content());
		}

		void Begin(string url, HttpContent content) {
			this.url = url;
			Engine.wwws.Add(this);
			var token = cancel.Token;
			Task.Run(async () => {
				try {
					var proxy = Environment.GetEnvironmentVariable("http_proxy");
					if (string.IsNullOrEmpty(proxy))
						proxy = Environment.GetEnvironmentVariable("HTTP_PROXY");
					var handler = new HttpClientHandler();
					if (!string.IsNullOrEmpty(proxy) && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) {
						handler.Proxy = new WebProxy(proxy);
						handler.UseProxy = true;
					}
					else
						handler.UseProxy = false;
					using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) }) {
						var request = new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content };
						using (var response = await client.SendAsync(request, token)) {
							_bytes = await response.Content.ReadAsByteArrayAsync(token);
							if (!response.IsSuccessStatusCode)
								_error = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
						}
					}
				}
				catch (Exception e) {
					_error = e.Message;
				}
				finally {
					done = true;
				}
			});
		}

		public bool isDone => done;
		public float progress => done ? 1f : 0f;
		public string error => done ? _error : null;

		public string text {
			get {
				if (!done)
					return "";
				if (_text == null) {
					_text = Encoding.UTF8.GetString(_bytes);
					if (_text.Length > 0 && _text[0] == '\uFEFF')
						_text = _text.Substring(1);
				}
				return _text;
			}
		}

		public Texture2D texture {
			get {
				if (_texture == null && done && _bytes.Length > 0)
					_texture = new Texture2D(8, 8) { name = url };
				return _texture;
			}
		}

		public void Dispose() {
			if (disposed)
				return;
			disposed = true;
			cancel.Cancel();
		}
	}
}
