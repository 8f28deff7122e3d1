using CloudAction;
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Extensions that defer sending until CloudActionManager is enabled, so actions can be started
/// before it is ready.
/// </summary>
public static class CloudActionExtension
{
    /// <summary>
    /// Обертка, для вызова из потоков не главных потоков Unity (при CloudActionManager == null)
    /// </summary>
    public static Coroutine SendImmediateExt(this CloudAction.Base _this)
    {
        return WaitForCloudActionManager(() =>
        {
            return _this.SendImmediate();
        });
    }

    /// <summary>
    /// Обертка, для вызова из потоков не главных потоков Unity (при CloudActionManager == null)
    /// </summary>
    public static Coroutine SendQueuedExt(this CloudAction.Base _this)
    {
        return WaitForCloudActionManager(() =>
        {
            return _this.SendQueued();
        });
    }

    /// <summary>
    /// Обертка, для вызова из потоков не главных потоков Unity (при CloudActionManager == null)
    /// </summary>
    public static Coroutine SendBatchedExt(this CloudAction.Base _this)
    {
        return WaitForCloudActionManager(() =>
        {
            return _this.SendBatched();
        });
    }

    private static IEnumerator WaitForCloudActionManagerCoroutine(Func<Coroutine> ready)
    {
        // Polls once per frame; if the manager never becomes enabled, the send never happens.
        while (!CloudActionManager.IsEnabled)
        {
            yield return null;
        }
        // Yielding the inner coroutine makes the outer one finish only after the send finishes.
        yield return ready();
    }

    private static Coroutine WaitForCloudActionManager(Func<Coroutine> ready)
    {
        if (!CloudActionManager.IsEnabled)
        {
            // The returned coroutine is the waiting wrapper, not the send itself.
            return Coroutines.Start(WaitForCloudActionManagerCoroutine(ready));
        }
        else
        {
            // Already enabled: send at once with no extra frame of delay.
            return ready();
        }
    }
}
