// A modal view with a caption and a text: its GuiText children named CaptionLabel and TextLabel.
public class GuiViewTextBox : GuiViewModal
{
	private const string CAPTION = "CaptionLabel";
	private const string TEXT = "TextLabel";

	public GuiText Caption { get; private set; }

	public GuiText Text { get; private set; }

	protected override void OnInitialize()
	{
		base.OnInitialize();
		Caption = GetChild<GuiText>(CAPTION);
		Text = GetChild<GuiText>(TEXT);
	}
}
