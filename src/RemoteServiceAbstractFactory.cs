using UnityEngine;

public static class RemoteServiceAbstractfactory
{
    #region Setters
    public static IRemoteService GetService()
    {
        // Always returns null; callers get no service.
        return null;
    }
    #endregion
}
