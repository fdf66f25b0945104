using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
	public partial class UnityWebRequest : IDisposable
	{
		public bool isNetworkError { get; set; }
		public bool isHttpError { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public void Dispose() { }
		public UnityWebRequestAsyncOperation SendWebRequest() { throw new System.NotImplementedException(); }
	}
	public partial class DownloadHandler
	{
		public byte[] data { get; set; }
	}
	public partial class DownloadHandlerTexture : UnityEngine.Networking.DownloadHandler
	{
		public static Texture2D GetContent(UnityWebRequest www) { throw new System.NotImplementedException(); }
	}
	public partial class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) { throw new System.NotImplementedException(); }
	}
}
