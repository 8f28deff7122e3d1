// The model axis that its mirror plane is normal to; NoAxis (None) when it has none.
public enum E_AxisOfSymmetry
{
	NoAxis,
	AxisX,
	AxisY,
	AxisZ,
	None = NoAxis,
}
