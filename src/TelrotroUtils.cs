using System.Collections.Generic;
using UnityEngine;

// The game's shared helpers: the kits under the scene root, built-in products, part lists checked
// against a group, material copies and a little maths.
public static class TelrotroUtils
{
	private const string InstanceSuffix = " (Instance)";

	//----------------------------
	// kits and products

	// The kits among the root's children: every Model, and every downloadable product of a kit. A kit
	// that a downloadable product has loaded is listed through that product only.
	public static List<ProductBase> GetAvailableModels(Transform root)
	{
		List<ProductBase> models = new List<ProductBase>();
		List<Model> loadedByDlc = new List<Model>();

		for (int i = 0; i < root.childCount; i++)
		{
			ProductDlc dlc = root.GetChild(i).GetComponent<ProductDlc>();
			if (dlc != null && dlc.ProductInfo != null && dlc.ProductInfo.ProductType == E_ProductType.Model)
			{
				models.Add(dlc);
				if (dlc.model != null)
				{
					loadedByDlc.Add(dlc.model);
				}
			}
		}

		for (int i = 0; i < root.childCount; i++)
		{
			Model model = root.GetChild(i).GetComponent<Model>();
			if (model != null && !loadedByDlc.Contains(model))
			{
				models.Add(model);
			}
		}

		return models;
	}

	public static Model GetModel(ProductBase product)
	{
		if (product == null)
		{
			return null;
		}

		ProductDlc dlc = product as ProductDlc;
		return dlc != null ? dlc.model : product as Model;
	}

	public static E_ModelNature GetModelNature(ProductBase product)
	{
		return product is ProductDlc ? E_ModelNature.Downloadable : E_ModelNature.CookedIn;
	}

	// A product to download or load under parent, named after its package.
	public static ProductDlc CreateProductDlc(Transform parent, ProductInfo info)
	{
		GameObject go = new GameObject(info.PackageName);
		go.transform.parent = parent;

		ProductDlc dlc = go.AddComponent<ProductDlc>();
		dlc.Initialize(info);
		return dlc;
	}

	public static bool IsTutorialModel(ProductInfo info)
	{
		Tutorial tutorial = SingletonMonoBehaviourPersistent<Tutorial>.Instance;
		return info != null && tutorial != null && info.PackageName == tutorial.startModel;
	}

	public static bool IsBuiltInProduct(ProductInfo info)
	{
		BuiltInProducts builtIn = SingletonMonoBehaviourPersistent<BuiltInProducts>.Instance;
		return info != null && builtIn != null && builtIn.ContainsModel(info.PackageName);
	}

	// The tutorial kit ships with the app: its prefab, not instantiated.
	public static Model LoadTutorialModel()
	{
		return LoadBuiltInModel(SingletonMonoBehaviourPersistent<Tutorial>.Instance.startModel);
	}

	// Products that ship with the app are prefabs in Resources, named after their package.
	public static Model LoadBuiltInModel(string packageName)
	{
		GameObject prefab = Resources.Load(packageName, typeof(GameObject)) as GameObject;
		return prefab != null ? prefab.GetComponent<Model>() : null;
	}

	public static ProductInfo LoadBuiltInProduct(string packageName)
	{
		GameObject prefab = Resources.Load(packageName, typeof(GameObject)) as GameObject;
		ProductBase product = prefab != null ? prefab.GetComponent<ProductBase>() : null;
		return product != null ? product.ProductInfo : null;
	}

	//----------------------------
	// parts against a group

	public static int CountParts(List<Part> parts, Group group)
	{
		int count = 0;
		for (int i = 0; i < parts.Count; i++)
		{
			if (group.Contains(parts[i]))
			{
				count++;
			}
		}
		return count;
	}

	// True when the group holds every one of the parts.
	public static bool CheckRequiredParts(List<Part> requiredParts, Group group)
	{
		return CountParts(requiredParts, group) == requiredParts.Count;
	}

	// True when the group holds one of the parts, or none is required.
	public static bool CheckGroupForRequiredPart(List<Part> requiredParts, Group group)
	{
		return requiredParts.Count == 0 || CountParts(requiredParts, group) > 0;
	}

	public static bool CheckGroupForRequiredMultiPart(List<MultiPart> requiredMultiParts, Group group)
	{
		if (requiredMultiParts.Count == 0)
		{
			return true;
		}

		for (int i = 0; i < requiredMultiParts.Count; i++)
		{
			if (group.Contains(requiredMultiParts[i]))
			{
				return true;
			}
		}
		return false;
	}

	// True when the group holds one of the banned parts.
	public static bool CheckBannedParts(List<Part> bannedParts, Group group)
	{
		return CountParts(bannedParts, group) > 0;
	}

	// Leaves only the part's own objects in its hierarchy (used on a copy of the part).
	public static void DestroyOtherPartsInHierarchy(Part part)
	{
		Part[] parts = part.GetComponentsInChildren<Part>(true);
		for (int i = 0; i < parts.Length; i++)
		{
			if (parts[i] != part)
			{
				Object.DestroyImmediate(parts[i].gameObject);
			}
		}
	}

	//----------------------------
	// materials

	// An own copy of the material, named as the engine names instances, so that it is told from the
	// shared one by name.
	public static Material InstantiateMaterial(this Material material)
	{
		Material instance = new Material(material);
		instance.name = material.name + InstanceSuffix;
		return instance;
	}

	public static Material GetMaterial(Part part, SubPart subPart, int materialIndex)
	{
		Material[] materials = subPart != null ? subPart.materials : part.materials;
		return (materialIndex >= 0 && materialIndex < materials.Length) ? materials[materialIndex] : null;
	}

	// exact: the names must be equal; otherwise instance suffixes are left out of the comparison.
	public static bool CompareMaterialsByName(Material a, Material b, bool exact)
	{
		if (a == null || b == null)
		{
			return false;
		}

		return exact ? a.name == b.name : BaseName(a.name) == BaseName(b.name);
	}

	// Copies the look of a paint (colours, specular and fresnel terms of the lit shader) from one material
	// to another; copyShader also moves it to the source's shader, so a paint can bring its own shading.
	public static void CopyMaterialParams_TelrotroLit_LM_env_opt(Material from, Material to, bool copyShader = true)
	{
		if (from == null || to == null)
		{
			return;
		}

		if (copyShader)
		{
			to.shader = from.shader;
		}

		CopyColor(from, to, "_Color");
		CopyColor(from, to, "_AmbColor");
		CopyColor(from, to, "_SpecColor");
		CopyVector(from, to, "_SpecParams");
		CopyVector(from, to, "_FresnelParams");
	}

	//----------------------------
	// maths

	// One step of value towards zero; what is left under threshold is zero.
	public static float LerpToZero(float value, float t, float threshold)
	{
		float result = Mathf.Lerp(value, 0f, t);
		return Mathf.Abs(result) < threshold ? 0f : result;
	}

	// Grows bounds by other; empty bounds (no size) add nothing.
	public static void ExtendBounds(ref Bounds bounds, Bounds other)
	{
		if (other.size == Vector3.zero)
		{
			return;
		}

		bounds.Encapsulate(other);
	}

	// The box around the eight corners of aabb once transformed by matrix (e.g. into camera space).
	public static Bounds ComputeBoundsOfAABB(Bounds aabb, Matrix4x4 matrix)
	{
		Vector3 min = aabb.min;
		Vector3 max = aabb.max;
		Bounds result = new Bounds(matrix.MultiplyPoint3x4(min), Vector3.zero);
		for (int i = 1; i < 8; i++)
		{
			Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
			result.Encapsulate(matrix.MultiplyPoint3x4(corner));
		}
		return result;
	}

	// The distance at which something of the given size fills the vertical field of view (degrees).
	public static float GetDistanceToFit(float fieldOfView, float size)
	{
		return size * 0.5f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
	}

	//----------------------------
	// platform

	public static void ShowWeb(string url)
	{
		Etcetera.ShowWeb(url);
	}

	public static void AskForReview()
	{
		Etcetera.AskForReview();
	}

	private static string BaseName(string name)
	{
		while (name.EndsWith(InstanceSuffix))
		{
			name = name.Substring(0, name.Length - InstanceSuffix.Length);
		}
		return name;
	}

	private static void CopyColor(Material from, Material to, string property)
	{
		if (from.HasProperty(property))
		{
			to.SetColor(property, from.GetColor(property));
		}
	}

	private static void CopyVector(Material from, Material to, string property)
	{
		if (from.HasProperty(property))
		{
			to.SetVector(property, from.GetVector(property));
		}
	}
}
