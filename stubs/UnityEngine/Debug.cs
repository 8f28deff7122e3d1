// Unity engine stand-in: UnityEngine.Debug (logs to standard output and to Application.logMessageReceived).
using System;

namespace UnityEngine {

	public enum LogType {
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug {
		static readonly object s_Lock = new object();

		public static void Log(object message) {
			Write(LogType.Log, message, "");
		}

		public static void Log(object message, Object context) {
			Log(message);
		}

		public static void LogWarning(object message) {
			Write(LogType.Warning, message, "");
		}

		public static void LogWarning(object message, Object context) {
			LogWarning(message);
		}

		public static void LogError(object message) {
			Write(LogType.Error, message, Environment.StackTrace);
		}

		public static void LogError(object message, Object context) {
			LogError(message);
		}

		public static void LogException(Exception exception) {
			Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		public static void LogException(Exception exception, Object context) {
			LogException(exception);
		}

		/// <summary>
		/// Draws nothing in this stub, while Unity draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) {
		}

		static void Write(LogType type, object message, string stackTrace) {
			string text = message == null ? "Null" : message.ToString();
			lock (s_Lock) {
				Console.Out.WriteLine(type == LogType.Log ? text : type + ": " + text);
				if (type == LogType.Exception)
					Console.Out.WriteLine(stackTrace);
			}
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
