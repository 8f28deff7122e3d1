/*
 * Static logging front end over Unity's Debug. Each public output method carries a Conditional
 * attribute, so its calls, including their argument evaluation, are compiled out unless the
 * matching LOG_ symbol is defined. All text passes through one static StringBuilder:
 * ConstructMessage clears it and may prepend a timestamp, while Data and the ToString helpers
 * append nested dumps that Flush emits in chunks. Groups are integer ids kept in a set that
 * callers enable, disable and query.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Debug = UnityEngine.Debug;

public static class Log {

    static Log() {
        EnforceTimeStamps = false;
    }

    /// <summary>
    /// When true, every message built by ConstructMessage is timestamped, whatever the per-call
    /// flag says. The static constructor starts it off.
    /// </summary>
    public static bool EnforceTimeStamps {
        get;
        set;
    }

    #region Output with groups
    // Lets strange programmer to limit bandwidth of messages.
    // Use it systematically to log your data.

    static readonly string INDENT = "    ";
    /// <summary>
    /// Enabled group ids. Adding an id twice has no effect, and removing an absent id does nothing.
    /// </summary>
    static HashSet<int> m_Enabled = new HashSet<int>();


    [Conditional("LOG_INFOS")]
    public static void Info(object msg, UnityEngine.Object owner = null, int callstackOffset = 0, bool withTimeStamp = false) {
        string finalMessage = ConstructMessage(msg, withTimeStamp);
        // The owner is passed as Debug.Log context, so selecting the console entry highlights that
        // object.
        Debug.Log(finalMessage, owner);
    }

    [Conditional("LOG_INFOS")]
    public static void Info(int msgGroup, object msg, UnityEngine.Object owner = null, int callstackOffset = 0, bool withTimeStamp = false) {
        if (!IsGroupEnabled(msgGroup)) {
            return;
        }
    }

    [Conditional("LOG_WARNINGS")]
    public static void Warning(object msg, UnityEngine.Object owner = null, int callstackOffset = 0, bool withTimeStamp = false) {
        string finalMessage = ConstructMessage(msg, withTimeStamp);
        Debug.LogWarning(finalMessage, owner);
    }

    [Conditional("LOG_WARNINGS")]
    public static void Warning(int msgGroup, object msg, UnityEngine.Object owner = null, int callstackOffset = 0, bool withTimeStamp = false) {
        if (!IsGroupEnabled(msgGroup)) {
            return;
        }
    }

    [Conditional("LOG_ERRORS")]
    public static void Error(object msg, UnityEngine.Object owner = null, int callstackOffset = 0, bool withTimeStamp = false) {
        string finalMessage = ConstructMessage(msg, withTimeStamp);
        Debug.LogError(finalMessage, owner);
    }

    [Conditional("LOG_ERRORS")]
    public static void Error(int msgGroup, object msg, UnityEngine.Object owner = null, int callstackOffset = 0, bool withTimeStamp = false) {
        if (!IsGroupEnabled(msgGroup)) {
            return;
        }
    }

    [Conditional("LOG_EXCEPTIONS")]
    public static void Exception(Exception exc, UnityEngine.Object owner = null, int callstackOffset = 0) {
        Debug.LogException(exc, owner);
    }

    [Conditional("LOG_DATA")]
    public static void Data(object data) {
    }

    [Conditional("LOG_DATA")]
    public static void Data(object obj, string prefix) {
        // Writes a newline, a header with a type tag and count for lists and dictionaries, then
        // the nested entries. The forced flush emits whatever remains. For a list {1, 2} with
        // prefix "> ", the output is "> i-list [2]", "> - 0 ... 1" and "> - 1 ... 2".
        m_StringBuilder.Append("\n");
        if (obj == null) {
            m_StringBuilder.AppendFormat("{0}null", prefix);
        } else if (obj is IList) {
            IList list = obj as IList;
            m_StringBuilder.AppendFormat("{0}i-list [{1}] \n", prefix, list.Count);
            ToString(prefix, list);

        } else if (obj is IDictionary) {
            IDictionary dict = obj as IDictionary;
            m_StringBuilder.AppendFormat("{0}i-dict [{1}] \n", prefix, dict.Count);
            ToString(prefix, dict);
        } else {
            m_StringBuilder.AppendFormat("{0}{1} \n", prefix, obj);
        }
        m_StringBuilder.Append("\n");
        Flush(true);
    }

    /// <summary>
    /// Enables the group.
    /// </summary>
    public static void EnableGroup(int msgGroup) {
        m_Enabled.Add(msgGroup);
    }

    public static void DisableGroup(int msgGroup) {
        m_Enabled.Remove(msgGroup);
    }

    public static bool IsGroupEnabled(int msgGroup) {
        return m_Enabled.Contains(msgGroup);
    }

    private static string ConstructMessage(object msg, bool addTimeStamp) {
        // Resetting the shared builder makes each message start from empty text.
        m_StringBuilder.Length = 0;
        if (addTimeStamp || EnforceTimeStamps) {
            float t = Time.realtimeSinceStartup;
            // Splits the seconds since startup into hours, minutes and seconds. For example,
            // 3725.5 gives hh 1, mm 2 and t 5.5, printed as "[ 01:02:05.500 ]".
            int hh = Mathf.FloorToInt(t/3600);
            t -= hh*3600;
            int mm = Mathf.FloorToInt(t/60);
            t -= mm*60;

            m_StringBuilder.AppendFormat("[ {0}:{1}:{2} ]    ", hh.ToString("00"), mm.ToString("00"), t.ToString("00.000"));
        }
        m_StringBuilder.Append(msg);
        return m_StringBuilder.ToString();
    }

    /// <summary>
    /// Each element prints as "- index ... value" at this prefix. A nested list or dictionary
    /// prints a header here and its contents one INDENT deeper. Flush(false) after each element
    /// emits the builder whenever it passes 666 characters.
    /// </summary>
    private static void ToString(string prefix, IList obj) {
        int idx = 0;
        string str = prefix + INDENT;
        foreach (var item in obj) {
            if (item is IList) {
                IList list = item as IList;
                m_StringBuilder.AppendFormat("{0}- {1} ... i-list [{2}] \n", prefix, idx, list.Count);
                ToString(str, list);
            } else if (item is IDictionary) {
                IDictionary dict = item as IDictionary;
                m_StringBuilder.AppendFormat("{0}- {1} ... i-dict [{2}] \n", prefix, idx, dict.Count);
                ToString(str, dict);
            } else {
                m_StringBuilder.AppendFormat("{0}- {1} ... {2} \n", prefix, idx, item);
            }
            Flush(false);
            idx++;
        }
    }

    private static void ToString(string prefix, IDictionary obj) {
        string str = prefix + INDENT;
        // Mirrors the list dump, but uses the entry key in place of an index and ":" in place of
        // "..." for plain values. A non-generic IDictionary enumerates as DictionaryEntry.
        foreach (DictionaryEntry de in obj) {
            if (de.Value is IList) {
                IList list = de.Value as IList;
                m_StringBuilder.AppendFormat("{0}- {1} ... i-list [{2}] \n", prefix, de.Key, list.Count);
                ToString(str, list);
            } else if (de.Value is IDictionary) {
                IDictionary dict = de.Value as IDictionary;
                m_StringBuilder.AppendFormat("{0}- {1} ... i-dict [{2}] \n", prefix, de.Key, dict.Count);
                ToString(str, dict);
            } else {
                m_StringBuilder.AppendFormat("{0}- {1} : {2} \n", prefix, de.Key, de.Value);
            }
            Flush(false);
        }
    }
    #endregion // Groups

    #region Outut Buffering
    static StringBuilder m_StringBuilder = new StringBuilder(1024);
    /// <summary>
    /// Emits and clears the builder when forced or when it exceeds 666 characters, so one large
    /// dump appears as several console entries.
    /// </summary>
    private static void Flush(bool forced) {
        if (forced || m_StringBuilder.Length > 666) {
            Debug.Log(m_StringBuilder.ToString());
            m_StringBuilder.Length = 0;
        }
    }
    #endregion // Buffering

} // class
