using Cloud;
using CloudAction.Params;
using LitJson;
using CloudAction;

namespace CloudRequest
{
    /// <summary>
    /// Запросы для параметров продуктов
    /// </summary>
    public class ProductIndex
    {
        /// <summary>
        /// Получить актуальные индексы на сервере до определнного времени
        /// </summary>
        public static object GetProductIndex(long cachedVersion, string appVersion = null)
        {
            // A null appVersion falls back to the configured app version; the same rule holds for
            // every request below that takes appVersion.
            return new { action = "getProductIndex", productId = CloudTelrotro.Config.ProductID, version = appVersion ?? CloudTelrotro.Config.AppVersion, method = Send.Method.Get, cachedVersion };
        }

        /// <summary>
        /// Запрос на отправки данных об ParamsController DLC, Bargain, Paint, Sticker
        /// </summary>
        public static object UploadProductIndex(int dlcVersion, string modelInfoJson, string bargainInfoJson, string stickerInfoJson, string paintInfoJson, string appVersion = null)
        {
            // Each info argument is already-serialised JSON and is sent as a string field, not as
            // nested objects.
            return new
            {
                action = "uploadProductIndex",
                productId = CloudTelrotro.Config.ProductID,
                version = appVersion ?? CloudTelrotro.Config.AppVersion,
                method = Send.Method.Post,
                dlcVersion,
                modelInfo = modelInfoJson,
                bargainInfo = bargainInfoJson,
                stickerInfo = stickerInfoJson,
                paintInfo = paintInfoJson,
            };
        }
    }
}
