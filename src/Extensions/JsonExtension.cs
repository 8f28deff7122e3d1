using LitJson;

namespace Extensions.Json
{
	/// <summary>
	/// Writes the request objects of the cloud actions (CloudRequest.*: anonymous objects) as JSON,
	/// Send.Method by name.
	/// </summary>
	public static class JsonExtension
	{
		static JsonExtension()
		{
			JsonMapper.RegisterExporter<Cloud.Send.Method>((method, writer) => writer.Write(method.ToString()));
		}

		public static string ToJson(this object request)
		{
			return JsonMapper.ToJson(request);
		}
	}
}
