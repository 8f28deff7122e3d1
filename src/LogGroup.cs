// The message groups of Log.
public static class LogGroup
{
	public const int Telrotro = 1;
	public const int TextDatabase = 2;
	public const int AnimEvents = 3;
}
