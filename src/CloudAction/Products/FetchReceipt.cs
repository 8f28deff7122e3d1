/*
 * Sends the IDs of the given transactions, with the device ID and a fixed "GooglePlay" shop ID, as
 * a receipt request. On success it builds an IAPReceipt from the reply's Purchases and Signature.
 */
namespace CloudAction.Products
{
	public class FetchReceipt : Simple
    {
        IAP.Transaction[] Transactions;
        string DeviceId;
        string ShopId;

        public FetchReceipt(IAP.Transaction[] transactions, string deviceId, float timeout = -1f, int maxSendTimes = 5)
            : base(timeout, maxSendTimes)
        {
            Transactions = transactions;
            DeviceId = deviceId;

            ShopId = "GooglePlay";
        }

        public IAPReceipt Receipt { get; private set; }

        protected override object HttpData { get { return CloudRequest.Products.FetchReceipt(ShopId, System.Linq.Enumerable.ToArray( System.Linq.Enumerable.Select(Transactions, txn => txn.Id) ), DeviceId); }}

        protected override void OnSuccess()
        {
            base.OnSuccess();

            try
            {
                // Both keys must be present; if either is missing, Receipt stays null.
                if ( ResultData.HasValue("Purchases") && ResultData.HasValue("Signature") )
                {
                    IAPReceipt receipt = new IAPReceipt();
                    receipt.Purchases = ResultData["Purchases"].GetValue<IAPReceipt.Purchase[]>();
                    receipt.Signature = (string)ResultData["Signature"];
                    Receipt = receipt;
                }
            }
            finally
            {
                // Runs even when parsing throws, so any reply that produced no receipt is reported
                // as BadRequest rather than as a success.
                if (Receipt == null)
                {
                    ResultCode = Cloud.E_HttpResultCode.BadRequest;
                }
            }
        }
	}
}
