/*
 * Test menu whose five buttons each start a coroutine against FacebookPlugin: login, loading
 * friends, posting text, posting a screenshot, and sending an app request. Each action first
 * checks login and the permission it needs. If either is missing, it awaits Login_Coroutine with
 * that permission as the scope and stops silently if the check still fails. Input is disabled
 * while awaiting login and the app request.
 */
using System.Collections;
using UnityEngine;

public class GuiMenuFbTest : GuiMenu
{
	#region fields
	private GuiButton m_ButtonFriendList;
	private GuiButton m_ButtonPlayerInfo;
	private GuiButton m_ButtonPostText;
	private GuiButton m_ButtonPostPicture;
	private GuiButton m_ButtonShowFriends;
	#endregion
	
	#region properties
	private Model model
	{
		get
		{
			return Game.Instance.Model;
		}
	}
	#endregion
	
	#region method overrides
	protected override void OnInitialize()
	{
		base.OnInitialize();

		m_ButtonFriendList = GetChild<GuiButton>("button_FriendList");
		m_ButtonPlayerInfo = GetChild<GuiButton>("button_PlayerInfo");
		m_ButtonPostText = GetChild<GuiButton>("button_PostText");
		m_ButtonPostPicture = GetChild<GuiButton>("button_PostPicture");
        m_ButtonShowFriends = GetChild<GuiButton>("button_ShowFriends");

		m_ButtonFriendList.Released = delegate(GuiButton button) { FriendList(); };
		m_ButtonPlayerInfo.Released = delegate(GuiButton button) { PlayerInfo(); };
		m_ButtonPostText.Released = delegate(GuiButton button) { PostText(); };
		m_ButtonPostPicture.Released = delegate(GuiButton button) { PostPicture(); };
        m_ButtonShowFriends.Released = delegate(GuiButton button) { ShowFriends(); };

	}

	void FriendList()
	{
		StartCoroutine(LoadFriends_Coroutine());
	}

	/// <summary>
	/// Forces a log in
	/// </summary>
	void PlayerInfo()
	{
		StartCoroutine(Login_Coroutine());
	}

	void PostText()
	{
		StartCoroutine(PostText_Coroutine("Telrotro Facebook post text"));
	}

	void PostPicture()
	{
		StartCoroutine(PostImage_Coroutine("Telrotro Facebook post image"));
	}
	
    void ShowFriends()
    {
        StartCoroutine(AppRequest_Coroutine("Telrotro Facebook app request"));
    }

	/// <summary>
	/// Init is awaited before Login; input is re-enabled after both, whatever the outcome, and
	/// callers check IsLoggedIn themselves afterwards.
	/// </summary>
	IEnumerator Login_Coroutine(string scopes = null)
	{
		InputManager.Enabled = false;

		// Login
		yield return FacebookPlugin.Instance.Init(null);
		yield return FacebookPlugin.Instance.Login(scopes, null);

		InputManager.Enabled = true;

		if (!FacebookPlugin.Instance.IsLoggedIn)
		{
			yield break;
		}
	}
	
	IEnumerator LoadFriends_Coroutine()
	{
		// This call needs the user_friends permission
		if(!FacebookPlugin.Instance.IsLoggedIn || !FacebookPlugin.Instance.HasPermission("user_friends"))
		{
			// Awaiting the nested coroutine makes the recheck below see the login's result.
			yield return StartCoroutine(Login_Coroutine("user_friends"));
			if(!FacebookPlugin.Instance.IsLoggedIn || !FacebookPlugin.Instance.HasPermission("user_friends"))
			{
				yield break;
			}
		}

		yield return FacebookPlugin.Instance.LoadFriends(null);
		// Any state other than SUCCEEDED ends the coroutine; the loaded friends are not used here.
		if(FacebookPlugin.Instance.PluginState != SocialPlugin.State.SUCCEEDED)
		{
			yield break;
		}
	} 
	
	IEnumerator PostText_Coroutine(string text)
	{
		// This call needs the publish_actions permission
		if(!FacebookPlugin.Instance.IsLoggedIn || !FacebookPlugin.Instance.HasPermission("publish_actions"))
		{
			yield return StartCoroutine(Login_Coroutine("publish_actions"));
			if(!FacebookPlugin.Instance.IsLoggedIn || !FacebookPlugin.Instance.HasPermission("publish_actions"))
			{
				yield break;
			}
		}

		yield return FacebookPlugin.Instance.PostStatus(text, null);
		if(FacebookPlugin.Instance.PluginState != SocialPlugin.State.SUCCEEDED)
		{
			yield break;
		}
	}

	IEnumerator PostImage_Coroutine(string text)
	{
		// This call needs the publish_actions permission
		if(!FacebookPlugin.Instance.IsLoggedIn || !FacebookPlugin.Instance.HasPermission("publish_actions"))
		{
			yield return StartCoroutine(Login_Coroutine("publish_actions"));
			if(!FacebookPlugin.Instance.IsLoggedIn || !FacebookPlugin.Instance.HasPermission("publish_actions"))
			{
				yield break;
			}
		}

		// Waiting for end of frame lets ReadPixels copy the finished frame. The full screen is
		// read into an RGB24 texture without mipmaps and encoded to PNG, and the texture is
		// destroyed before the upload, so only the byte array is kept.
		yield return new WaitForEndOfFrame();
		Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		screenshot.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		screenshot.Apply();
		byte[] bytes = screenshot.EncodeToPNG();
		Object.Destroy(screenshot);
		yield return FacebookPlugin.Instance.PostImage(text, bytes, null);
	}

	IEnumerator AppRequest_Coroutine(string text)
	{
		// Only login is needed here; no permission scope is requested.
		if(!FacebookPlugin.Instance.IsLoggedIn)
		{
			yield return StartCoroutine(Login_Coroutine());
			if(!FacebookPlugin.Instance.IsLoggedIn)
			{
				yield break;
			}
		}

		// Input stays disabled for the whole app request.
		InputManager.Enabled = false;
		yield return FacebookPlugin.Instance.AppRequest(text, 10, null);
		InputManager.Enabled = true;
	}
	#endregion
}
