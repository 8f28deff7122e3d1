using System;

// Inspector hint: the string field names an asset of the given type.
[AttributeUsage(AttributeTargets.Field)]
public sealed class ObjectPicker : Attribute
{
	public ObjectPicker(Type type, bool allowSceneObjects)
	{
	}
}
