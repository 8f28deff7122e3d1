// Receives the current GuiEvent.
public interface IGuiEventListener
{
	void HandleEvent();
}
