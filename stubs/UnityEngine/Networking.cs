// Stand-in for the engine's web requests: a real HTTP request through System.Net.Http, which a
// coroutine can wait on.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		internal byte[] data = new byte[0];
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public class UploadHandler
	{
		internal byte[] data;
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal Task task;
		public override bool isDone { get { return task.IsCompleted; } }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbPOST = "POST";
		public DownloadHandler downloadHandler;
		public UploadHandler uploadHandler;
		public int timeout;
		public bool isNetworkError { get; private set; }
		public bool isHttpError { get; private set; }
		public long responseCode { get; private set; }
		string url, method;
		Dictionary<string, string> headers = new Dictionary<string, string>();

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public void SetRequestHeader(string name, string value) { headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest() {
			return new UnityWebRequestAsyncOperation { task = Send() };
		}

		async Task Send() {
			try {
				using (var client = new HttpClient()) {
					// A timeout of 0 leaves HttpClient's own default of 100 seconds in place,
					// whereas in Unity 0 means no timeout.
					if (timeout > 0) client.Timeout = TimeSpan.FromSeconds(timeout);
					var req = new HttpRequestMessage(new HttpMethod(method), url);
					if (uploadHandler != null) req.Content = new ByteArrayContent(uploadHandler.data);
					foreach (KeyValuePair<string, string> h in headers)
						if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null) {
							req.Content.Headers.Remove(h.Key);
							req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					HttpResponseMessage rsp = await client.SendAsync(req).ConfigureAwait(false);
					responseCode = (long)rsp.StatusCode;
					isHttpError = responseCode >= 400;
					if (downloadHandler != null) downloadHandler.data = await rsp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				}
			}
			catch (Exception) {
				isNetworkError = true;
			}
		}

		/// <summary>
		/// Dispose does nothing here.
		/// </summary>
		public void Dispose() { }
	}
}
