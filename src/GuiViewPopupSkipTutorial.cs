/// <summary>
/// A yes/no popup with callback that adds no members to GuiViewPopupYesNoWithCallback.
/// </summary>
public sealed class GuiViewPopupSkipTutorial : GuiViewPopupYesNoWithCallback
{
}
