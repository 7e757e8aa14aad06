// Part of the Unity engine stand-in: Debug prints to the console; errors and exceptions are also kept in Engine.errors.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// Set to false to keep plain logs off the console (the host's quiet mode); warnings and errors still print.
		public static bool printLogs = true;

		public static void Log(object message) { if (printLogs) Console.WriteLine(message); }
		public static void Log(object message, Object context) => Log(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) { if (printLogs) Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
		public static void LogError(object message)
		{
			Engine.errors.Add(message?.ToString());
			Console.WriteLine("Error: " + message);
		}
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
		public static void LogException(Exception exception)
		{
			Engine.errors.Add(exception.ToString());
			Console.WriteLine("Exception: " + exception);
		}
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void LogAssertion(object message) => LogError(message);
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
		/// <summary>
		/// Nothing is drawn, unlike Unity, whose lines show in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
		/// <summary>
		/// Does nothing; Unity pauses the editor here.
		/// </summary>
		public static void Break() { }
		/// <summary>
		/// Fixed true here; Unity reports whether the player is a development build.
		/// </summary>
		public static bool isDebugBuild => true;
	}
}
