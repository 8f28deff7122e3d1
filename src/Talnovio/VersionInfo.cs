namespace Talnovio.BloodBrothers2
{
	// A build number: Version() gives "major.minor.build" (the version the settings caches and the
	// server requests carry), ToString() adds the revision.
	public sealed class VersionInfo
	{
		private readonly System.Version m_Number;

		public VersionInfo(System.Version number)
		{
			m_Number = number;
		}

		public int Revision
		{
			get { return m_Number.Revision; }
		}

		public string Version()
		{
			return m_Number.ToString(3);
		}

		public override string ToString()
		{
			return m_Number.ToString(4);
		}
	}
}
