/*
 * Declares one method, GetCipher, that returns an unsigned 32-bit value.
 */
using System;

namespace Encrypted
{
	public interface ICipherProvider
	{
		UInt32 GetCipher();
	}
}
