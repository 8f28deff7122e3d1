using UnityEngine;

public static class RemoteServiceAbstractfactory
{
    #region Setters
    public static IRemoteService GetService()
    {
        // The local service is the one in use.
        return new LocalService();
    }
    #endregion
}
