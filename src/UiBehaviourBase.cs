/*
 * Base for UI panels, giving them name-based child lookup through UIBehaviourExtension.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(RectTransform))]
public class UiBehaviourBase : UIBehaviour
{
	protected T GetChild<T>(string name) where T : UIBehaviour
	{
		return UIBehaviourExtension.GetChild<T>(this, name);
	}
}
