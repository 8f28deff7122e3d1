// Model.cs imports this namespace; the view selection it names is done by GuiTabBar.
namespace MFramework.add_ons.io.gui.view_selector
{
}
