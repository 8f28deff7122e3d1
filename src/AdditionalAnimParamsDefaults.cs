using System.Collections.Generic;
using UnityEngine;

// Animator parameters beside the parts' own that the kit switches off when it returns to its first
// state.
public class AdditionalAnimParamsDefaults : MonoBehaviour
{
	public List<AnimParam> AnimParams = new List<AnimParam>();
}
