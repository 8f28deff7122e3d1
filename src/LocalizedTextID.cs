using System;

// Inspector hint: the int field holds a text ID of the TextDatabase.
[AttributeUsage(AttributeTargets.Field)]
public sealed class LocalizedTextID : Attribute
{
	public LocalizedTextID()
	{
	}

	public LocalizedTextID(bool showText)
	{
	}
}
