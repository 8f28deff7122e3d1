using System;
using Cloud;
using Extensions.Json;
using UnityEngine;

namespace CloudAction
{
	/// <summary>
	/// One action of the service: sends HttpData, and on success reads the answer's data
	/// (ResultData) in OnSuccess.
	/// </summary>
	public abstract class Simple : Base
	{
		protected Simple(float timeout, int maxSendTimes) : base(timeout, maxSendTimes)
		{
		}

		protected abstract object HttpData { get; }

		protected JsonNode ResultData { get; private set; }

		internal override object Request
		{
			get { return HttpData; }
		}

		protected virtual void OnSuccess()
		{
		}

		// an answer of this action alone, or its entry in a batch's answer
		internal override void Answered(E_HttpResultCode code, JsonNode answer)
		{
			ResultCode = code;
			if (code != E_HttpResultCode.OK)
			{
				return;
			}
			ResultData = answer[Params.Keys.Data];
			try
			{
				OnSuccess();
			}
			catch (Exception e)
			{
				// an answer that the action cannot read is a bad one
				Debug.LogWarning("Cloud: " + GetType().Name + " cannot read the answer: " + e.Message);
				ResultCode = E_HttpResultCode.BadRequest;
			}
		}
	}
}
