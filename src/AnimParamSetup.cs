using System.Collections.Generic;
using UnityEngine;

// A part that plays an animation of the kit (its parameter) once the parts it needs are built in.
public class AnimParamSetup : MonoBehaviour
{
	public AnimParam AnimationParameter = new AnimParam();
	public List<Part> RequiredParts = new List<Part>();

	public bool isReadyToPlay
	{
		get
		{
			Model model = Game.Instance != null ? Game.Instance.Model : null;
			return model != null && model.WorkGroup != null && TelrotroUtils.CheckRequiredParts(RequiredParts, model.WorkGroup);
		}
	}

	// Makes the part shine, to show that it can be played.
	public void Highlight()
	{
		Part part = GetComponent<Part>();
		if (part != null && Game.Instance != null)
		{
			Game.Instance.ModelPartSelector.ShineOnPart(part, null);
		}
	}
}
