/// <summary>
/// Per-frame input handler told whether input is already consumed; returns whether it acted.
/// </summary>
public abstract class ControllerBase
{
	public abstract bool Update(bool inputConsumed);
}
