/*
 * Wraps the background list it is built with; the caller's list itself is stored, not copied.
 */
using System.Collections.Generic;

// The photo studio's backgrounds.
public class BackgroundManager
{
	public BackgroundManager(List<BackgroundBase> backgrounds)
	{
		this.backgrounds = backgrounds;
	}

	public List<BackgroundBase> backgrounds { get; private set; }
}
