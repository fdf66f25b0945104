// Stand-in for the Unity engine: UnityWebRequest sends through HttpClient on a task; the frame loop polls isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		static int inFlightCount;
		internal static int inFlight => Volatile.Read(ref inFlightCount);

		readonly Dictionary<string, string> headers = new Dictionary<string, string>();
		volatile bool done;

		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
		{
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public bool isDone => done;
		public Result result { get; private set; } = Result.InProgress;
		public bool isNetworkError => result == Result.ConnectionError;
		public bool isHttpError => result == Result.ProtocolError;
		public long responseCode { get; private set; }
		public string error { get; private set; }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request completes in this stub, while Unity reports
		/// progress as the bytes arrive.
		/// </summary>
		public float downloadProgress => done ? 1f : 0f;

		public void SetRequestHeader(string name, string value) { headers[name] = value; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			var op = new UnityWebRequestAsyncOperation();
			Interlocked.Increment(ref inFlightCount);
			Task.Run(async () =>
			{
				try { await Send(); }
				catch (Exception)
				{
					result = Result.ConnectionError;
					error = "Cannot connect to destination host";
				}
				finally
				{
					done = true;
					op.isDone = true;
					Interlocked.Decrement(ref inFlightCount);
				}
			});
			return op;
		}

		async Task Send()
		{
			using var request = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url);
			if (uploadHandler?.data != null)
			{
				request.Content = new ByteArrayContent(uploadHandler.data);
			}
			foreach (var h in headers)
				if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
				{
					request.Content.Headers.Remove(h.Key);
					request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			using var response = await client.SendAsync(request);
			var body = await response.Content.ReadAsByteArrayAsync();
			responseCode = (long)response.StatusCode;
			if (downloadHandler != null) downloadHandler.data = body;
			if (responseCode >= 400)
			{
				result = Result.ProtocolError;
				error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
			}
			else result = Result.Success;
		}

		/// <summary>
		/// Dispose does nothing in this stub, unlike Unity, which releases the request and by
		/// default also disposes its download and upload handlers.
		/// </summary>
		public void Dispose() { }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UploadHandler
	{
		public byte[] data { get; protected set; }
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { this.data = data; }
	}

	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
		public string text => data == null ? null : Encoding.UTF8.GetString(data);
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	// The downloaded bytes are not decoded; the texture is a plain object.
	public class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D tex;
		public Texture2D texture => data == null ? null : tex ??= new Texture2D();

		public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
	}

	public class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(), null);
	}
}
