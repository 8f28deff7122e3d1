/// <summary>
/// Product list using GuiProductItemBase as is, with empty enable and disable hooks.
/// </summary>
public sealed class GuiProductItemCollection : GuiProductItemBase
{
    protected override void BaseOnEnable()
    {
    }

    protected override void BaseOnDisable()
    {
    }
}
