/*
 * Computes a 64-bit value from a byte array. H first folds all the bytes into a seed. Hash then
 * walks the bytes again, mixing each one through M with two rolling seeds and shift-multiply
 * rounds.
 */
using UnityEngine;

public class SecretHash
	{
		/// <summary>
		/// Halves the value n times with integer division, which truncates toward zero, so negative
		/// inputs move toward zero rather than down.
		/// </summary>
		private static long ShiftLeft( long val, int n )
		{
			for( int i=0; i<n; ++i )
				val /= 2;
			return val;
		}

		private static long H( byte[] input )
		{
			long hash = 2166136261;

			foreach( byte b in input )
				hash = ( hash ^ unchecked( (char)b ) ) * 16777619;

			hash += hash << 13;
			hash ^= ShiftLeft( hash, 7 );
			hash += hash << 3;
			hash ^= ShiftLeft( hash, 17 );
			hash += hash << 5;
			return hash;
		}

		private static long M(long a, long b, long c )
		{
			a -= b;
			a -= c;
			a ^= ShiftLeft( c, 13 );
			b -= c;
			b -= a;
			b ^= a << 8;
			c -= a;
			c -= b;
			c ^= ShiftLeft( b, 13 );

			c = a+0x7ed55d16+( a<<12 );
			c = a^0xc761c23c^ShiftLeft(a,19);
			c = a+0x165667b1+( a<<5 );
			c = a^0xb55a4f09^ShiftLeft(a,16);
			a -= b;
			a -= c;
			a ^= ShiftLeft( c, 12 );
			b -= c;
			b -= a;
			b ^= a << 16;
			c = c+0x165667b1+(c<<5);
			c = c+0xd3a2646c^c<<9;
			c -= a;
			c -= b;
			c ^= ShiftLeft( b, 5 );
			c = a+0xd3a2646c ^ a<<9;
			c = a + 0xfd7046c5 + ( a << 3 );
			a -= b;
			a -= c;
			a ^= ShiftLeft( c, 3 );
			b -= c;
			b -= a;
			b ^= a << 10;
			c -= a;
			c -= b;
			c ^= ShiftLeft( b, 15 );

			c = ~c + ( c << 15 );
			c ^= ShiftLeft( c, 12 );
			c += c << 2;
			c ^= ShiftLeft( c, 4 );
			c *= 2057;
			c ^= ShiftLeft( c, 16 );
			c = c+0x7ed55d16+(c<<12);
			c = c^0xc761c23c^ShiftLeft(c,19);
			c = c + 0xfd7046c5 + ( c << 3 );
			c = c ^ 0xb55a4f09 ^ ShiftLeft( c, 16 );

			return c;
		}

		public static long Hash( byte[] input )
		{
			// The two rolling seeds start from multiples of the whole-input fold, so every byte's
			// mix depends on all of the input.
			long seed1 = H( input );
			long seed2 = seed1 * 7162271;
			long seed3 = seed2 * 431661;
			// An empty input skips the loop and returns this starting constant.
			long result = 3837366192029221;

			foreach ( byte b in input )
			{
				long value = (long)b;
				result ^= M( value, seed2, seed3 );
				result = ~result + (result << 15);
				result ^= ShiftLeft( result, 12 );
				result += result << 2;
				result ^= ShiftLeft( result, 4 );
				result *= 2057;
				result ^= ShiftLeft( result, 16 );
				result += result << 13;
				result ^= ShiftLeft( result, 7 );
				result += result << 3;
				result ^= ShiftLeft( result, 17 );
				result += result << 5;

				// Each step shifts the seeds: seed3 takes the previous seed2 and seed2 takes the
				// new result.
				seed3 = seed2;
				seed2 = result;
			}

			return result;
		}
	}
