/*
 * Builds GET and POST request objects for translation text of a given kind, falling back to the
 * configured app version when appVersion is null.
 */
using Cloud;
using CloudAction.Translations;
using LitJson;
using CloudAction;

namespace CloudRequest
{
    public class Translations
    {
        public static object GetTranslation(string kind, long crc, string appVersion = null)
        {
            // crc is the local list's checksum; Download leaves Records unset when the reply has
            // no Texts.
            return new { action = "getTranslation", productId = CloudTelrotro.Config.ProductID, version = appVersion ?? CloudTelrotro.Config.AppVersion, method = Send.Method.Get, crc = crc, kind = kind };
        }

        public static object UploadTranslation(string kind, string textsJson, string appVersion = null)
        {
            return new { action = "uploadTranslation", productId = CloudTelrotro.Config.ProductID, version = appVersion ?? CloudTelrotro.Config.AppVersion, method = Send.Method.Post, kind = kind, textsJson = textsJson };
        }
    }
}
