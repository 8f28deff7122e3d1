/// <summary>
/// A GuiView subclass with no members of its own, carrying an Obsolete attribute that flags every
/// reference to it.
/// </summary>
[System.Obsolete("GuiViewPopupTutorialDetail has been marked deprecated. It will be removed in future version.")]
public sealed class GuiViewPopupTutorialDetail : GuiView
{
}
