/*
 * Every log line is built and printed by Write. Logger's level methods pass no category.
 * LogCategory passes its Name and drops Debug lines unless its BetaLevel allows them. Write puts
 * together the local time, the upper-case level, an optional category, the message, any data and
 * any exception, then prints the line while holding a lock that Flush also takes.
 */
using System;
using System.Collections;
using System.Linq;

namespace Dratavo.Logging
{
	/// <summary>
	/// The order of these members matters, because LogCategory compares levels as numbers: Debug is
	/// the lowest and Fatal the highest.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warn,
		Error,
		Fatal
	}

	/// <summary>
	/// Writes one line a message on standard output: level, message, data and exception.
	/// </summary>
	public static class Logger
	{
		/// <summary>
		/// Write and Flush share this single lock, so a flush never runs in the middle of a line
		/// being written.
		/// </summary>
		private static readonly object _syncRoot = new object();

		#region Public Static Methods
		public static void Debug(string message, object data = null)
		{
			Write(LogLevel.Debug, null, message, data, null);
		}

		public static void Info(string message, object data = null)
		{
			Write(LogLevel.Info, null, message, data, null);
		}

		public static void Warn(string message, object data = null)
		{
			Write(LogLevel.Warn, null, message, data, null);
		}

		public static void Error(string message, object data = null)
		{
			Write(LogLevel.Error, null, message, data, null);
		}

		/// <summary>
		/// The message may be null. It then adds nothing after the level, and the exception text
		/// follows.
		/// </summary>
		public static void Error(Exception ex, string message = null, object data = null)
		{
			Write(LogLevel.Error, null, message, data, ex);
		}

		public static void Fatal(Exception ex, string message = null, object data = null)
		{
			Write(LogLevel.Fatal, null, message, data, ex);
		}

		public static void Flush()
		{
			lock (_syncRoot)
			{
				Console.Out.Flush();
			}
		}

		/// <summary>
		/// For example, Write(Info, "Net", "up", new[] { 1, 2 }, null) gives a line like
		/// "14:03:07.250 [INFO] Net: up [1, 2]". A null category adds no prefix.
		/// </summary>
		internal static void Write(LogLevel level, string category, string message, object data, Exception ex)
		{
			string line = DateTime.Now.ToString("HH:mm:ss.fff") + " [" + level.ToString().ToUpperInvariant() + "] "
				+ (category == null ? "" : category + ": ") + message;
			// A string is an IEnumerable of its chars, so strings are kept out of the list form;
			// otherwise "ab" would print as [a, b]. Each item prints with its own ToString, and a
			// null item prints as empty text.
			if (data != null)
			{
				// A list such as the launch arguments is written as its items.
				line += " " + (data is IEnumerable && !(data is string)
					? "[" + string.Join(", ", ((IEnumerable)data).Cast<object>()) + "]"
					: data.ToString());
			}
			// The exception is added through its ToString, so the line carries its type, message
			// and stack trace.
			if (ex != null)
			{
				line += " " + ex;
			}
			lock (_syncRoot)
			{
				Console.WriteLine(line);
			}
		}
		#endregion
	}

	/// <summary>
	/// A named logger; lines below its BetaLevel are dropped.
	/// </summary>
	public class LogCategory
	{
		public LogCategory(string name)
		{
			Name = name;
			// With the default of Info, Debug calls on a new category print nothing until
			// BetaLevel is lowered to Debug.
			BetaLevel = LogLevel.Info;
		}

		public string Name { get; private set; }
		public LogLevel BetaLevel { get; set; }

		public void Debug(string message, object data = null)
		{
			if (BetaLevel <= LogLevel.Debug)
			{
				Logger.Write(LogLevel.Debug, Name, message, data, null);
			}
		}
	}
}
