using System;

// A message with one button, named CloseButton, that closes it. HasClosed is told when it closes,
// once: it is cleared then.
public class GuiViewPopupOk : GuiViewTextBox
{
	private const string CLOSE_BUTTON = "CloseButton";

	public Action HasClosed;

	protected override void OnInitialize()
	{
		base.OnInitialize();
		GuiButton closeButton = GetChild<GuiButton>(CLOSE_BUTTON);
		if (closeButton != null)
		{
			closeButton.Released = delegate(GuiButton button)
			{
				Close();
			};
		}
	}

	protected override void OnClosed()
	{
		Action hasClosed = HasClosed;
		HasClosed = null;
		if (hasClosed != null)
		{
			hasClosed();
		}
		base.OnClosed();
	}
}
