// Stand-in for Unity's AOT.MonoPInvokeCallbackAttribute, written from this project's calls.
using System;

namespace AOT
{
	// Marks a static method that native code calls back; a marker only.
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
