using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Runs coroutines for code that has no MonoBehaviour of its own, on a runner object that either
// survives scene loads or goes with the current scene. Coroutines started for a host (any object)
// can be asked about and stopped together.
public static class Coroutines
{
	private sealed class Running
	{
		public CoroutineRunner Runner;
		public IEnumerator Routine;
		public bool Finished;
	}

	private static CoroutineRunner m_PersistentRunner;
	private static CoroutineRunner m_SceneRunner;
	private static readonly Dictionary<object, List<Running>> m_Hosted = new Dictionary<object, List<Running>>();

	public static Coroutine Start(IEnumerator routine, bool surviveSceneLoad = true)
	{
		return GetRunner(surviveSceneLoad).StartCoroutine(routine);
	}

	public static Coroutine Start(object host, IEnumerator routine, bool surviveSceneLoad = false)
	{
		List<Running> hosted;
		if (!m_Hosted.TryGetValue(host, out hosted))
		{
			hosted = new List<Running>();
			m_Hosted.Add(host, hosted);
		}
		hosted.RemoveAll(IsOver);

		Running running = new Running { Runner = GetRunner(surviveSceneLoad) };
		running.Routine = Track(running, routine);
		hosted.Add(running);
		return running.Runner.StartCoroutine(running.Routine);
	}

	public static void Stop(object host)
	{
		List<Running> hosted;
		if (!m_Hosted.TryGetValue(host, out hosted))
		{
			return;
		}
		m_Hosted.Remove(host);

		foreach (Running running in hosted)
		{
			if (!IsOver(running))
			{
				running.Runner.StopCoroutine(running.Routine);
			}
		}
	}

	public static bool IsBusy(object host)
	{
		List<Running> hosted;
		return m_Hosted.TryGetValue(host, out hosted) && hosted.Exists(running => !IsOver(running));
	}

	// A coroutine is over when it finished or when its runner went with a scene.
	private static bool IsOver(Running running)
	{
		return running.Finished || running.Runner == null;
	}

	// Passes on every yield of the routine, so it runs as if started directly, and notes its end
	// (an exception ends it too).
	private static IEnumerator Track(Running running, IEnumerator routine)
	{
		try
		{
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
		}
		finally
		{
			running.Finished = true;
		}
	}

	private static CoroutineRunner GetRunner(bool surviveSceneLoad)
	{
		if (surviveSceneLoad)
		{
			if (m_PersistentRunner == null)
			{
				m_PersistentRunner = new GameObject("Coroutines (persistent)").AddComponent<CoroutineRunner>();
				Object.DontDestroyOnLoad(m_PersistentRunner.gameObject);
			}
			return m_PersistentRunner;
		}

		if (m_SceneRunner == null)
		{
			m_SceneRunner = new GameObject("Coroutines").AddComponent<CoroutineRunner>();
		}
		return m_SceneRunner;
	}
}
