// Unity engine stand-in: UnityEngine.WWW (http(s) through HttpClient, file:// from disk, on a background task; a coroutine can yield it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : YieldInstruction, IDisposable
	{
		static readonly HttpClient s_Http = new HttpClient();

		readonly string m_Url;
		readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
		// Written by the task before m_Done is set.
		byte[] m_Bytes;
		string m_Error;
		float m_Progress;
		volatile bool m_Done;
		// A transfer takes at least MinTransferTime of game time, as over a phone's network, so that the game
		// sees its downloads in progress whatever the speed of loopback.
		const float MinTransferTime = 0.3f;
		readonly float m_ReadyTime;
		AssetBundle m_AssetBundle;

		public WWW(string url) : this(url, null, null, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null)
		{
		}

		WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			m_Url = url;
			m_ReadyTime = Time.time + MinTransferTime;
			Task.Run(() => Fetch(postData, headers, cacheFile));
		}

		// The bundle at url from the cache, or downloaded and then kept in the cache under that version.
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, null, null, Caching.FileFor(url, version));
		}

		bool Done { get { return m_Done && Time.time >= m_ReadyTime; } }
		public bool isDone { get { return Done; } }
		public float progress { get { return Done ? 1f : Mathf.Min(m_Progress, 0.99f); } }
		public string error { get { return Done ? m_Error : null; } }
		public byte[] bytes { get { return Done && m_Bytes != null ? m_Bytes : new byte[0]; } }
		public string text { get { return new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF'); } }

		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && Done && m_Bytes != null)
					m_AssetBundle = AssetBundle.FromBytes(m_Bytes, m_Url);
				return m_AssetBundle;
			}
		}

		internal override bool keepWaiting { get { return !Done; } }

		// Stops a running request.
		public void Dispose()
		{
			m_Cancel.Cancel();
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers, string cacheFile)
		{
			try
			{
				if (cacheFile != null && File.Exists(cacheFile))
				{
					m_Bytes = File.ReadAllBytes(cacheFile);
				}
				else
				{
					m_Bytes = m_Url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)
						? File.ReadAllBytes(new Uri(m_Url).LocalPath)
						: await Download(postData, headers);
					if (m_Bytes != null && cacheFile != null)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
						File.WriteAllBytes(cacheFile, m_Bytes);
					}
				}
			}
			catch (OperationCanceledException)
			{
				m_Error = "Aborted";
			}
			catch (Exception e)
			{
				m_Error = e.Message;
			}
			m_Progress = 1f;
			m_Done = true;
		}

		// The body, or null with m_Error set for an HTTP error status.
		async Task<byte[]> Download(byte[] postData, Dictionary<string, string> headers)
		{
			using (HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, m_Url))
			{
				if (postData != null)
					request.Content = new ByteArrayContent(postData);
				if (headers != null)
					foreach (KeyValuePair<string, string> header in headers)
						if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				using (HttpResponseMessage response = await s_Http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_Cancel.Token))
				{
					if ((int)response.StatusCode >= 400)
					{
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
						return null;
					}
					long? length = response.Content.Headers.ContentLength;
					using (Stream stream = await response.Content.ReadAsStreamAsync(m_Cancel.Token))
					using (MemoryStream body = new MemoryStream())
					{
						byte[] buffer = new byte[81920];
						int read;
						while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, m_Cancel.Token)) > 0)
						{
							body.Write(buffer, 0, read);
							if (length > 0)
								m_Progress = Math.Min(1f, (float)body.Length / length.Value);
						}
						return body.ToArray();
					}
				}
			}
		}
	}
}
