namespace CloudAction.Products
{
    using System.Collections.Generic;

    /// <summary>
    /// Все ресурсы, привязанные к дате действия
    /// </summary>
    /// <remarks>
    /// Request : {DEVICE_ID}
    /// Response: [{Url, to}]
    /// </remarks>
    public class FetchProductLinks : Simple
    {
        ///<summary>
        /// Выгрузка ссылок на купленный продукт
        /// с ожиданием ответа перед продолжением
        /// выполнения кода.
        /// </summary>
        /// <param name="transaction"> Товар с подтвержденной транзакцией </param>
        /// <param name="deviceId"> Уникальный идентификатор устройства </param>
        /// <param name="timeout"> Максимальное время ожидания ответа </param>
        /// <param name="maxSendTimes"> Количество попыток отправки запроса </param>
        public FetchProductLinks(IAP.Transaction transaction, string deviceId, string appsFlyerUID, float timeout = -1, int maxSendTimes = 5)
            : base(timeout, maxSendTimes)
        {
            // Store id sent as storeId in every purchase-links request built by this action.
            ShopId = "GooglePlay";

            // Only the product id and transaction id are serialised; the server receives them as
            // one JSON string, not as separate fields.
            var data_obj = new { product = transaction.ProductId, transaction = transaction.Id };
            PurchaseData = LitJson.JsonMapper.ToJson(data_obj);

            DeviceId = deviceId;
            AppsFlyerUID = appsFlyerUID;
        }

        /// <summary>
        /// Получить список ссылок на ресурсы 
        /// </summary>
        public List<RemoteResource> Resources { get; private set; }

        private string ShopId { get; set; }
        private string PurchaseData { get; set; }
        private string DeviceId { get; set; }
        private string DdnaEvent { get; set; }
        private string AppsFlyerUID { get; set; }
        private string Password { get; set; }
        protected override object HttpData
        {
            // DdnaEvent and Password are never assigned here, so they are sent as null.
            get { return CloudRequest.Products.FetchProductLinks(ShopId, PurchaseData, DeviceId, DdnaEvent, AppsFlyerUID, Password); }
        }

        /// <summary>
        /// The base success handling runs first, so ResultData is filled before the resource list
        /// is read.
        /// </summary>
        protected override void OnSuccess()
        {
            base.OnSuccess();

            // When the response has no "resources" key, Resources stays null rather than an empty
            // list; callers must check for null.
            Resources = ResultData.HasValue("resources") ?
                ResultData["resources"].GetValue<List<RemoteResource>>() : null;
        }

        /// <summary>
        /// Ссылка на ресурс доступная до указанной даты
        /// </summary>
        public class RemoteResource
        {
            public string Url { get; set; }
            public string PackageName { get; set; }
            public System.DateTime ValidUntil { get; set; }
        }
    }
}
