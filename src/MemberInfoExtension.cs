using System.Reflection;

/// <summary>
/// Extension helpers that return attributes typed as T instead of as object.
/// </summary>
public static class MemberInfoExtension
{
    /// <summary>
    /// Returns a custom attribute, for this member,
    /// that matches the specified type (T).
    /// </summary>
    /// <typeparam name="T">
    /// The type of custom attribute to search for.
    /// </typeparam>
    /// <param name="this">
    /// Provides a hint to the compiler that this method can be called directly from
    /// an instance of MemberInfo (eg: FieldInfo, PropertyInfo, etc).
    /// </param>
    /// <param name="index">
    /// The zero-based index of the attribute to be found, in the case of the member
    /// having more than one matching attribute.
    /// </param>
    /// <param name="inherit">
    /// When true, look up the hierarchy chain for the inherited custom attribute.
    /// </param>
    /// <returns>
    /// An attribute that matches the specified search criteria; otherwise null.
    /// </returns>
    public static T GetCustomAttribute<T>(this MemberInfo @this, int index, bool inherit = false) where T : class
    {
        // A negative index returns null instead of throwing.
        if (index < 0)
        {
            return null;
        }

        object[] attributes = @this.GetCustomAttributes(typeof (T), inherit);

        // An index past the match count also returns null: with two matches, index 2 gives null.
        // The cast cannot fail because the lookup was filtered by typeof(T).
        return index < attributes.Length ? (T)attributes[index] : null;
    }

    /// <summary>
    /// Returns an array of a custom attributes, for this member,
    /// that match the specified type (T).
    /// </summary>
    /// <typeparam name="T">
    /// The type of custom attribute to search for.
    /// </typeparam>
    /// <param name="this">
    /// Provides a hint to the compiler that this method can be called directly from
    /// an instance of MemberInfo (eg: FieldInfo, PropertyInfo, etc).
    /// </param>
    /// <param name="inherit">
    /// When true, look up the hierarchy chain for the inherited custom attribute.
    /// </param>
    /// <returns>
    /// An array of zero or more attributes that matches the specified search criteria.
    /// </returns>
    public static T[] GetCustomAttributes<T>(this MemberInfo @this, bool inherit = false) where T : class
    {
        // Because of the as cast, the result is null rather than an exception if the returned
        // array's runtime type is not T[].
        return @this.GetCustomAttributes(typeof (T), inherit) as T[];
    }
}
