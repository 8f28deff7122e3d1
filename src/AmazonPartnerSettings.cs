/// <summary>
/// National Amazon stores that a kit's Amazon link can open, in the order of the buttons
/// AmazonButton0..7 of GuiViewPopupAmazonSelect.
/// </summary>
public static class AmazonPartnerSettings
{
	public enum NationalVersion
	{
		US,
		UK,
		DE,
		FR,
		IT,
		ES,
		JP,
		CA,
		// from here on no store is chosen yet: the user picks one first
		showVersions,
		_Last,
	}

	static readonly string[] m_Domains = { "com", "co.uk", "de", "fr", "it", "es", "co.jp", "ca" };

	public static string GetUrl(string productId, NationalVersion version)
	{
		return string.Format("https://www.amazon.{0}/dp/{1}", m_Domains[(int)version], productId);
	}
}
