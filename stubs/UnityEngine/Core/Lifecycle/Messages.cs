// Stand-in for Unity's script messages (Awake, Update, OnTriggerEnter, ...), written from this project's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	// Finds a message method by name on an object's class or its base classes (public or not)
	// and calls it, as Unity does. Exceptions thrown by game code are logged like Unity logs
	// them, and the frame goes on (unless EngineHost.RethrowExceptions is set).
	internal static class Messages
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// A method taking no parameter, or one whose single parameter accepts argType.
		internal static MethodInfo Find(Type type, string name, Type argType)
		{
			Dictionary<string, MethodInfo> methods;
			if (!s_Cache.TryGetValue(type, out methods))
			{
				methods = new Dictionary<string, MethodInfo>();
				s_Cache[type] = methods;
			}
			string key = argType == null ? name : name + "|" + argType.FullName;
			MethodInfo method;
			if (methods.TryGetValue(key, out method))
			{
				return method;
			}
			method = null;
			MethodInfo withoutArgument = null;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					ParameterInfo[] parameters = m.GetParameters();
					if (argType != null && parameters.Length == 1 && parameters[0].ParameterType.IsAssignableFrom(argType))
					{
						method = m;
						break;
					}
					if (parameters.Length == 0 && withoutArgument == null)
					{
						withoutArgument = m;
					}
				}
				if (method != null || withoutArgument != null)
				{
					break;
				}
			}
			if (method == null)
			{
				method = withoutArgument;
			}
			methods[key] = method;
			return method;
		}

		internal static bool Has(Object target, string name)
		{
			return Find(target.GetType(), name, null) != null;
		}

		internal static void Send(Object target, string name)
		{
			Call(target, Find(target.GetType(), name, null), null);
		}

		internal static void Send(Object target, string name, object argument, Type argType)
		{
			Call(target, Find(target.GetType(), name, argType), argument);
		}

		// To every component of the object (enabled or not), like Unity's physics messages.
		internal static void SendToGameObject(GameObject go, string name, object argument, Type argType)
		{
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!c.m_Destroyed)
				{
					Send(c, name, argument, argType);
				}
			}
		}

		private static void Call(Object target, MethodInfo method, object argument)
		{
			if (method == null)
			{
				return;
			}
			object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { argument };
			object result = Invoke(target, method, arguments);
			// A message written as a coroutine (IEnumerator Start()) runs as one.
			IEnumerator routine = result as IEnumerator;
			MonoBehaviour behaviour = target as MonoBehaviour;
			if (routine != null && behaviour != null)
			{
				behaviour.StartCoroutine(routine);
			}
		}

		internal static object Invoke(object target, MethodInfo method, object[] arguments)
		{
			try
			{
				return method.Invoke(target, arguments);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void ReportException(Exception e)
		{
			if (EngineHost.RethrowExceptions)
			{
				ExceptionDispatchInfo.Capture(e).Throw();
			}
			Debug.LogException(e);
		}

		// For StartCoroutine(string) and Invoke(string): the method of that name taking nothing
		// or the one value given.
		internal static IEnumerator InvokeCoroutineMethod(MonoBehaviour target, string methodName, object value)
		{
			MethodInfo method = Find(target.GetType(), methodName, value == null ? typeof(object) : value.GetType());
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] arguments = method.GetParameters().Length == 0 ? null : new object[] { value };
			return Invoke(target, method, arguments) as IEnumerator;
		}
	}
}
