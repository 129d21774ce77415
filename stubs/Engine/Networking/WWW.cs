// Stand-in for the Unity engine: the legacy UnityEngine.WWW download and WWWForm, over UnityWebRequest.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder fields = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (fields.Length > 0) fields.Append('&');
			fields.Append(UnityWebRequest.EscapeURL(fieldName)).Append('=').Append(UnityWebRequest.EscapeURL(value));
		}

		public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = "application/x-www-form-urlencoded" };
		public byte[] data => Encoding.UTF8.GetBytes(fields.ToString());
	}

	// Starts a GET at once; isDone turns true when the exchange on the thread pool ends.
	public class WWW
	{
		readonly UnityWebRequest req;

		public WWW(string url)
		{
			req = UnityWebRequest.Get(url);
			req.SendWebRequest();
		}

		public bool isDone => req.isDone;
		public float progress => Math.Max(0f, req.downloadProgress);
		public string error => req.isDone && req.result != UnityWebRequest.Result.Success ? req.error : null;
		public byte[] bytes => req.downloadHandler.data ?? Array.Empty<byte>();
	}
}
