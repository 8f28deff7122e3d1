using System;

// Marks a method that an NESController may call as an action. Argument1 names a method of the same
// class that lists the values its first argument may take.
[AttributeUsage(AttributeTargets.Method)]
public sealed class NESActionAttribute : Attribute
{
	public string Argument1 { get; set; }
}
