// Part of the Unity engine stand-in: Java objects and classes of the Android side. A Java class is
// the .NET class of the same full name in a loaded assembly (the vendors' stand-in of the Java side);
// calls go to its public methods of the same name by reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly Type m_Class;
		readonly object m_Object;

		internal AndroidJavaObject(Type javaClass, object instance)
		{
			m_Class = javaClass;
			m_Object = instance;
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, BindingFlags.Public | BindingFlags.Instance, m_Object, args);
		}

		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
		{
			object result = Invoke(methodName, BindingFlags.Public | BindingFlags.Static, null, args);
			if (typeof(ReturnType) == typeof(AndroidJavaObject) && result != null && !(result is AndroidJavaObject))
				result = new AndroidJavaObject(result.GetType(), result);
			return (ReturnType)result;
		}

		object Invoke(string methodName, BindingFlags flags, object target, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo method = m_Class.GetMethods(flags).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
			if (method == null)
				throw new UnityException("java.lang.NoSuchMethodError: no method " + methodName + " with " + args.Length + " arguments in " + m_Class.FullName);
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		public void Dispose()
		{
		}

		// The class of that full name in the loaded assemblies, loading the ones they reference
		// until it is found.
		internal static Type FindClass(string className)
		{
			HashSet<string> seen = new HashSet<string>();
			Queue<Assembly> queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (queue.Count > 0)
			{
				Assembly assembly = queue.Dequeue();
				if (!seen.Add(assembly.FullName))
					continue;
				Type type = assembly.GetType(className);
				if (type != null)
					return type;
				foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
				{
					if (seen.Contains(reference.FullName))
						continue;
					try
					{
						queue.Enqueue(Assembly.Load(reference));
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
			throw new UnityException("java.lang.ClassNotFoundException: " + className);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(FindClass(className), null)
		{
		}
	}
}
