// Stand-in for Unity's UnityEngine.Profiling.Profiler API, written from this project's calls.
using System;

namespace UnityEngine.Profiling
{
	// Memory figures of this process, in bytes.
	public static class Profiler
	{
		// The managed heap's size.
		public static long GetMonoHeapSizeLong()
		{
			return GC.GetGCMemoryInfo().HeapSizeBytes;
		}

		// The managed memory in use.
		public static long GetMonoUsedSizeLong()
		{
			return GC.GetTotalMemory(false);
		}

		public static long GetTotalAllocatedMemoryLong()
		{
			return GC.GetTotalMemory(false);
		}

		// The memory the process holds.
		public static long GetTotalReservedMemoryLong()
		{
			return Environment.WorkingSet;
		}
	}
}
