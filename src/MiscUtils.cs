using System.Runtime.InteropServices;

public static class MiscUtils
{
	public static readonly System.Random SysRandom = new System.Random();

	// A float and a uint over the same 32 bits, to pass a float's bit pattern on unchanged.
	[StructLayout(LayoutKind.Explicit)]
	public struct Union32Bit
	{
		[FieldOffset(0)] public float F32;
		[FieldOffset(0)] public uint U32;
	}
}
