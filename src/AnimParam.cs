using System;
using UnityEngine;

// A float parameter of the kit's Animator that plays one of its animations: on while it differs
// from OffValue.
[Serializable]
public class AnimParam
{
	public string Name;
	public float OffValue = 0f;

	public bool IsOn(Animator animator)
	{
		return !Mathf.Approximately(animator.GetFloat(Name), OffValue);
	}

	public void SetOff(Animator animator)
	{
		animator.SetFloat(Name, OffValue);
	}
}
