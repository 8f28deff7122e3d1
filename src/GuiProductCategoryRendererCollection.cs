/// <summary>
/// Category renderer that adds nothing to GuiProductCategoryRendererBase's label behaviour.
/// </summary>
public sealed class GuiProductCategoryRendererCollection : GuiProductCategoryRendererBase
{
}
