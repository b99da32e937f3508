using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dratavo.Radium.Enumerations;

namespace Dratavo.Radium.Utilities
{
	/// <summary>
	/// Finds running programs named in IncompatibleProcesses.txt beside the program, one
	/// "Level Frequency name" a line.
	/// </summary>
	public static class RunningProcessHelper
	{
		private static string ListPath
		{
			get { return Path.Combine(AppContext.BaseDirectory, "IncompatibleProcesses.txt"); }
		}

		/// <summary>
		/// The running programs listed for that frequency and level, as one message, or "".
		/// </summary>
		public static string GetIncompatiblityMessage(EWarningFrequency frequency, ECompatibilityLevel level)
		{
			if (!File.Exists(ListPath))
			{
				return "";
			}
			var running = Process.GetProcesses().Select(p => p.ProcessName).ToList();
			var names = File.ReadAllLines(ListPath)
				.Select(line => line.Trim().Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries))
				.Where(f => f.Length == 3 && f[0] == level.ToString() && f[1] == frequency.ToString())
				.Select(f => f[2])
				.Where(name => running.Contains(name, StringComparer.OrdinalIgnoreCase))
				.Distinct();
			return string.Join(", ", names);
		}
	}
}
