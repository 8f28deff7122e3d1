// Part of the Unity engine stand-in: the four edge sizes of a padding or margin.
namespace UnityEngine
{
	public sealed class RectOffset
	{
		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int left { get; }
		public int right { get; }
		public int top { get; }
		public int bottom { get; }
	}
}
