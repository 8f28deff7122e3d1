// A source of input beside the engine's touches and keys (the gamepad); InputManager starts it,
// polls it once a frame and flushes it, and it hands its events to InputManager.Process_Internal.
public interface IInputDriver
{
	void Initialize(InputManager manager);
	void Deinitialize(InputManager manager);
	void Update();
	void Flush();
}
