/*
 * Base logger whose members are all virtual. By default Error, Warning and Info forward to
 * Debug.LogError, LogWarning and Log, with or without a context object. The block and state
 * members do nothing, and IsEmpty reports true, leaving subclasses to override them.
 */
using UnityEngine;

public class Logger
{
    public Logger()
    {
    }

    /// <summary>
    /// This base class stores nothing, so it always reports empty.
    /// </summary>
    public virtual bool IsEmpty()
    {
        return true;
    }

    public virtual void Clear()
    {
    }

    public virtual void PushBlock(string name, int fixSize, string separator = " | ")
    {
    }

    public virtual void PopBlock()
    {
    }

    public virtual void Error(object message, UnityEngine.Object obj)
    {
        Debug.LogError(message, obj);
    }

    public virtual void Error(object message)
    {
        Debug.LogError(message);
    }

    public virtual void Warning(object message, UnityEngine.Object obj)
    {
        Debug.LogWarning(message, obj);
    }

    public virtual void Warning(object message)
    {
        Debug.LogWarning(message);
    }

    public virtual void Info(object message, UnityEngine.Object obj)
    {
        Debug.Log(message, obj);
    }

    public virtual void Info(object message)
    {
        Debug.Log(message);
    }
}
