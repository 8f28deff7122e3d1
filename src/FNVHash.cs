using System;

/// Partial implemenation of Fowler–Noll–Vo (FNV) hash function
public class FNVHash
{
	/// <summary>
	/// FNV hash
	/// </summary>
	public static int CalcFNVHash(string str)
	{
		UInt32 hash = 2166136261;
        // An empty string returns the offset basis 2166136261 cast to int.
        foreach (char c in str.ToCharArray())
        {
			// The shifts sum to a multiply by 0x01000193 (1+2+16+128+256+2^24), the 32-bit FNV
			// prime. Multiplying before the XOR is the FNV-1 order.
			hash += (hash << 1) + (hash << 4) + (hash << 7) + (hash << 8) + (hash << 24);
            hash ^= c;
        }

		return (int) hash;
	}

	/// <summary>
	/// Modification of FNV hash to get similiar results for small and large strings        
	/// </summary>
	public static int CalcModFNVHash(string str)
	{
		char[] ca = str.ToCharArray();
        UInt32 hash = 2166136261; 
		
		foreach (char c in ca) 
		{
			// XOR before the multiply is the FNV-1a order. The shift steps after the loop further
			// mix the final bits.
			hash = (hash ^ c) * 0x01000193;
		}

		hash += hash << 13;
		hash ^= hash >> 7;
		hash += hash << 3;
		hash ^= hash >> 17;
		hash += hash << 5;
		return (int)hash;
    }
}
