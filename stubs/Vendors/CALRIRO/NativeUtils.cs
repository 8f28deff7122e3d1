// Stand-in for the CALRIRO native utilities: the free space of the drive that holds the data folder.
using System.IO;
using UnityEngine;

namespace CALRIRO.Plugins
{
	public static class NativeUtils
	{
		public static long GetFreeDiskspace()
		{
			return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace;
		}
	}
}
