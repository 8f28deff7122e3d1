using LitJson;

/// <summary>
/// The studio's helpers on LitJson's JsonData.
/// </summary>
public static class JsonDataExtension
{
	// an object's member that is there and not null
	public static bool HasValue(this JsonData data, string key)
	{
		return data.IsObject && data.ContainsKey(key) && data[key] != null;
	}
}
