/*
 * Wraps a string id in a value type with string equality, ordinal ordering and a cached hash.
 * default(CategoryId) is None, prints as undefined and converts to an empty string.
 */
using UnityEngine;

public struct CategoryId
{
    [SerializeField]
    private string m_Value;
    private int m_CachedHash;

    public static readonly CategoryId None = default(CategoryId);

    public CategoryId(string cid)
    {
        m_Value = cid;
        // A hash of 0 means not yet computed, and a null or empty id keeps it at 0.
        m_CachedHash = !string.IsNullOrEmpty(m_Value) ? m_Value.GetHashCode() : 0;
    }

    public bool Equals(CategoryId other)
    {
        return string.Equals(m_Value, other.m_Value);
    }

    public override bool Equals(object obj)
    {
        return obj is CategoryId ? Equals((CategoryId)obj) : false;
    }

    public override int GetHashCode()
    {
        // Recomputes whenever the cache is 0, which happens for default instances and for ids
        // whose string hash is 0.
        if (m_CachedHash == 0 && !string.IsNullOrEmpty(m_Value))
            m_CachedHash = m_Value.GetHashCode();
        return m_CachedHash;
    }

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(m_Value))
            return string.Format("CategoryId({0})", m_Value);
        return "CategoryId(<undefined>)";
    }

    public static explicit operator CategoryId(string cid)
    {
        return new CategoryId(cid);
    }

    public static implicit operator string(CategoryId other)
    {
        // None converts to string.Empty rather than null.
        return other.m_Value != null ? other.m_Value : string.Empty;
    }

    public static bool operator >(CategoryId lhs, CategoryId rhs)
    {
        // CompareOrdinal ranks a null id below every non-null id.
        return string.CompareOrdinal(lhs.m_Value, rhs.m_Value) > 0;
    }

    public static bool operator <(CategoryId lhs, CategoryId rhs)
    {
        return string.CompareOrdinal(lhs.m_Value, rhs.m_Value) < 0;
    }
}
