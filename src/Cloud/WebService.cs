/*
 * Sends a request and reports its result through the answered callback. The constructor picks the
 * service to use, from a setting or else from the configuration. Send builds the URL, headers and
 * JSON body (gzipped when the configuration asks), posts it with WWW, and polls once per frame
 * until the post is done or the time runs out. A missing host, a timeout or a transport error is
 * reported with a null answer. Otherwise the answer is parsed, it sets the server clock, and its
 * own "code" becomes the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Extensions.Json;
using UnityEngine;

namespace Cloud
{
    /// <summary>
    /// Sends each request as JSON in an HTTP POST to the service's base URL and API version
    /// (http://URL_Base/ApiVersion/). The service answers {"code", "time", "data" | "results"}.
    /// </summary>
    public class WebService : Service
    {
        const string SETTINGS_FILE = "cloud";
        const string SERVICE = "service";

        readonly Config m_Config;
        readonly ServiceType m_ServiceType;

        public WebService(Config config)
        {
            m_Config = config;

            // The service used is a setting ("service" of the "cloud" settings, a ServiceType name);
            // without it, the configuration's own.
            string service = GlobalSettings.Load(SETTINGS_FILE).GetString(SERVICE, null);
            // A setting that names no ServiceType member makes Enum.Parse throw, and the
            // constructor with it.
            m_ServiceType = string.IsNullOrEmpty(service) ? config.ServiceType : (ServiceType)Enum.Parse(typeof(ServiceType), service);
        }

        public override IEnumerator Send(object request, float timeout, Action<E_HttpResultCode, JsonNode> answered)
        {
            string host = m_Config.URL_Base(m_ServiceType);
            if (string.IsNullOrEmpty(host))
            {
                // Base.Send sends again on ServiceUnavailable, up to its MaxSendTimes.
                answered(E_HttpResultCode.ServiceUnavailable, null);
                yield break;
            }
            string url = "http://" + host + "/" + m_Config.ApiVersion(m_ServiceType) + "/";

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            headers["Connection"] = m_Config.SendKeepAlive ? "keep-alive" : "close";
            byte[] body = Encoding.UTF8.GetBytes(request.ToJson());
            if (m_Config.UseCompression)
            {
                headers["Content-Encoding"] = "gzip";
                body = Compress(body);
            }

            WWW www = new WWW(url, body, headers);
            // realtimeSinceStartup ignores Time.timeScale, so a paused game still times out.
            float start = Time.realtimeSinceStartup;
            while (!www.isDone)
            {
                if (Time.realtimeSinceStartup - start > timeout)
                {
                    www.Dispose();
                    answered(E_HttpResultCode.RequestTimeout, null);
                    yield break;
                }
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Cloud: " + url + ": " + www.error);
                www.Dispose();
                answered(E_HttpResultCode.ServiceUnavailable, null);
                yield break;
            }

            JsonNode answer = JsonNode.Parse(www.text);
            www.Dispose();
            CloudDateTime.ServerTimeReceived(DateTimeOffset.FromUnixTimeSeconds((long)answer["time"]).UtcDateTime);
            // The result code comes from the body's "code", not from the HTTP status.
            answered((E_HttpResultCode)(int)answer["code"], answer);
        }

        static byte[] Compress(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (GZipStream gzip = new GZipStream(stream, CompressionMode.Compress))
                {
                    gzip.Write(data, 0, data.Length);
                }
                // The inner using closes the gzip stream first, so its footer is written before
                // ToArray.
                return stream.ToArray();
            }
        }
    }
}
