using UnityEngine;

/// <summary>
/// Some useful Unity-related extensions for already existing API ( adding additional convenience methods )
/// can be stored here.
/// </summary>
public static class ComponentExtension
{
	/// <summary>
	/// Gives the object path plus the component's type name. Unity's overloaded null check also
	/// sends destroyed components to the placeholder.
	/// </summary>
	public static string GetFullName(this Component inComponent)
	{
		if (inComponent != null)
		{
			return GameObjectUtils.GetFullName(inComponent.gameObject) + ", " + inComponent.GetType().Name;
		}

		return "Invalid Component";
	}
}

public static class TransformExtension
{
	public static Transform FindChildByName(this Transform inTransform, string inName)
	{
		return GameObjectUtils.FindChildByName(inTransform, inName);
	}

	public static T GetChildComponent<T>(this Transform inTransform, string inName) where T : Component
	{
		// The lookup result is used without a null check, so the named child is expected to exist.
		Transform targetTransform = GameObjectUtils.FindChildByName(inTransform, inName);
		return targetTransform.GetComponent<T>();
	}
}
