using System;

/// <summary>
/// A dictionary/map designated to store mappings between enum values and other values with no memory
/// allocations at runtime and no usage of generics.
/// </summary>
[Obsolete("Don't use! Even its autor doesn't do it :).")]
public class EnumMap<EnumType,ValueType>
{
    /// <summary>
    /// Holds data for a single enum key (index), it's empty if never set.
    /// </summary>
    struct Record
    {
        public EnumType m_Key;
        public ValueType m_Value;
        /// <summary>
        /// The k-link for the linked list of the used entries, a little bit about ineffective memory usage,
        /// but handy/easy implementation a little bit helps too.
        /// 
        /// If 0, it means the key is invalid, -1 means the entry is not used, otherwise it's the array index
        /// for the next entry (an index past the array ends the list).
        /// </summary>
        public int m_Next;
    }

    /// <summary>
    /// One slot for each number from min to max of the enum, indexed by key minus m_BaseIndex.
    /// Slots for numbers that are not enum members keep m_Next 0 and reject access.
    /// </summary>
    Record[] m_Data;

    readonly int m_BaseIndex;

    /// <summary>
    /// This is an ugly linked list of the existing entries for iteration/clear (instead of old-school, slow weak refs), but to
    /// obtain it we need to pay the speed for indirect access to the values (via index), but at least we only use a single array.
    /// It can potentialy decrease the performance of get/set ops by cache misses due to larger memory footprint and fragmentation, so far
    /// cannot deside which way is better (the other wat is to use 2 'parallel' arrays, one for keys and the other for values).
    /// </summary>
    int m_FirstUsed = Int32.MaxValue;

    /// <summary>
    /// C'tor.
    /// </summary>
    public EnumMap()
    {
        var enumType = typeof(EnumType);
        if (!enumType.IsEnum)
            throw new NotSupportedException(String.Format("The parameter type {0} is not an enum!", enumType));

        if (ReflectionUtils.HasAttribute<FlagsAttribute>(enumType, false))
            throw new NotSupportedException(String.Format("Enum type {0} is marked as 'flags' which is unsupported!", enumType));

        var uType = Enum.GetUnderlyingType(enumType);
        var supported = new Type[] { typeof(Byte), typeof(Int16), typeof(Int32), typeof(SByte), typeof(UInt16), typeof(UInt32) };
        if (Array.IndexOf(supported, uType) == -1)
            throw new NotSupportedException(String.Format("The underlying type of an enum {0} is {1} which is unsupported!", enumType, uType));

        var values = Enum.GetValues(enumType);
        if (values.Length == 0)
            throw new NotSupportedException(String.Format("Enum type {0} used for indexing is empty!", enumType));

        int min = Int32.MaxValue;
        int max = Int32.MinValue;

        for (int i = 0; i < values.Length; i++)
        {
            int val = ToIndex(values.GetValue(i));
            if (min > val)
                min = val;
            if (max < val)
                max = val;
        }

        // An enum with values 2 and 5 gives a base of 2 and 4 slots, and slots 1 and 2 stay
        // invalid. The 128 cap bounds the array for sparse enums.
        int arrSize = max - min + 1;
        const int cMaxIndices = 128;
        if (arrSize > cMaxIndices)
            throw new NotSupportedException(String.Format("Range of values in {0} is too big to index!", enumType));

        m_BaseIndex = min;
        m_Data = new Record[arrSize];

        // Marks each real member as valid but unused (-1). All other slots keep 0.
        for (int i = 0; i < values.Length; i++)
        {
            var val = (EnumType)values.GetValue(i);
            var idx = ToIndex(val) - m_BaseIndex;
            m_Data[idx].m_Key = val;
            m_Data[idx].m_Next = -1;
        }
    }

    ~EnumMap()
    {
        m_Data = null;
    }

    /// <summary>
    /// Unsets all values.
    /// </summary>
    public void Clear()
    {
        // Walks only the used entries through the list, so the cost depends on how many entries
        // are set, not on the enum range.
        var i = m_FirstUsed;
        var dataLen = m_Data.Length;
        var defVal = default(ValueType);
        while (i < dataLen)
        {
            int next = m_Data[i].m_Next;
            m_Data[i].m_Value = defVal;
            m_Data[i].m_Next = -1;
            i = next;
        }
        // Int32.MaxValue marks an empty list, because any index at or past the array length ends
        // iteration.
        m_FirstUsed = Int32.MaxValue;
    }

    public ValueType this[EnumType key]
    {
        get {  return Get(key); }
        set {  Set(key, value); }
    }

    public delegate void ForEachFunc(EnumType key, ValueType val);

    /// <summary>
    /// Sets value for an enum key.
    /// </summary>
    public void Set(EnumType key, ValueType val)
    {
        var idx = ToIndex(key) - m_BaseIndex;
        // Keys outside min..max fail on the array index itself. Non-member keys inside the range
        // are caught by the INVALID_SENTRY check.
        if (m_Data[idx].m_Next != INVALID_SENTRY)
        {
            m_Data[idx].m_Value = val;
            // Only -1 gets here: the key is valid but not yet in the used list. Entries already in
            // the list keep their link.
            if (m_Data[idx].m_Next <= 0)
            {
                // It wasn't set at all yet
                if (idx == 0 || idx < m_FirstUsed)
                {
                    // The first added or the one with smallest index
                    m_Data[idx].m_Next = m_FirstUsed;
                    m_FirstUsed = idx;
                }
                else
                {
                    // The list is kept in ascending index order. Walk down to the nearest used
                    // slot and splice in after it. Such a slot always exists, because idx is above
                    // m_FirstUsed.
                    int prev = idx;
                    // A used entry always has m_Next > 0. The tail holds Int32.MaxValue, and slot
                    // 0, when used, is always the head, so no link points to it.
                    while (prev > 0)
                    {
                        prev--;
                        if (m_Data[prev].m_Next > 0)
                            break;
                    }
                    m_Data[idx].m_Next = m_Data[prev].m_Next;
                    m_Data[prev].m_Next = idx;
                }
            }
        }
        else
            throw new IndexOutOfRangeException(String.Format("Key '{0}' is invalid!", key));
    }

    /// <summary>
    /// Returns value of an enum key.
    /// </summary>
    public ValueType Get(EnumType key)
    {
        // An unused valid key returns default(ValueType), which it holds after construction, Clear
        // or Remove.
        var idx = ToIndex(key) - m_BaseIndex;
        if (m_Data[idx].m_Next == INVALID_SENTRY)
            throw new IndexOutOfRangeException(String.Format("Key '{0}' is invalid!", key));

        return m_Data[idx].m_Value;
    }

    public void Remove(EnumType key)
    {
        var idx = ToIndex(key) - m_BaseIndex;
        // Unused keys, and non-member keys inside the range, are ignored here without an
        // exception.
        if (m_Data[idx].m_Next > 0)
        {
            m_Data[idx].m_Value = default(ValueType);
            if (m_FirstUsed == idx)
                m_FirstUsed = m_Data[idx].m_Next;
            else
            {
                // Same backward search as in Set, to find the predecessor whose link must skip
                // this entry.
                int prev = idx;
                while (prev > 0)
                {
                    prev--;
                    if (m_Data[prev].m_Next > 0)
                        break;
                }
                m_Data[prev].m_Next = m_Data[idx].m_Next;
            }
            m_Data[idx].m_Next = -1;
        }
    }

    public void ForEach(ForEachFunc func)
    {
        var i = m_FirstUsed;
        var dataLen = m_Data.Length;
        while (i < dataLen)
        {
            // Copies the record and advances before the callback, so the callback may remove the
            // current key without breaking the walk.
            var rec = m_Data[i];
            i = rec.m_Next;
            func(rec.m_Key, rec.m_Value);
        }
    }

    /// <summary>
    /// Zero is the default of m_Next, so every slot not claimed by an enum member is invalid
    /// without extra setup.
    /// </summary>
    const int INVALID_SENTRY = 0;

    /// <summary>
    /// Converts a boxed enum value of any supported underlying type to an int.
    /// </summary>
    private static int ToIndex(object value)
    {
        return unchecked((int)Convert.ToInt64(value));
    }
}
