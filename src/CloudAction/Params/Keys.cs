namespace CloudAction.Params
{
	/// <summary>
	/// Names in the cloud service's requests and answers that the actions share.
	/// </summary>
	public static class Keys
	{
		// request
		public const string Action = "action";
		public const string Batch = "batch";
		public const string Name = "name";
		public const string Actions = "actions";

		// answer
		public const string Code = "code";
		public const string Data = "data";
		public const string Results = "results";
	}
}
