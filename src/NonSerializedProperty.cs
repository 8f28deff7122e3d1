using System;

// Inspector hint: the member is shown but not saved.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class NonSerializedProperty : Attribute
{
}
