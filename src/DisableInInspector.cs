using System;

// Inspector hint: the field is shown read-only.
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class DisableInInspector : Attribute
{
}
