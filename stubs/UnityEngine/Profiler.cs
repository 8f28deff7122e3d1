// Unity engine stand-in: UnityEngine.Profiler (memory figures from the .NET garbage collector).
using System;

namespace UnityEngine
{
	public static class Profiler
	{
		static uint Clamp(long bytes)
		{
			return (uint)Math.Min(bytes, uint.MaxValue);
		}

		public static uint GetTotalAllocatedMemory()
		{
			return Clamp(GC.GetTotalMemory(false));
		}

		public static uint GetTotalReservedMemory()
		{
			return Clamp(GC.GetGCMemoryInfo().TotalCommittedBytes);
		}

		public static uint GetTotalUnusedReservedMemory()
		{
			return GetTotalReservedMemory() - Math.Min(GetTotalReservedMemory(), GetTotalAllocatedMemory());
		}

		public static uint GetMonoHeapSize()
		{
			return Clamp(GC.GetGCMemoryInfo().HeapSizeBytes);
		}

		public static uint GetMonoUsedSize()
		{
			return GetTotalAllocatedMemory();
		}

		// A texture's pixels; other objects are not measured.
		public static int GetRuntimeMemorySize(Object o)
		{
			Texture texture = o as Texture;
			return texture != null ? texture.width * texture.height * 4 : 0;
		}
	}
}
