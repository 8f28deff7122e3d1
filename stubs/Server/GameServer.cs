// Stand-in for the game's server and download host: a loopback HTTP server that serves the downloadable content (www/) and answers the cloud service's actions from data files (data/).
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace Server
{
	/// <summary>
	/// GET /path sends the file www/path; POST /API_VERSION/ with a JSON request runs a cloud action
	/// (CloudActions) and answers {"code", "time", "data"} or, for a batch, {"code", "time",
	/// "results": [{"code", "data"}...]}. The content and data are the folders Server/www and
	/// Server/data beside the assembly.
	/// </summary>
	public sealed class GameServer : IDisposable
	{
		public const int DefaultPort = 8888;

		readonly HttpListener m_Listener = new HttpListener();
		readonly string m_Www;
		readonly CloudActions m_Actions;
		readonly Thread m_Thread;

		GameServer(int port)
		{
			string root = Path.Combine(AppContext.BaseDirectory, "Server");
			m_Www = Path.GetFullPath(Path.Combine(root, "www")) + Path.DirectorySeparatorChar;
			m_Actions = new CloudActions(Path.Combine(root, "data"));
			Port = port;

			m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_Listener.Prefixes.Add("http://localhost:" + port + "/");
			m_Listener.Start();
			m_Thread = new Thread(Listen) { IsBackground = true, Name = "GameServer" };
			m_Thread.Start();
		}

		public int Port { get; private set; }

		/// <summary>
		/// Starts serving on 127.0.0.1 (and localhost) at the port.
		/// </summary>
		public static GameServer Start(int port = DefaultPort)
		{
			return new GameServer(port);
		}

		public void Stop()
		{
			if (m_Listener.IsListening)
			{
				m_Listener.Stop();
			}
			m_Listener.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		void Listen()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = m_Listener.GetContext();
				}
				catch (Exception)
				{
					// stopped
					return;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				if (context.Request.HttpMethod == "POST")
				{
					Answer(context);
				}
				else
				{
					SendFile(context.Request.Url.AbsolutePath, response);
				}
				response.Close();
			}
			catch (Exception e) when (m_Listener.IsListening)
			{
				// The answer may have begun (its headers sent) when the client went: the connection is dropped.
				Console.Error.WriteLine("GameServer: " + context.Request.Url + ": " + e);
				response.Abort();
			}
			catch (Exception)
			{
				// stopped while answering: the connection is gone
				return;
			}
		}

		void SendFile(string urlPath, HttpListenerResponse response)
		{
			string path = Path.GetFullPath(Path.Combine(m_Www, Uri.UnescapeDataString(urlPath).TrimStart('/')));
			if (!path.StartsWith(m_Www, StringComparison.Ordinal) || !File.Exists(path))
			{
				response.StatusCode = 404;
				return;
			}
			byte[] content = File.ReadAllBytes(path);
			response.ContentType = path.EndsWith(".png", StringComparison.Ordinal) ? "image/png"
				: path.EndsWith(".json", StringComparison.Ordinal) ? "application/json" : "application/octet-stream";
			response.ContentLength64 = content.Length;
			response.OutputStream.Write(content, 0, content.Length);
		}

		void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			string[] segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
			if (segments.Length != 1 || !m_Actions.IsApiVersion(segments[0]))
			{
				response.StatusCode = 404;
				return;
			}

			Stream body = context.Request.InputStream;
			if (context.Request.Headers["Content-Encoding"] == "gzip")
			{
				body = new GZipStream(body, CompressionMode.Decompress);
			}
			string text;
			using (StreamReader reader = new StreamReader(body, Encoding.UTF8))
			{
				text = reader.ReadToEnd();
			}

			JsonObject answer = m_Actions.Answer(text, context.Request.Url.Authority);
			answer["time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			byte[] content = Encoding.UTF8.GetBytes(answer.ToJsonString());
			response.ContentType = "application/json";
			response.ContentLength64 = content.Length;
			response.OutputStream.Write(content, 0, content.Length);
		}
	}
}
