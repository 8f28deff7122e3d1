/*
 * Generic wrappers over Delegate.CreateDelegate that take the delegate type as T. They cast with
 * as, so the caller gets a typed delegate or null.
 */
using System;
using System.Reflection;

public static class MethodInfoExtension
{
    public static T CreateDelegate<T>(this MethodInfo @this) where T : class
    {
        return Delegate.CreateDelegate(typeof (T), @this) as T;
    }

    public static T CreateDelegate<T>(this MethodInfo @this, bool throwOnBindFailure) where T : class
    {
        return Delegate.CreateDelegate(typeof (T), @this, throwOnBindFailure) as T;
    }

    /// <summary>
    /// These overloads bind the method to the given target object, which becomes the instance (or
    /// first argument) of the delegate.
    /// </summary>
    public static T CreateDelegate<T>(this MethodInfo @this, object target) where T : class
    {
        return Delegate.CreateDelegate(typeof (T), target, @this) as T;
    }

    public static T CreateDelegate<T>(this MethodInfo @this, object target, bool throwOnBindFailure) where T : class
    {
        return Delegate.CreateDelegate(typeof (T), target, @this, throwOnBindFailure) as T;
    }
}
