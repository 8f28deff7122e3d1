using UnityEngine;

public static class GameObjectUtils
{
	// The object's path from its root, e.g. "Hub/Gui/button_Store".
	public static string GetFullName(GameObject gameObject)
	{
		string name = gameObject.name;
		for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
		{
			name = parent.name + "/" + name;
		}
		return name;
	}

	// The first descendant of that name, searched depth first; null if none.
	public static Transform FindChildByName(Transform transform, string name)
	{
		foreach (Transform child in transform)
		{
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildByName(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// The component on the object itself or on its nearest parent that has one.
	public static T GetFirstComponentUpward<T>(GameObject gameObject) where T : Component
	{
		for (Transform transform = gameObject.transform; transform != null; transform = transform.parent)
		{
			T component = transform.GetComponent<T>();
			if (component != null)
			{
				return component;
			}
		}
		return null;
	}
}
