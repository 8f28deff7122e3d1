/// <summary>
/// Where a kit under the scene root comes from: built into the scene or the app, or a downloaded
/// product (ProductDlc).
/// </summary>
public enum E_ModelNature
{
	CookedIn,
	Downloadable,
}
