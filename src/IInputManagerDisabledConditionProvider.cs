public interface IInputManagerDisabledConditionProvider
{
	// While true, InputManager reads and delivers no input.
	bool InputDisabledCondition { get; }
}
