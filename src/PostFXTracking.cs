/// <summary>
/// Holds one process-wide static flag, false by default.
/// </summary>
public class PostFXTracking
{
	public static bool RefractionFXActive = false;
}
