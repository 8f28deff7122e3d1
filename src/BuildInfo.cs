/*
 * Reads the version number of the assembly that holds this class and that file's last write time
 * in UTC, once, when the class is first initialized.
 */
using System;
using System.IO;
using System.Reflection;
using Talnovio.BloodBrothers2;
using UnityEngine;

// The build's version and date, taken from the game's assembly.
public class BuildInfo : ScriptableObject
{
	public struct BuildDate
	{
		private readonly DateTime m_Utc;

		public BuildDate(DateTime utc)
		{
			m_Utc = utc;
		}

		public DateTime ToDateTime()
		{
			return m_Utc;
		}
	}

	private static BuildInfo m_Instance;

	public static readonly VersionInfo Version = new VersionInfo(typeof(BuildInfo).Assembly.GetName().Version);

	/// <summary>
	/// The date is the file's last write time on disk, not a value stored inside the assembly.
	/// </summary>
	public static readonly BuildDate Date = new BuildDate(File.GetLastWriteTimeUtc(typeof(BuildInfo).Assembly.Location));

	/// <summary>
	/// Created empty on first read with CreateInstance, not loaded from an asset.
	/// </summary>
	public static BuildInfo Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = ScriptableObject.CreateInstance<BuildInfo>();
			}
			return m_Instance;
		}
	}
}
