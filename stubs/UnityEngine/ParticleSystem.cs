// Unity engine stand-in: UnityEngine.ParticleSystem (no particles are simulated).
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public void Play()
		{
		}

		public void Stop()
		{
		}
	}
}
