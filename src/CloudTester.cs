/// <summary>
/// Adds no members of its own; all behaviour comes from CloudTesterBase.
/// </summary>
public class CloudTester : CloudTesterBase
{
}
