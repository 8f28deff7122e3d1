/*
 * Compares E_Axis values directly and hashes each one by its integer value, shared through the
 * static Instance.
 */
using System.Collections.Generic;

public class E_Axis_Comparer : IEqualityComparer<E_Axis> {
	public static readonly E_Axis_Comparer Instance = new E_Axis_Comparer();
	
	public bool Equals(E_Axis x, E_Axis y) {
		return x == y;
	}
	
	public int GetHashCode(E_Axis x) {
		return (int) x;
	}
}
