using System.Collections.Generic;
using Cloud;
using Extensions.Json;

namespace CloudAction
{
	/// <summary>
	/// Several actions sent in one request; the service answers each of them, in order. A failed
	/// action with BreakAllOnError drops the results of the actions after it.
	/// </summary>
	public class Batch : Base
	{
		readonly string m_Name;
		readonly List<Simple> m_Actions = new List<Simple>();

		public Batch(string name, float timeout, int maxSendTimes) : base(timeout, maxSendTimes)
		{
			m_Name = name;
		}

		public void Add(Simple action)
		{
			m_Actions.Add(action);
		}

		internal override object Request
		{
			get
			{
				Dictionary<string, object> request = new Dictionary<string, object>();
				request[Params.Keys.Action] = Params.Keys.Batch;
				request[Params.Keys.Name] = m_Name;
				request[Params.Keys.Actions] = m_Actions.ConvertAll(action => action.Request);
				return request;
			}
		}

		internal override void Answered(E_HttpResultCode code, JsonNode answer)
		{
			ResultCode = code;
			bool broken = false;
			for (int i = 0; i < m_Actions.Count; i++)
			{
				Simple action = m_Actions[i];
				if (broken)
				{
					action.Drop();
					continue;
				}
				if (code == E_HttpResultCode.OK)
				{
					JsonNode result = answer[Params.Keys.Results][i];
					action.Answered((E_HttpResultCode)(int)result[Params.Keys.Code], result);
				}
				else
				{
					action.Answered(code, null);
				}
				action.IsDone = true;
				broken = !action.IsSuccess && action.BreakAllOnError;
			}
		}
	}
}
