/*
 * Searches the object and its children, inactive ones included, for a component of type T with an
 * exact GameObject name, returning the first match or null.
 */
using UnityEngine.EventSystems;

internal static class UIBehaviourExtension
{
	internal static T GetChild<T>(this UIBehaviour @this, string name) where T : UIBehaviour
	{
		foreach (var component in @this.GetComponentsInChildren<T>(true))
		{
			if (component.name.Equals(name))
			{
				return component;
			}
		}

		return null;
	}
}
