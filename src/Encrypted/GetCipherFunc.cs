/*
 * Declares a parameterless delegate that returns an unsigned 32-bit value.
 */
using System;

namespace Encrypted
{
	public delegate UInt32 GetCipherFunc();
}
