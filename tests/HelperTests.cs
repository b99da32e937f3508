/*
 * Checks small Mac helpers: hex colour parsing, window centring, stepped fades, slicing of the
 * system version and the binding dispatcher's hand-off to the main loop. Tests that need the run
 * loop call Init and then drive it with Pump, which is expected to return true once its condition
 * holds.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Dratavo.Radium.Mac;
using MonoMac.AppKit;
using Xunit;

namespace Dratavo.Tests
{
	public class HelperTests : TestBase
	{
		[Fact]
		public void HexColoursTakeExactlySixHexDigits()
		{
			NSColor colour = NSColorExtended.ColorFromHexRGB("FF8000");
			Assert.Equal(new[] { 1f, 128 / 255f, 0f, 1f }, new[] { colour.RedComponent, colour.GreenComponent, colour.BlueComponent, colour.AlphaComponent });
			// A leading hash or the three-digit short form gives null, while six characters that
			// are not hex throw FormatException.
			Assert.Null(NSColorExtended.ColorFromHexRGB("#FF8000"));
			Assert.Null(NSColorExtended.ColorFromHexRGB("F80"));
			Assert.Throws<FormatException>(() => NSColorExtended.ColorFromHexRGB("GG0000"));
		}

		[Fact]
		public void WindowsAreCentredOnTheScreenAndOnTheirParent()
		{
			var window = new NSWindow();
			window.SetFrame(new RectangleF(0, 0, 400, 300), false);
			CIWindowUtility.CenterWindowInScreen(window);
			Assert.Equal(new RectangleF(520, 375, 400, 300), window.Frame);
			var parent = new NSWindow();
			parent.SetFrame(new RectangleF(100, 100, 800, 600), false);
			CIWindowUtility.CenterWindowInWindow(window, parent);
			// Parent centring: 100 + (800 - 400) / 2 = 300 and 100 + (600 - 300) / 2 = 250, with
			// the size kept.
			Assert.Equal(new RectangleF(300, 250, 400, 300), window.Frame);
		}

		[Fact]
		public void FadesStepByATenthUntilShownOrClosed()
		{
			Init();
			var window = new NSWindow();
			window.MakeKeyAndOrderFront(null);
			CIWindowUtility.FadeCloseWindow(window);
			// The first tenth comes off at once, before any pumping; once hidden, the window is
			// back at alpha 1.
			Assert.Equal(0.9f, window.AlphaValue, 3);
			Assert.True(Pump(() => !window.IsVisible, 3));
			Assert.Equal(1f, window.AlphaValue);
			window.AlphaValue = 0;
			CIWindowUtility.FadeShowWindow(window);
			Assert.Equal(0.1f, window.AlphaValue, 3);
			Assert.True(Pump(() => window.AlphaValue >= 1f, 3));
			// A further 0.2 s of pumping checks that the fade stops at full opacity instead of
			// stepping on.
			Pump(() => false, 0.2);
			Assert.True(window.AlphaValue < 1.2f);
			// A fade-out during a fade-in ends each fade: on another window, both; on the same one, the later.
			var other = new NSWindow();
			other.MakeKeyAndOrderFront(null);
			window.AlphaValue = 0;
			CIWindowUtility.FadeShowWindow(window);
			CIWindowUtility.FadeCloseWindow(other);
			Assert.True(Pump(() => !other.IsVisible && window.AlphaValue >= 1f, 3));
			window.AlphaValue = 0.5f;
			CIWindowUtility.FadeShowWindow(window);
			CIWindowUtility.FadeCloseWindow(window);
			Assert.True(Pump(() => !window.IsVisible, 3));
		}

		[Theory]
		[InlineData("10.8.5", "10.8.", 8)]
		[InlineData("10.10.5", "10.10", 10)]
		public void TheMacVersionIsSlicedFromTheVersionString(string system, string version, int minor)
		{
			Environment.SetEnvironmentVariable("MONOMAC_SYSTEM_VERSION", system);
			try
			{
				// The version is the first five characters, so 10.8.5 keeps a trailing dot and
				// 10.10.5 loses its patch; the minor still parses as 8 and 10.
				Assert.Equal(version, OSHelper.getOperatingSystemVersion());
				Assert.Equal(minor, OSHelper.getMinorOperatingSystemVersion());
			}
			finally
			{
				Environment.SetEnvironmentVariable("MONOMAC_SYSTEM_VERSION", null);
			}
		}

		[Fact]
		public void DispatcherInvokeWaitsForTheMainLoopAndBeginInvokeDoesNot()
		{
			Init();
			var dispatcher = new BindingDispatcher();
			Task<int> invoked = Task.Run(() => dispatcher.Invoke(() => Environment.CurrentManagedThreadId));
			Thread.Sleep(300);
			// The worker stays blocked while nothing pumps; the thread id then shows that the
			// delegate ran on the pumping test thread.
			Assert.False(invoked.IsCompleted);
			Assert.True(Pump(() => invoked.IsCompleted));
			Assert.Equal(Environment.CurrentManagedThreadId, invoked.Result);
			bool ran = false;
			var other = new Thread(() => dispatcher.BeginInvoke(() => ran = true));
			other.Start();
			other.Join();
			// BeginInvoke returned and its thread ended without running the delegate, which runs
			// only once the loop is pumped.
			Assert.False(ran);
			Assert.True(Pump(() => ran));
		}
	}
}
