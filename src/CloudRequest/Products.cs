/*
 * Builds anonymous request objects for purchase calls. Each carries an action name, the product id
 * and app version read from CloudTelrotro.Config, the HTTP method, and the call's own arguments as
 * named fields.
 */
using Cloud;
using CloudAction.Products;
using LitJson;
using CloudAction;

namespace CloudRequest
{
    /// <summary>
    /// Запросы для оплаты и получения товаров
    /// </summary>
    public class Products
    {
        /// <summary>
        /// Запросить актуальные ссылки на товары
        /// </summary>
        public static object FetchReceipt(string storeId, string[] transactionsIds, string deviceId)
        {
            // fetchReceipt is a POST that carries all transaction ids in one request, together
            // with the store and device ids.
            return new
            {
                action = "fetchReceipt",
                productId = CloudTelrotro.Config.ProductID,
                version = CloudTelrotro.Config.AppVersion,
                method = Send.Method.Post,
                storeId = storeId,
                transactionsIds = transactionsIds,
                deviceId = deviceId
            };
        }

        /// <summary>
        /// passwordHash is sent under the field name hash and defaults to an empty string when
        /// omitted.
        /// </summary>
        public static object FetchProductLinks(string storeId, string purchaseData, string deviceId, string ddnaEvent, string appsFlyerUID, string passwordHash = "")
        {
            return new
            {
                action = "fetchProductLinks",
                productId = CloudTelrotro.Config.ProductID,
                version = CloudTelrotro.Config.AppVersion,
                method = Send.Method.Post,
                hash = passwordHash,
                storeId = storeId,
                purchaseData = purchaseData,
                deviceId = deviceId,
                ddnaEvent = ddnaEvent,
                appsFlyerUID = appsFlyerUID
            };
        }
    }
}
