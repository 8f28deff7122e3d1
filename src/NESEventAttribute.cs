using System;

// Names the game events a component sends through its NESController.
[AttributeUsage(AttributeTargets.Class)]
public sealed class NESEventAttribute : Attribute
{
	public readonly string[] Events;

	public NESEventAttribute(string[] events)
	{
		Events = events;
	}
}
