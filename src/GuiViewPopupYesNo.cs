using System;

// A question answered by AcceptButton (yes) or CloseButton (no, as are Escape and any other
// close). HasClosed gets the answer when the popup closes, once: it is cleared then.
public class GuiViewPopupYesNo : GuiViewTextBox
{
	private const string ACCEPT_BUTTON = "AcceptButton";
	protected const string CLOSE_BUTTON = "CloseButton";

	private bool m_Result;

	public Action<bool> HasClosed;

	public GuiButton AcceptButton { get; private set; }

	public GuiButton CloseButton { get; private set; }

	protected override void OnInitialize()
	{
		base.OnInitialize();
		AcceptButton = GetChild<GuiButton>(ACCEPT_BUTTON);
		CloseButton = GetChild<GuiButton>(CLOSE_BUTTON);
		AcceptButton.Released = delegate(GuiButton button)
		{
			m_Result = true;
			Close();
		};
		CloseButton.Released = delegate(GuiButton button)
		{
			m_Result = false;
			Close();
		};
	}

	protected override void OnOpen()
	{
		base.OnOpen();
		m_Result = false;
	}

	protected override void OnClosed()
	{
		Action<bool> hasClosed = HasClosed;
		HasClosed = null;
		if (hasClosed != null)
		{
			hasClosed(m_Result);
		}
		base.OnClosed();
	}
}
