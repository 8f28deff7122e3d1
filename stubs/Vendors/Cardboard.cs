// Stand-in for the Cardboard VR SDK: the phone supports VR and the VR mode switch is kept; nothing is drawn and the head pose never moves, so recentring changes nothing.
public sealed class Cardboard
{
	public static readonly Cardboard SDK = new Cardboard();

	public static bool Supported
	{
		get { return true; }
	}

	public bool VRModeEnabled { get; set; }

	public void Recenter()
	{
	}
}
