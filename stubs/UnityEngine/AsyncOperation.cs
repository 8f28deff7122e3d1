// Unity engine stand-in: UnityEngine.AsyncOperation and ResourceRequest (work the engine finishes over frames; a coroutine can yield it).
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal AsyncOperation()
		{
		}

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		internal override bool keepWaiting { get { return !isDone; } }
	}

	// Resources are read at once: the request is done when made.
	public sealed class ResourceRequest : AsyncOperation
	{
		internal ResourceRequest(Object asset)
		{
			this.asset = asset;
			isDone = true;
			progress = 1f;
		}

		public Object asset { get; private set; }
	}
}
