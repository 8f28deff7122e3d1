/*
 * Derives from Dictionary and adds no members, so it behaves as Dictionary.
 */
using System.Collections.Generic;

public class FastDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
