// Unity engine stand-in: Animation, AnimationState, AnimationClip, Animator and AnimatorStateInfo (nothing is animated; what plays and the parameters set are kept).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		internal AnimationClip()
		{
		}

		public float length { get; internal set; }
	}

	public sealed class AnimationState
	{
		readonly AnimationClip m_Clip;

		internal AnimationState(AnimationClip clip)
		{
			m_Clip = clip;
		}

		public string name { get { return m_Clip.name; } }
		public float length { get { return m_Clip.length; } }
		public bool enabled { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public float normalizedTime { get; set; }

		public static implicit operator bool(AnimationState state)
		{
			return (object)state != null;
		}
	}

	// The legacy animation component: one state for its clip.
	public sealed class Animation : Behaviour, IEnumerable
	{
		List<AnimationState> m_States;

		public AnimationClip clip { get; set; }

		List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					if (clip != null)
						m_States.Add(new AnimationState(clip));
				}
				return m_States;
			}
		}

		public AnimationState this[string name]
		{
			get { return States.Find(s => s.name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return States.GetEnumerator();
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		// All states share one layer, so either mode stops the others.
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			foreach (AnimationState s in States)
				s.enabled = false;
			state.enabled = true;
			state.weight = 1f;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in States)
			{
				s.enabled = false;
				s.normalizedTime = 0f;
			}
		}

		// Would pose the objects at the states' times: nothing is posed here.
		public void Sample()
		{
		}
	}

	public sealed class RuntimeAnimatorController : Object
	{
		RuntimeAnimatorController()
		{
		}
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash { get; internal set; }
		public int tagHash { get; internal set; }
	}

	public sealed class Animator : Behaviour
	{
		// Per layer: its current state; the layers are those the code has addressed.
		List<AnimatorStateInfo> m_Layers;
		Dictionary<string, object> m_Parameters;

		List<AnimatorStateInfo> Layers { get { return m_Layers ??= new List<AnimatorStateInfo>(); } }
		Dictionary<string, object> Parameters { get { return m_Parameters ??= new Dictionary<string, object>(); } }

		// No controller assets exist here: the states and curves they would hold are not played.
		public RuntimeAnimatorController runtimeAnimatorController { get { return null; } }

		public float speed { get; set; } = 1f;

		public int layerCount { get { return Layers.Count; } }

		// A stable 32-bit hash of the name (FNV-1a).
		public static int StringToHash(string name)
		{
			uint hash = 2166136261;
			foreach (char c in name)
				hash = (hash ^ c) * 16777619;
			return (int)hash;
		}

		void EnsureLayer(int layer)
		{
			while (Layers.Count <= layer)
				Layers.Add(new AnimatorStateInfo());
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			EnsureLayer(layerIndex);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			EnsureLayer(layerIndex);
			return Layers[layerIndex];
		}

		public void Play(int stateNameHash, int layer)
		{
			EnsureLayer(layer);
			Layers[layer] = new AnimatorStateInfo { fullPathHash = stateNameHash };
		}

		public void SetBool(string name, bool value)
		{
			Parameters[name] = value;
		}

		public void SetFloat(string name, float value)
		{
			Parameters[name] = value;
		}

		public float GetFloat(string name)
		{
			return Parameters.TryGetValue(name, out object value) && value is float f ? f : 0f;
		}
	}
}
