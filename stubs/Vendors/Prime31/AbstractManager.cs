// Stand-in for Prime31's plugin manager base: the plugin's events reach the game on a later frame, as the native plugin's messages do.
using System;

namespace Prime31
{
	public abstract class AbstractManager
	{
		protected static void Answer(Action raise)
		{
			VendorLoop.Post(raise);
		}
	}
}
