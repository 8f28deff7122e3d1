/// <summary>
/// A yes/no popup with callback that adds no members to its base.
/// </summary>
public sealed class GuiViewPopupAppCloudSynced : GuiViewPopupYesNoWithCallback
{	
}
