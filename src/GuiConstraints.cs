using System;

// The edges of its parent that a widget keeps its distance to when it is resized.
[Flags]
public enum GuiConstraints
{
	None = 0,
	Left = 1 << 0,
	Right = 1 << 1,
	Top = 1 << 2,
	Bottom = 1 << 3,
}
