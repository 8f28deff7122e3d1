using System;

/// <summary>
/// A remote service the player signs in to (CloudLogin); RemoteServiceAbstractfactory gives the one
/// in use.
/// </summary>
public interface IRemoteService
{
	// callback gets whether the connection succeeded
	void Connect(Action<bool> callback);
}
