/*
 * Loads a fixed tracking page in an offscreen WebView. The view is created with an empty frame and
 * is not placed in a window. Navigate requests the page through AppHelper.Invoke, and finished
 * loads are only logged.
 */
using System;
using Dratavo.Common;
using Dratavo.Logging;
using Dratavo.Radium.Utilities;
using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.WebKit;

namespace Dratavo.Radium.Mac
{
  public class MacTracker : ITracker
  {
    private static readonly LogCategory Logger = new LogCategory("MacTracker");

    private WebView _webView = null;

    private string _address = "http://www.tracker.example/addons-tracker-v4.html";

    public MacTracker()
    {
      _webView = new WebView(System.Drawing.RectangleF.Empty, "webView", "webViewGroup");  
      _webView.OnFinishedLoading += (sender, e) => 
      {
        Logger.Debug("webview finished loading.");
      };
    }

    public void Dispose()
    {
      Logger.Debug("Tracker Disposing.");
      // Clearing the field makes a second Dispose do nothing further.
      if (null != _webView)
        _webView.Dispose();
      _webView = null;
    }

    public void Navigate()
    {
      // Errors raised while the delegate runs are caught here only if AppHelper.Invoke runs it
      // synchronously.
      try
      {
        AppHelper.Invoke(() => {
          Logger.Debug("Navigating to Url.");
          _webView.MainFrame.LoadRequest(new NSUrlRequest(this.Url));
        }, null);

      } 
      catch (Exception ex)
      {
        Dratavo.Logging.Logger.Error(ex, "Failed to navigate with the tracker.");
      }      
      
    }

    /// <summary>
    /// Returns URL of the current Tracker.
    /// </summary>
    public Uri Url
    {
      get { return new NSUrl(this._address); }
    }
  }
}
