// Stand-in for the Unity engine: WWW and WWWForm, real HTTP requests with HttpClient.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

/// <summary>
/// WWWForm builds a URL-encoded body, and each WWW starts its HttpClient request in the
/// constructor. isDone caches the finished response, which backs the other getters.
/// </summary>
public sealed class WWWForm {
	StringBuilder m_data = new StringBuilder();
	public void AddField(string fieldName, string value) {
		if (m_data.Length > 0) m_data.Append('&');
		m_data.Append(WWW.EscapeURL(fieldName)).Append('=').Append(WWW.EscapeURL(value));
	}
	public void AddField(string fieldName, int value) { AddField(fieldName, value.ToString()); }
	public byte[] data { get { return Encoding.UTF8.GetBytes(m_data.ToString()); } }
	public Dictionary<string, string> headers { get { Dictionary<string, string> h = new Dictionary<string, string>(); h["Content-Type"] = "application/x-www-form-urlencoded"; return h; } }
}

public sealed class WWW : IDisposable {
	static readonly HttpClient s_client = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.None });
	class Response { public byte[] bytes; public string error; public Dictionary<string, string> headers = new Dictionary<string, string>(); }
	readonly Task<Response> m_task;
	Response m_response;

	public string url { get; private set; }
	public WWW(string url) : this(url, null, null) { }
	public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
	public WWW(string url, byte[] postData) : this(url, postData, null) { }
	public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
		this.url = url;
		m_task = Send(url, postData, headers);
	}

	static async Task<Response> Send(string url, byte[] postData, Dictionary<string, string> headers) {
		Response r = new Response();
		try {
			HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
			if (postData != null) {
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers) {
					if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { req.Content.Headers.Remove(h.Key); req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
					else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			using (HttpResponseMessage res = await s_client.SendAsync(req).ConfigureAwait(false)) {
				r.bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				r.headers["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
				foreach (KeyValuePair<string, IEnumerable<string>> h in res.Headers) foreach (string v in h.Value) r.headers[h.Key.ToUpperInvariant()] = v;
				foreach (KeyValuePair<string, IEnumerable<string>> h in res.Content.Headers) foreach (string v in h.Value) r.headers[h.Key.ToUpperInvariant()] = v;
				if (!res.IsSuccessStatusCode) r.error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
		} catch (Exception e) {
			r.error = e.InnerException != null ? e.InnerException.Message : e.Message;
			r.bytes = new byte[0];
		}
		return r;
	}

	public bool isDone { get { if (m_response == null && m_task.IsCompleted) m_response = m_task.Result; return m_response != null; } }
	/// <summary>
	/// Progress is only ever 0 or 1 here, unlike Unity, which reports partial progress.
	/// </summary>
	public float progress { get { return isDone ? 1 : 0; } }
	public string error { get { return isDone ? m_response.error : null; } }
	public byte[] bytes { get { return isDone ? m_response.bytes : new byte[0]; } }
	public string text { get { return isDone ? Encoding.UTF8.GetString(m_response.bytes).TrimStart('\uFEFF') : ""; } }
	public Dictionary<string, string> responseHeaders { get { return isDone ? m_response.headers : new Dictionary<string, string>(); } }
	/// <summary>
	/// Always a blank 2x2 texture named after the URL; the response is not decoded, unlike Unity.
	/// </summary>
	public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.name = url; return t; } }
	public AssetBundle assetBundle { get { return isDone && error == null ? new AssetBundle() : null; } }
	public void Dispose() { }

	/// <summary>
	/// Version and crc are ignored and nothing is cached.
	/// </summary>
	public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
	public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
	public static string UnEscapeURL(string s) { return WebUtility.UrlDecode(s); }
}
}
