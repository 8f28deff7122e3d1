/*
 * Builds request objects for fetching and uploading settings of one type. A null appVersion falls
 * back to the configured app version, so a caller can ask for data of another version.
 */
using Cloud;
using CloudAction.Settings;
using LitJson;
using CloudAction;

namespace CloudRequest
{
    /// <summary>
    /// Запросы для синхронизации настроек
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Запросить настройки с сервера
        /// </summary>
        public static object GetSettings(string settingsType, long cachedVersion, string appVersion = null)
        {
            // Fetch passes typeof(T).Name as settingsType and only parses Settings when the
            // returned Version differs from cachedVersion.
            return new { action = "getSettings", productId = CloudTelrotro.Config.ProductID, version = appVersion ?? CloudTelrotro.Config.AppVersion, method = Send.Method.Get, settingsType = settingsType, cachedVersion = cachedVersion  };
        }

        /// <summary>
        /// Запрос на отправку настроек на сервер
        /// </summary>
        public static object UploadSettings(string settingsType, string settingsJson, string appVersion = null)
        {
            return new { action = "uploadSettings", productId = CloudTelrotro.Config.ProductID, version = appVersion ?? CloudTelrotro.Config.AppVersion, method = Send.Method.Post, settingsType = settingsType, settingsJson = settingsJson };
        }
    }
}
