// Unity engine stand-in: coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame) and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	/// <summary>
	/// Keeps running coroutines in one static list: Start steps a routine to its first yield, then
	/// each scheduler pass resumes those whose frame, time, end-of-frame turn or awaited
	/// instruction has come. A routine that ends or throws wakes any coroutine waiting on it, and
	/// Stop or Reset removes matching ones.
	/// </summary>
	public class YieldInstruction {
		// A coroutine that yields this resumes on the first frame where it is false (AsyncOperation, WWW).
		internal virtual bool keepWaiting { get { return false; } }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) {
			m_Seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction {
	}

	public sealed class Coroutine : YieldInstruction {
		enum Wait { Frame, Seconds, EndOfFrame, Instruction }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		internal readonly IEnumerator m_Routine;
		internal readonly string m_MethodName;
		bool m_Done;
		Wait m_Wait;
		int m_ResumeFrame;
		float m_ResumeTime;
		YieldInstruction m_WaitOn;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
			m_Owner = owner;
			m_Routine = routine;
			m_MethodName = methodName;
		}

		internal override bool keepWaiting { get { return !m_Done; } }

		// Runs the routine to its first yield at once, as Unity does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName) {
			Coroutine co = new Coroutine(owner, routine, methodName);
			s_Running.Add(co);
			co.Step();
			return co;
		}

		void Step() {
			object current;
			try {
				if (!m_Routine.MoveNext()) {
					Finish();
					return;
				}
				current = m_Routine.Current;
			} catch (Exception e) {
				Debug.LogException(e);
				Finish();
				return;
			}
			if (m_Done)
				return;
			m_Wait = Wait.Frame;
			m_ResumeFrame = Time.frameCount + 1;
			m_WaitOn = null;
			if (current is WaitForSeconds) {
				m_Wait = Wait.Seconds;
				m_ResumeTime = Time.time + ((WaitForSeconds)current).m_Seconds;
			} else if (current is WaitForEndOfFrame) {
				m_Wait = Wait.EndOfFrame;
				if (Engine.s_BeforeEndOfFrame)
					m_ResumeFrame = Time.frameCount;
			} else if (current is IEnumerator) {
				m_Wait = Wait.Instruction;
				m_WaitOn = Start(m_Owner, (IEnumerator)current, null);
			} else if (current is YieldInstruction) {
				m_Wait = Wait.Instruction;
				m_WaitOn = (YieldInstruction)current;
			}
		}

		void Finish() {
			Kill();
			// A coroutine waiting for this one goes on at once.
			foreach (Coroutine co in s_Running.ToArray())
				if (co.m_WaitOn == this && !co.m_Done)
					co.Step();
		}

		void Kill() {
			m_Done = true;
			s_Running.Remove(this);
		}

		// One pass of the scheduler: after Update (endOfFrame false) or at the end of the frame.
		internal static void Run(bool endOfFrame) {
			int frame = Time.frameCount;
			foreach (Coroutine co in s_Running.ToArray()) {
				if (co.m_Done || (co.m_Wait == Wait.EndOfFrame) != endOfFrame || co.m_ResumeFrame > frame)
					continue;
				if (co.m_Wait == Wait.Seconds && Time.time + 0.0001f < co.m_ResumeTime)
					continue;
				if (co.m_Wait == Wait.Instruction && co.m_WaitOn.keepWaiting)
					continue;
				co.Step();
			}
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, string methodName) {
			foreach (Coroutine co in s_Running.ToArray())
				if (co.m_Owner == (object)owner && (routine == null || co.m_Routine == routine) && (methodName == null || co.m_MethodName == methodName))
					co.Kill();
		}

		internal static void Reset() {
			foreach (Coroutine co in s_Running.ToArray())
				co.Kill();
		}
	}
}
