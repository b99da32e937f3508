/*
 * Tests of crash handling. A crash is raised by calling AppDelegate's HandleCrash after queuing,
 * through NSApplication.TypeLine, the lines the crash dialog's inputs will receive, and the new
 * reports are read from Reports(). They check the automatic and described reports, that only the
 * first crash is handled, the restart option, and unobserved task exceptions.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dratavo.Radium.Mac;
using MonoMac.AppKit;
using Xunit;

namespace Dratavo.Tests
{
	public class CrashTests : TestBase
	{
		/// <summary>
		/// A crash, with the lines a person types into the crash dialog; the reports it sent.
		/// </summary>
		private static string[] Crash(bool first, params string[] typed)
		{
			Init();
			if (first)
				SetStatic(typeof(AppDelegate), "_isHandlingCrash", false);
			int before = Reports().Length;
			foreach (string line in typed)
				NSApplication.TypeLine(line);
			Call(typeof(AppDelegate), "HandleCrash", "Test", new InvalidOperationException("boom"), null);
			return Reports().Skip(before).ToArray();
		}

		[Fact]
		public void CrashSendsAnAutomaticReportAndASecondOneOnlyWithADescription()
		{
			Settings.Username = "tester";
			// The lines fill the inputs in order. The description takes "It froze" and "then it
			// quit", joined by \n as the second report shows, and the empty line ends it. Then
			// come the address and "n" for the restart box.
			string[] reports = Crash(true, "It froze", "then it quit", "", "me@example.com", "n");
			Assert.Equal(2, reports.Length);
			AssertInOrder(reports[0], "Type: Crash", "User: tester", "Description: Automatic Crash Report", "Version: 1.0.0", "boom");
			AssertInOrder(reports[1], "User: me@example.com", "Description: It froze\nthen it quit", "boom");
			// An empty description leaves only the automatic report.
			Assert.Single(Crash(true, "", "me@example.com", "n"));
			AssertInOrder(Output, "Crash Detection - Test", "Shutting down after unhandled error", "Starting Shutdown");
		}

		[Fact]
		public void OnlyTheFirstCrashIsHandled()
		{
			Crash(true, "", "", "n");
			Assert.Empty(Crash(false));
			// Both the handled crash and the ignored one log the shutdown line, so it appears
			// twice.
			Assert.Equal(2, Output.Split("Shutting down after unhandled error").Length - 1);
		}

		[Fact]
		public void RestartTickedStartsTheRestarterWithTheBundleAndProcess()
		{
			Crash(true, "", "", "y");
			string pid = Environment.ProcessId.ToString();
			// Looks through /proc for a process whose command line holds this process id, the base
			// directory without its trailing slash, and the restarter path, then kills that
			// process.
			string restarter = Directory.GetDirectories("/proc").FirstOrDefault(dir =>
			{
				try
				{
					string[] argv = File.ReadAllText(dir + "/cmdline").Split('\0');
					return argv.Contains(pid) && argv.Contains(AppContext.BaseDirectory.TrimEnd('/'))
						&& argv.Any(a => a.EndsWith("/Contents/Resources/CrashHandling/DratavoRestarter"));
				}
				catch (IOException)
				{
					return false;
				}
			});
			Assert.NotNull(restarter);
			System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(restarter))).Kill();
		}

		/// <summary>
		/// The exception must be marked observed and produce one report. A second call, with the
		/// service host pointed at a local address where sending is expected to fail, must still
		/// return without throwing.
		/// </summary>
		[Fact]
		public void UnobservedTaskExceptionSendsOneAutomaticReportAndNeverThrows()
		{
			int before = Reports().Length;
			var e = new UnobservedTaskExceptionEventArgs(new AggregateException(new Exception("lost")));
			Call(typeof(AppDelegate), "OnUnobservedTaskException", null, e);
			Assert.True(e.Observed);
			Assert.Contains("Description: An unhandled exception occurred in a background worker thread.", Reports().Skip(before).Single());
			string host = Environment.GetEnvironmentVariable("DRATAVO_SERVICE_HOST");
			Environment.SetEnvironmentVariable("DRATAVO_SERVICE_HOST", "http://127.0.0.1:9/");
			try
			{
				Call(typeof(AppDelegate), "OnUnobservedTaskException", null, e);
			}
			finally
			{
				Environment.SetEnvironmentVariable("DRATAVO_SERVICE_HOST", host);
			}
		}
	}
}
