using System;

// A predefined photo orbit from the gameplay settings: Single[0] the yaw and Single[1] the pitch of
// the view in degrees (relative to the kit), Single[2], when given, the distance as a share of the
// default one.
[Serializable]
public class OrbitData
{
	public float[] Single;
}
