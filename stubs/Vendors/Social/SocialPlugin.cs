// Stand-in for the social SDK's base: the state and error of the last social action.
public abstract class SocialPlugin
{
	public enum State
	{
		FAILED,
		SUCCEEDED,
		USER_CANCELED
	}

	public State PluginState { get; protected set; }

	public string LastError { get; protected set; }
}
