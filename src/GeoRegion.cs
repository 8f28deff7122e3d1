/// <summary>
/// Region that picks date and time formats (DateTimeExtension) and the store links.
/// </summary>
public enum GeoRegion
{
	None,
	Europe,
	America,
	Asia,
}
