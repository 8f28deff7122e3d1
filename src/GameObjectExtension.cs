using System.Collections.Generic;
using UnityEngine;

public static class GameObjectExtension
{
	public static T GetFirstComponentUpward<T>(this GameObject gameObject) where T : Component
	{
		return GameObjectUtils.GetFirstComponentUpward<T>(gameObject);
	}

	public static T AddComponentIfMissing<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		return component != null ? component : gameObject.AddComponent<T>();
	}

	// Renderers below the object share one material per name, so equal materials draw as one; the
	// materials to keep (e.g. those a cross section swaps) stay their own.
	public static void OptimizeMaterials(this GameObject gameObject, List<Material> keep)
	{
		Dictionary<string, Material> shared = new Dictionary<string, Material>();
		foreach (Renderer renderer in gameObject.GetComponentsInChildren<Renderer>(true))
		{
			Material[] materials = renderer.sharedMaterials;
			for (int i = 0; i < materials.Length; i++)
			{
				Material m = materials[i];
				if (m == null || (keep != null && keep.Contains(m)))
					continue;
				if (!shared.TryGetValue(m.name, out materials[i]))
					shared[m.name] = materials[i] = m;
			}
			renderer.sharedMaterials = materials;
		}
	}
}
