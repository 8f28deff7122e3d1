using System;
using System.Collections.Generic;
using System.Linq;

public static class ContainersUtils
{
	public static bool AddUnique<T>(this IList<T> list, T item)
	{
		if (list.Contains(item))
		{
			return false;
		}
		list.Add(item);
		return true;
	}

	// A random item; default when the list is empty.
	public static T GetRandomItem<T>(this IList<T> list)
	{
		return list.Count > 0 ? list[UnityEngine.Random.Range(0, list.Count)] : default(T);
	}

	public static T PopLast<T>(this IList<T> list)
	{
		int last = list.Count - 1;
		T item = list[last];
		list.RemoveAt(last);
		return item;
	}

	// Fisher-Yates in place (LinqExtension.Shuffle gives a shuffled sequence and leaves the list).
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = MiscUtils.SysRandom.Next(i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}

	// Sorts the array in place; items that compare equal end up in random order.
	public static void SortAndRandomizeEqual<T>(T[] array, Comparison<T> comparison)
	{
		// OrderBy is a stable sort, so the shuffled order survives among equal items.
		T[] sorted = array.Shuffle().OrderBy(item => item, Comparer<T>.Create(comparison)).ToArray();
		sorted.CopyTo(array, 0);
	}
}
