/*
 * Component holding a serialized list of product names, initialised with two entries, and
 * answering whether a package name is in it by exact, case-sensitive match.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class BuiltInProducts : SingletonMonoBehaviourPersistent<BuiltInProducts>
{
	public List<string> productNames
	{
		get { return m_ProductNames; }
	}

	[SerializeField]
	private List<string> m_ProductNames = new List<string>()
	{
		"paints_Basic_prefab",
		"stickers_BasicShapes_prefab"
	};

	public bool ContainsModel(string packageName)
	{
		// A null list or a null or empty name always counts as not contained.
		if (m_ProductNames == null || string.IsNullOrEmpty(packageName))
		{
			return false;
		}

		return m_ProductNames.Exists(str => string.Equals(str, packageName));
	}

	protected override void BaseAwake()
	{
	}

	protected override void BaseDestroy()
	{
	}
}
