using System;
using System.Drawing;
using MonoMac.Foundation;
using MonoMac.AppKit;
using Dratavo.Radium.Utilities;

namespace Dratavo.Radium.Mac
{
  public class CIWindowUtility
  {
   static NSTimer _closeFadeTimer = null;
   static NSTimer _showFadeTimer = null;
   static NSWindow _showFadeWindow = null;
   static NSWindow _closeFadeWindow = null;

   /// <summary>
   /// Centers a NSWindow horizontally in NSScreen.MainScreen, placing it in the upper part of the screen
   /// </summary>
   /// <param name="window">NSWindow object</param>
   public static void CenterWindowInScreen(NSWindow window){
     if(null != window){
       RectangleF newFrame = window.Frame;
       newFrame.X = NSScreen.MainScreen.Frame.X + ((NSScreen.MainScreen.Frame.Width / 2) - (newFrame.Width / 2));
       // Places the window's top edge a quarter of the screen height below the screen top; e.g. a
       // 900-high screen puts the top at 675 above the bottom.
       newFrame.Y = NSScreen.MainScreen.Frame.Y + (NSScreen.MainScreen.Frame.Height - (newFrame.Height + (NSScreen.MainScreen.Frame.Height / 4)));

       window.SetFrame(newFrame, true);
     }
   }

   /// <summary>
   /// Centers a NSWindow in another NSWindow's frame.
   /// </summary>
   /// <param name="window">NSWindow object</param>
   /// <param name="parentWindow">NSWindow object that will act as a frame</param>
   public static void CenterWindowInWindow(NSWindow window, NSWindow parentWindow) {
     float rectX = parentWindow.Frame.Left + (parentWindow.Frame.Width / 2) - (window.Frame.Width / 2);
     // Uses Top, the larger Y in Cocoa's bottom-up coordinates, so the result sits half a
     // parent-height above true centre.
     float rectY = parentWindow.Frame.Top + (parentWindow.Frame.Height / 2) - (window.Frame.Height / 2);
     float rectHeight = window.Frame.Height;
     float rectWidth = window.Frame.Width;

     RectangleF newRect = new RectangleF(rectX, rectY, rectWidth, rectHeight);

     window.SetFrame(newRect, true);
   }

   /// <summary>
   /// Static method that fades in the window. On the first call it schedules a repeating timer
   /// that keeps calling this method until the window is fully opaque.
   /// </summary>
   /// <param name="window">Window to animate in</param>
   public static void FadeShowWindow(NSWindow window)
   {
     // Only one fade-in window is tracked; starting another fade-in redirects its running timer
     // to the new window.
     _showFadeWindow = window;
     // A running fade-out of the same window stops, so the two don't undo each other.
     if (null != _closeFadeTimer && window == _closeFadeWindow)
     {
       _closeFadeTimer.Invalidate();
       _closeFadeTimer = null;
     }

     /** Check to see, if animation timer was spawned. If not, create and keep calling this method
     * until window is fully opaque.
     */
     if (null == _showFadeTimer)
     {
       // About 30 frames a second; each tick adds 0.1, so a fade from 0 takes roughly ten ticks.
       _showFadeTimer = NSTimer.CreateRepeatingScheduledTimer(TimeSpan.FromMilliseconds(32),
         () => CIWindowUtility.FadeShowWindow(_showFadeWindow));
     }

     // Alpha is not reset first, so a window already at 1 stops after one tick.
     window.AlphaValue += 0.1f;  //  Slowly increases the window's opacity
     if (window.AlphaValue >= 1.0)
     {
       _showFadeTimer.Invalidate();
       _showFadeTimer = null;
     }
   }

   /// <summary>
   /// Static method that can be run repeatedly to fade out the window. Once the window is faded out,
   /// the window will be closed. To animate, place in a timer, as       
   /// NSTimer.CreateRepeatingScheduledTimer(TimeSpan.FromMilliseconds(32), () => CIWindowUtility.FadeCloseWindow(window));
   /// </summary>
   /// <param name="window">Window to animate out</param>
   public static void FadeCloseWindow(NSWindow window)
   {
     _closeFadeWindow = window;
     // A running fade-in of the same window stops, so the two don't undo each other.
     if (null != _showFadeTimer && window == _showFadeWindow)
     {
       _showFadeTimer.Invalidate();
       _showFadeTimer = null;
     }

     /** Check to see, if animation timer was spawned. If not, create and keep calling this method
     * until window is nearly transparent.
     */
     if (null == _closeFadeTimer)
     {
       // Each tick removes 0.1, so a fully opaque window closes after about ten ticks.
       _closeFadeTimer = NSTimer.CreateRepeatingScheduledTimer(TimeSpan.FromMilliseconds(32),
         () => CIWindowUtility.FadeCloseWindow(_closeFadeWindow));
     }

     /** Decrement the window alpha value, increasing transparency.
       */
     window.AlphaValue -= 0.1f;  //  Slowly decreases the window's opacity

     /** Once the window is sufficiently transparent, invalidate the animation timer and
     * close the window.
     */
     if (window.AlphaValue <= 0)
     {
       _closeFadeTimer.Invalidate();
       _closeFadeTimer = null;
       CIWindowUtility.AnimateFadeOutComplete();
     }
     
   }

     /// <summary>
     /// Callback invoked when Animation is completed. Window alpha value is nearly transparent.
     /// </summary>
   static void AnimateFadeOutComplete(){
     _closeFadeWindow.Close();
     // Alpha is restored after closing so the window is visible the next time it is shown.
     _closeFadeWindow.AlphaValue = 1.0f;
   }
  }
}
