using System.Collections;
using CloudAction.Common;
using UnityEngine;

/// <summary>
/// Checks the connection to the cloud service when it starts: sends a region info request and
/// logs the result.
/// </summary>
public abstract class CloudTesterBase : MonoBehaviour
{
	IEnumerator Start()
	{
		GetRegionInfo action = new GetRegionInfo();
		yield return action.SendImmediateExt();
		Debug.Log(string.Format("CloudTester: {0} after {1} sends, country {2}", action.ResultCode, action.SendCount, action.CoutryCode));
	}
}
