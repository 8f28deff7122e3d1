/*
 * Extension helpers over IEnumerable: copy a sequence to a FastList, pick a random element, or
 * yield the elements in shuffled order.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections.Generic;

public static class LinqExtension {

	public static FastList<T> ToFastList<T>(this IEnumerable<T> source)
    {
        return new FastList<T>(source.ToArray<T>());
    }

    /// <summary>
    /// Returns default(T) for a null or empty source. Any, Count and ElementAt each enumerate the
    /// source.
    /// </summary>
    public static T RandomOrDefault<T>(this IEnumerable<T> source)
    {
        if ((source != null) && source.Any())
        {
            return source.ElementAt(UnityEngine.Random.Range(0, source.Count()));
        }
        return default(T);
    }

    /// <summary>
    /// The Fisher-Yates Shuffle.
    /// </summary>
    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source) {
        // Copying happens when enumeration starts. Each step yields a random element from the
        // unyielded range [i, j), then moves buffer[i] into the vacated slot so the remaining
        // candidates stay contiguous.
        T[] buffer = source.ToArray();
        int i = 0, j = buffer.Length;
        while (i < j) {
            int k = MiscUtils.SysRandom.Next(i, j);
            yield return buffer[k];
            buffer[k] = buffer[i];
            i++;
        }
    }
}
