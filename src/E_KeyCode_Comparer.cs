/*
 * Compares E_KeyCode values directly and hashes each one by its integer value, so one shared
 * Instance serves every dictionary.
 */
using System.Collections.Generic;

public class E_KeyCode_Comparer : IEqualityComparer<E_KeyCode> {
	public static readonly E_KeyCode_Comparer Instance = new E_KeyCode_Comparer();
	
	public bool Equals(E_KeyCode x, E_KeyCode y) {
		return x == y;
	}
	
	public int GetHashCode(E_KeyCode x) {
		return (int) x;
	}
}
