/// <summary>
/// A handler that takes one GuiToggle and returns nothing.
/// </summary>
public delegate void GuiToggleHandler(GuiToggle toggle);
