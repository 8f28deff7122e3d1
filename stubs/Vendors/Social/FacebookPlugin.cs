// Stand-in for the Facebook SDK: nobody is logged in and no login succeeds, so every action ends in failure on a later frame, through PluginState/LastError and the callback, and is logged.
using System;
using System.Collections;
using UnityEngine;

public sealed class FacebookPlugin : SocialPlugin
{
	public static readonly FacebookPlugin Instance = new FacebookPlugin();

	public bool IsLoggedIn
	{
		get { return false; }
	}

	public bool HasPermission(string permission)
	{
		return false;
	}

	public IEnumerator Init(Action<State, string> callback)
	{
		return Fail("init", callback);
	}

	public IEnumerator Login(string scopes, Action<State, string> callback)
	{
		return Fail("login", callback);
	}

	public IEnumerator LoadFriends(Action<State, string> callback)
	{
		return Fail("load friends", callback);
	}

	public IEnumerator PostStatus(string text, Action<State, string> callback)
	{
		return Fail("post status", callback);
	}

	public IEnumerator PostImage(string text, byte[] image, Action<State, string> callback)
	{
		return Fail("post image", callback);
	}

	public IEnumerator PostImage(string text, byte[] image, string target, Action<State, string> callback)
	{
		return Fail("post image", callback);
	}

	public IEnumerator AppRequest(string text, int maxRecipients, Action<State, string> callback)
	{
		return Fail("app request", callback);
	}

	private IEnumerator Fail(string action, Action<State, string> callback)
	{
		yield return null;
		PluginState = State.FAILED;
		LastError = action + ": no Facebook account on this device";
		Debug.Log("Facebook: " + LastError);
		if (callback != null) callback(PluginState, LastError);
	}
}
