// Stand-in for the Unity engine: WWW and WWWForm. The request is made at once (real HTTP for http:,
// a file read for file:) and reports done on the next frame. Redirects (set by the host) points an
// address the code names at this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine {
	public class WWWForm {
		internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers { get; } = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
		public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", m_Fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); } }
	}

	public class WWW : CustomYieldInstruction, IDisposable {
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly int m_DoneFrame;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		public string url { get; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
		// URL prefix -> the prefix it is asked at instead.
		public static readonly Dictionary<string, string> Redirects = new Dictionary<string, string>();

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form?.data, form?.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			this.url = url;
			foreach (var r in Redirects) if (url.StartsWith(r.Key, StringComparison.OrdinalIgnoreCase)) url = r.Value + url.Substring(r.Key.Length);
			m_DoneFrame = Time.frameCount + 1;
			try {
				if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
					string path = new Uri(url).LocalPath;
					if (File.Exists(path)) { m_Bytes = File.ReadAllBytes(path); m_File = path; }
					else if (Directory.Exists(path)) m_Bundle = AssetBundle.FromFolder(path);
					else m_Error = "Couldn't open file " + path;
				} else {
					var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (postData != null) {
						req.Content = new ByteArrayContent(postData);
						string ct = headers != null && headers.TryGetValue("Content-Type", out string c) ? c : "application/x-www-form-urlencoded";
						req.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
					}
					if (headers != null) foreach (var h in headers.Where(h => h.Key != "Content-Type")) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					// The request blocks the calling thread until the whole response arrives,
					// unlike Unity, where WWW downloads in the background.
					using (HttpResponseMessage resp = s_Client.Send(req)) {
						m_Bytes = resp.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						foreach (var h in resp.Headers.Concat(resp.Content.Headers)) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
						if (!resp.IsSuccessStatusCode) m_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			} catch (Exception e) {
				m_Error = e.Message;
			}
		}

		AssetBundle m_Bundle;
		string m_File;
		public bool isDone { get { return Time.frameCount >= m_DoneFrame; } }
		public override bool keepWaiting { get { return !isDone; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public float uploadProgress { get { return progress; } }
		public string error { get { return m_Error; } }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes); } }
		public byte[] bytes { get { return m_Bytes; } }
		public int bytesDownloaded { get { return m_Bytes.Length; } }
		public AssetBundle assetBundle { get { return m_Bundle ?? (m_File == null ? null : m_Bundle = AssetBundle.FromFile(m_File)); } }
		/// <summary>
		/// This stub always gives a fresh blank 2×2 texture and never decodes the downloaded bytes,
		/// unlike Unity.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(2, 2) { name = url }; } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s); }
		/// <summary>
		/// The version and the cache are ignored in this stub: every call downloads anew.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
	}
}
