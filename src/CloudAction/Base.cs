using System.Collections;
using Cloud;
using Extensions.Json;
using UnityEngine;

namespace CloudAction
{
	/// <summary>
	/// A request to the cloud service (CloudTelrotro.Service) and its result: sent on its own at
	/// once, queued behind the others, or batched with the others of the frame (CloudActionManager).
	/// A request that times out or finds no service is sent again, up to maxSendTimes times.
	/// </summary>
	public abstract class Base
	{
		const float DEFAULT_TIMEOUT = 10.0f;

		protected Base(float timeout, int maxSendTimes)
		{
			// a negative timeout is the default one
			Timeout = timeout < 0.0f ? DEFAULT_TIMEOUT : timeout;
			MaxSendTimes = maxSendTimes;
			BreakAllOnError = true;
		}

		// seconds for one send
		public float Timeout { get; private set; }
		public int MaxSendTimes { get; private set; }
		public int SendCount { get; private set; }

		/// <summary>
		/// A failure of this action drops the actions queued or batched after it.
		/// </summary>
		public bool BreakAllOnError { get; set; }

		public E_HttpResultCode ResultCode { get; protected set; }

		public bool IsSuccess
		{
			get { return ResultCode == E_HttpResultCode.OK; }
		}

		public bool IsDone { get; internal set; }

		public Coroutine SendImmediate()
		{
			return CloudActionManager.SendImmediate(this);
		}

		public Coroutine SendQueued()
		{
			return CloudActionManager.SendQueued(this);
		}

		public Coroutine SendBatched()
		{
			return CloudActionManager.SendBatched(this);
		}

		// what is sent
		internal abstract object Request { get; }

		// takes the result code and the service's answer (null on a transport failure)
		internal abstract void Answered(E_HttpResultCode code, JsonNode answer);

		internal IEnumerator Send()
		{
			IsDone = false;
			SendCount = 0;
			E_HttpResultCode code = E_HttpResultCode.None;
			JsonNode answer = null;
			do
			{
				SendCount++;
				yield return CloudTelrotro.Service.Send(Request, Timeout, (c, a) => { code = c; answer = a; });
			}
			while ((code == E_HttpResultCode.RequestTimeout || code == E_HttpResultCode.ServiceUnavailable) && SendCount < MaxSendTimes);

			Answered(code, answer);
			IsDone = true;
		}

		// ends an action that is dropped unsent
		internal void Drop()
		{
			ResultCode = E_HttpResultCode.None;
			IsDone = true;
		}
	}
}
