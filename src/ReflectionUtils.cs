/*
 * Checks a type for attribute T, inherited ones too when inherit is set.
 */
using System;

public static class ReflectionUtils
{
	public static bool HasAttribute<T>(Type type, bool inherit) where T : Attribute
	{
		return type.IsDefined(typeof(T), inherit);
	}
}
