using System.Collections;
using System.Collections.Generic;
using CloudAction;
using UnityEngine;

/// <summary>
/// Runs the cloud actions (CloudAction.Base): immediate ones at once, queued ones one after
/// another, and those batched in a frame as one Batch at the frame's end. It lives in the first
/// scene and survives scene loads; actions wait until it is enabled (CloudActionExtension).
/// </summary>
public sealed class CloudActionManager : MonoBehaviour
{
	static CloudActionManager m_Instance;

	readonly Queue<Base> m_Queue = new Queue<Base>();
	readonly List<Simple> m_Batched = new List<Simple>();
	bool m_QueueRunning;

	public static bool IsEnabled
	{
		get { return m_Instance != null && m_Instance.enabled && m_Instance.gameObject.activeInHierarchy; }
	}

	public static Coroutine SendImmediate(Base action)
	{
		return m_Instance.StartCoroutine(action.Send());
	}

	public static Coroutine SendQueued(Base action)
	{
		action.IsDone = false;
		m_Instance.m_Queue.Enqueue(action);
		if (!m_Instance.m_QueueRunning)
		{
			m_Instance.StartCoroutine(m_Instance.RunQueue());
		}
		return m_Instance.StartCoroutine(WaitUntilDone(action));
	}

	public static Coroutine SendBatched(Base action)
	{
		Simple simple = action as Simple;
		// a batch goes as it is
		if (simple == null)
		{
			return SendImmediate(action);
		}
		action.IsDone = false;
		m_Instance.m_Batched.Add(simple);
		if (m_Instance.m_Batched.Count == 1)
		{
			m_Instance.StartCoroutine(m_Instance.SendBatch());
		}
		return m_Instance.StartCoroutine(WaitUntilDone(action));
	}

	void Awake()
	{
		if (m_Instance != null && m_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		m_Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (m_Instance == this)
		{
			m_Instance = null;
		}
	}

	IEnumerator RunQueue()
	{
		m_QueueRunning = true;
		while (m_Queue.Count > 0)
		{
			Base action = m_Queue.Dequeue();
			yield return StartCoroutine(action.Send());
			if (!action.IsSuccess && action.BreakAllOnError)
			{
				while (m_Queue.Count > 0)
				{
					m_Queue.Dequeue().Drop();
				}
			}
		}
		m_QueueRunning = false;
	}

	IEnumerator SendBatch()
	{
		yield return new WaitForEndOfFrame();

		float timeout = 0.0f;
		int maxSendTimes = 1;
		foreach (Simple action in m_Batched)
		{
			timeout = Mathf.Max(timeout, action.Timeout);
			maxSendTimes = Mathf.Max(maxSendTimes, action.MaxSendTimes);
		}
		Batch batch = new Batch("frame", timeout, maxSendTimes);
		m_Batched.ForEach(batch.Add);
		m_Batched.Clear();
		yield return StartCoroutine(batch.Send());
	}

	static IEnumerator WaitUntilDone(Base action)
	{
		while (!action.IsDone)
		{
			yield return null;
		}
	}
}
