/*
 * FastIsNull uses the static object.Equals, which checks the reference only, so a destroyed object
 * that is still referenced counts as non-null.
 */
using UnityEngine;

public static class ObjectExtension
{
    public static bool FastIsNull(this Object @this)
    {
        return object.Equals(@this, null);
    }

    public static bool FastEquals(this Object @this, Object other)
    {
        return object.Equals(@this, other);
    }

    public static T FastAs<T>(this Object @this) where T : class
    {
        return @this as T;
    }
}
