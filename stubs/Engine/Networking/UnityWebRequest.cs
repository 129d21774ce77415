// Stand-in for the Unity engine: UnityEngine.Networking (UnityWebRequest and its handlers), over HttpClient.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text => data == null ? null : Encoding.UTF8.GetString(data);
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	public interface IMultipartFormSection
	{
		string sectionName { get; }
		byte[] sectionData { get; }
		string fileName { get; }
		string contentType { get; }
	}

	public class MultipartFormFileSection : IMultipartFormSection
	{
		public MultipartFormFileSection(string name, byte[] data, string fileName, string contentType)
		{
			sectionName = name; sectionData = data; this.fileName = fileName; this.contentType = contentType;
		}
		public string sectionName { get; }
		public byte[] sectionData { get; }
		public string fileName { get; }
		public string contentType { get; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
		public override bool isDone => webRequest.isDone;
	}

	// The exchange runs on the thread pool; scripts poll isDone from the main thread.
	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public string url { get; set; }
		public string method { get; set; }
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		byte[] body;
		string bodyType;
		readonly CancellationTokenSource cts = new CancellationTokenSource();
		volatile bool done, aborted;
		long contentLength = -1, received;
		float progress = -1;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer(), body = formData.data };
			r.bodyType = formData.headers["Content-Type"];
			return r;
		}

		// Unity's layout: a random 40-character boundary, form-data parts, closing boundary.
		public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
		{
			const string abc = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
			var b = new StringBuilder();
			for (int i = 0; i < 40; i++) b.Append(abc[System.Random.Shared.Next(abc.Length)]);
			string boundary = b.ToString();
			var ms = new MemoryStream();
			void W(string s) { var x = Encoding.UTF8.GetBytes(s); ms.Write(x, 0, x.Length); }
			foreach (var s in multipartFormSections)
			{
				W("\r\n--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + s.sectionName + "\"");
				if (s.fileName != null) W("; filename=\"" + s.fileName + "\"");
				W("\r\n");
				if (s.contentType != null) W("Content-Type: " + s.contentType + "\r\n");
				W("\r\n");
				ms.Write(s.sectionData, 0, s.sectionData.Length);
			}
			W("\r\n--" + boundary + "--\r\n");
			return new UnityWebRequest(uri, "POST")
			{
				downloadHandler = new DownloadHandlerBuffer(), body = ms.ToArray(), bodyType = "multipart/form-data; boundary=" + boundary
			};
		}

		public static string EscapeURL(string s) => Uri.EscapeDataString(s).Replace("%20", "+");

		public Result result { get; private set; } = Result.InProgress;
		public bool isNetworkError => result == Result.ConnectionError;
		public bool isHttpError => result == Result.ProtocolError;
		// a script polling a request still in flight marks the frame as waiting, as a yield on it does
		public bool isDone { get { if (!done) EngineLoop.ioWaiting = true; return done; } }
		public string error { get; private set; }
		public long responseCode { get; private set; }
		public ulong downloadedBytes => (ulong)Interlocked.Read(ref received);
		public float downloadProgress => done ? 1f : progress < 0 ? -1f : contentLength > 0 ? (float)Interlocked.Read(ref received) / contentLength : 0f;

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			progress = 0;
			if (timeout > 0) cts.CancelAfter(timeout * 1000);
			Task.Run(Exchange);
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		[Obsolete("Use SendWebRequest.")]
		public UnityWebRequestAsyncOperation Send() => SendWebRequest();

		async Task Exchange()
		{
			try
			{
				var msg = new HttpRequestMessage(new HttpMethod(method), url);
				if (body != null)
				{
					msg.Content = new ByteArrayContent(body);
					msg.Content.Headers.TryAddWithoutValidation("Content-Type", bodyType);
				}
				using var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token);
				responseCode = (long)resp.StatusCode;
				contentLength = resp.Content.Headers.ContentLength ?? -1;
				var buf = new MemoryStream();
				using (var st = await resp.Content.ReadAsStreamAsync(cts.Token))
				{
					var chunk = new byte[81920];
					int n;
					while ((n = await st.ReadAsync(chunk, cts.Token)) > 0)
					{
						buf.Write(chunk, 0, n);
						Interlocked.Add(ref received, n);
					}
				}
				if (downloadHandler != null) downloadHandler.data = buf.ToArray();
				if (responseCode >= 400)
				{
					error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
					result = Result.ProtocolError;
				}
				else result = Result.Success;
			}
			catch (Exception e)
			{
				error = aborted ? "Request aborted"
					: cts.IsCancellationRequested ? "Request timeout"
					: e.InnerException is SocketException se && se.SocketErrorCode == SocketError.HostNotFound ? "Cannot resolve destination host"
					: "Cannot connect to destination host";
				result = Result.ConnectionError;
			}
			done = true;
		}

		public void Abort()
		{
			if (done) return;
			aborted = true;
			cts.Cancel();
		}

		/// <summary>
		/// In this stub Dispose only cancels a request that is still running. Unity's Dispose also
		/// disposes the download handler, unless disposeDownloadHandlerOnDispose is false; here
		/// downloadHandler and its data stay readable.
		/// </summary>
		public void Dispose() => Abort();
	}
}
