/// <summary>
/// Camera modes, numbered from zero: Orbit 0, BoxView 1, Hub 2.
/// </summary>
public enum E_CameraMode
{
	Orbit,
	BoxView,
	Hub,
}
