// Unity engine stand-in: UnityEngine.Caching (downloaded asset bundles kept in a folder of the player's cache, by URL and version).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Caching
	{
		static string Folder { get { return Path.Combine(Application.temporaryCachePath, "AssetBundles"); } }

		internal static string FileFor(string url, int version)
		{
			return Path.Combine(Folder, Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);
		}

		// The folder is there at once.
		public static bool ready { get { return true; } }

		public static long maximumAvailableDiskSpace { get; set; } = 4L << 30;

		public static long spaceOccupied
		{
			get
			{
				long size = 0;
				if (Directory.Exists(Folder))
					foreach (string file in Directory.GetFiles(Folder))
						size += new FileInfo(file).Length;
				return size;
			}
		}

		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }

		public static bool IsVersionCached(string url, int version)
		{
			return File.Exists(FileFor(url, version));
		}

		public static bool CleanCache()
		{
			if (Directory.Exists(Folder))
				Directory.Delete(Folder, true);
			return true;
		}
	}
}
