/// <summary>
/// State of the daily build task: 0 = none, 1 to 3 = the task step that the hub started
/// (GuiMenuHub); while it is not 0 the box disassembles the task's kit (Box).
/// </summary>
public static class WanChengRenWu
{
	public static int time;
}
