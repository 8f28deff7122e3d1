// Unity engine stand-in: UnityEngine.UnityException (an error the engine throws).
using System;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException(string message) : base(message)
		{
		}
	}
}
