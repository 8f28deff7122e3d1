using System;
using UnityEngine;

/// <summary>
/// Yes/No popup that reports the user's answer through WaitForUserResponse: accept reports true,
/// while the close button and escape report false.
/// </summary>
public abstract class GuiViewPopupYesNoWithCallback : GuiViewPopupYesNo {

	/// <summary>
	/// Delegate that gives the caller the information about the user's answer.
	/// </summary>
	public Action<bool> WaitForUserResponse;

	protected GuiViewPopupYesNoWithCallback()
	{
	}

	protected override void OnInitialize()
	{
		base.OnInitialize();
		CloseButton.Released += OnCloseReleased;
		AcceptButton.Released += OnAcceptReleased;
	}

	protected override bool OnEscape()
	{
		if (WaitForUserResponse != null)
		{
			WaitForUserResponse(false);
		}

		// Clearing the delegate after each call keeps a later close or escape from reporting a
		// second answer.
		WaitForUserResponse = null;

		return base.OnEscape();
	}

	protected override void OnDeinitialize()
	{
		CloseButton.Released -= OnCloseReleased;
		AcceptButton.Released -= OnAcceptReleased;
		base.OnDeinitialize();
	}

	private void OnCloseReleased(GuiButton bt)
	{
		if (WaitForUserResponse != null)
		{
			WaitForUserResponse(false);
		}

		WaitForUserResponse = null;
		Close();
	}

	private void OnAcceptReleased(GuiButton bt)
	{
		if (WaitForUserResponse != null)
		{
			WaitForUserResponse(true);
		}

		WaitForUserResponse = null;
	}
}
