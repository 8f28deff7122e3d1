/// <summary>
/// Shop list item whose enable and disable hooks do nothing.
/// </summary>
public sealed class GuiProductItemShop : GuiProductItemBase
{
	protected override void BaseOnEnable() 	{}
	protected override void BaseOnDisable()	{}
}
