/// <summary>
/// Difficulty of a kit, shown in the shop; written by name to JSON (JsonHelpers).
/// </summary>
public enum E_Difficulty
{
	Easy,
	Medium,
	Hard,
}
