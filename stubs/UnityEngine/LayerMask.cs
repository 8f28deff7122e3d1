// Unity engine stand-in: UnityEngine.LayerMask (the project's layer names).
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		// Unity's built-in layers, then the project's own from 8 on.
		static readonly string[] s_Layers =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"WorkGroup", "Shadow", "ShadowProjection", "Environment", "ColorPicker"
		};

		public static int NameToLayer(string layerName)
		{
			return layerName == null ? -1 : Array.IndexOf(s_Layers, layerName);
		}
	}
}
