/// <summary>
/// In-app purchase records: the transactions GameSave keeps and the cloud receipt actions send,
/// and the results of a purchase.
/// </summary>
public static class IAP
{
	public enum E_Buy
	{
		Purchased,
		Failed,
		RefundedOnGoogleStore,
	}

	public class Transaction
	{
		// store transaction id
		public string Id { get; set; }
		// product id of the store (ProductInfo.ProductIdGooglePlay)
		public string ProductId { get; set; }
	}
}
