using System;
using Dratavo.Radium.Core;
using MonoMac.Foundation;

namespace Dratavo.Radium.Mac
{
  public class OSHelper
  {
    public OSHelper()
    {
    }

    /// <summary>
    /// osVersion holds the OS version as read by getOperatingSystemVersion, i.e. 10.7, 10.8
    /// </summary>
    public static string osVersion { get; set; }

    /// <summary>
    /// getOperatingSystemVersion returns the operating system version in string format i.e. 10.6, 10.7, 10.8, etc....
    /// </summary>
    public static string getOperatingSystemVersion()
    {
      // Takes a fixed slice of the process info version string, characters 8 to 12; this assumes a
      // fixed layout.
      osVersion = NSProcessInfo.ProcessInfo.OperatingSystemVersionString.Substring(8, 5);
      return osVersion;
    }

    /// <summary>
    /// getMinorOperatingSystemVersion() returns the minor version as an integer. If a user is on 10.7 they will be returned 7
    /// </summary>
    public static int getMinorOperatingSystemVersion()
    {
      getOperatingSystemVersion();
      // For "10.8 " the slice is "8 ", parsed as 8; for "10.10" it is "10".
      int minorVersion = Int32.Parse(osVersion.Substring(3, 2).Replace(".", " "));
      return minorVersion;
    } 
  }
}
