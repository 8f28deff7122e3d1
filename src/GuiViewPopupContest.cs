/// <summary>
/// A yes/no popup that also closes itself when its close button is released. It adds that handler
/// during initialisation and removes it during deinitialisation, if the button still exists.
/// </summary>
public sealed class GuiViewPopupContest : GuiViewPopupYesNo
{	
	protected override void OnInitialize()
	{
		base.OnInitialize();
		CloseButton.Released += OnCloseReleased;
	}
	
	protected override void OnDeinitialize()
	{
		if(CloseButton != null)
		{
			CloseButton.Released -= OnCloseReleased;
		}
		base.OnDeinitialize();
	}
	
	private void OnCloseReleased(GuiButton button)
	{
		Close();
	}
}
