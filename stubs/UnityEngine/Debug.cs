// Stand-in for the Unity engine: Debug prints to stderr; unityLogger.logEnabled silences it.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Unity's ILogger has many more members; this one has only logEnabled.
	/// </summary>
	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	public class Debug
	{
		class Logger : ILogger
		{
			public bool logEnabled { get; set; } = true;
		}

		public static ILogger unityLogger { get; } = new Logger();

		static void Write(string kind, object message)
		{
			if (unityLogger.logEnabled) Console.Error.WriteLine($"[{kind}] {message}");
		}

		public static void Log(object message) => Write("Log", message);
		public static void LogError(object message) => Write("Error", message);
		public static void LogException(Exception exception) => Write("Exception", exception);
	}
}
