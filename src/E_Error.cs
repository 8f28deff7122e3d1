/// <summary>
/// Errors of the shop and download flow that GuiFrontendTelrotro.ShowError shows.
/// </summary>
public enum E_Error
{
	None,
	BundleNotCompatible,
	BuyIapFailed,
	HostNotResovled,
	ShopNotInitializedYet,
	FileNotFound,
	BuyOrDownloadNotAllowed,
	MissingPackagesOrMigration,
	FileNotFound404,
	GatewayTimeout504,
}
