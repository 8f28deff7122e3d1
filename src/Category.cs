using System;
using UnityEngine;

/// <summary>
/// A paint or sticker category: the object that groups paints or stickers under it. Its id is the
/// object's name; categories sort by OrderOverride, then by id.
/// </summary>
public class Category : MonoBehaviour, IComparable<Category>
{
	public static readonly Category None = null;

	public int NameId;

	// lower values come first
	public int OrderOverride;

	public string Id
	{
		get { return name; }
	}

	public int CompareTo(Category other)
	{
		return Compare(this, other);
	}

	public static bool operator <(Category a, Category b)
	{
		return Compare(a, b) < 0;
	}

	public static bool operator >(Category a, Category b)
	{
		return Compare(a, b) > 0;
	}

	// a missing category sorts first
	static int Compare(Category a, Category b)
	{
		if (ReferenceEquals(a, b)) return 0;
		if (ReferenceEquals(a, null)) return -1;
		if (ReferenceEquals(b, null)) return 1;
		if (a.OrderOverride != b.OrderOverride) return a.OrderOverride.CompareTo(b.OrderOverride);
		return string.CompareOrdinal(a.Id, b.Id);
	}
}
