// Unity engine stand-in: UnityEngine.AudioSource and AudioClip (no sound is made; a played clip counts as playing for its length).
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}

		// Seconds; 0 where the file's length is not known.
		public float length { get; internal set; }
	}

	public sealed class AudioSource : Behaviour
	{
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public float spatialBlend { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }

		public bool isPlaying
		{
			get { return m_Playing && clip != null && (loop || Time.realtimeSinceStartup - m_StartTime < clip.length); }
		}

		public void Play()
		{
			m_Playing = true;
			m_StartTime = Time.realtimeSinceStartup;
		}

		public void Stop()
		{
			m_Playing = false;
		}

		// A one-shot plays beside the source's own clip and leaves its state alone.
		public void PlayOneShot(AudioClip clip)
		{
		}
	}
}
