/*
 * Offline remote service that is always ready; a connect callback is always told the connection
 * failed.
 */
using System;
using UnityEngine;
using Cloud;

public class LocalService : IRemoteService
{

    #region IRemoteService
    public void Connect()
    {

    }

    public void Connect(Action<bool> callback)
    {

        if (callback != null)
            callback(false);
    }

    public bool IsReady()
    {
        return true;
    }
    #endregion
}
