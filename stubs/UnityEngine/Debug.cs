// Stand-in for Unity's Debug (messages to the console) and UnityException.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(LogType type, string text)
		{
			var line = type == LogType.Log ? text : type + ": " + text;
			if (type == LogType.Log) Console.WriteLine(line); else Console.Error.WriteLine(line);
			// Log handlers always get an empty stack trace in this stub, where Unity passes one.
			Application.SendLog(text, "", type);
		}

		public static void Log(object message) { Write(LogType.Log, message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { Write(LogType.Warning, message?.ToString() ?? "Null"); }
		public static void LogError(object message) { Write(LogType.Error, message?.ToString() ?? "Null"); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception?.ToString()); }
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}
}
