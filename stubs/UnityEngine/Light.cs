// Unity engine stand-in: UnityEngine.Light and LODGroup (lighting and level of detail are not rendered; the components only exist).
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
	}

	public sealed class LODGroup : Component
	{
		// Which detail level is drawn does not matter when nothing is drawn.
		public void ForceLOD(int index)
		{
		}
	}
}
