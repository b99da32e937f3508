/*
 * Builds NSColor values from hex strings or from separate channel values. Integer and byte
 * channels are scaled from 0–255 down to 0–1.
 */
using System;
using System.Globalization;

using MonoMac.AppKit;

namespace Dratavo.Radium.Mac
{
	public static class NSColorExtended {

		public static NSColor ColorFromHexRGB(string inHexCode, float alpha = 1.0f ) {
			NSColor outColor = null;
			uint colorCode = 0;

			// Only exactly six hex digits are accepted. A leading "#" makes seven characters, so
			// null is returned. Characters that are not hex make Parse throw.
			if (inHexCode.Length == 6)
			{
				colorCode = UInt32.Parse(inHexCode, NumberStyles.HexNumber); 

				// For "FF8000": red is 255 → 1.0, green is 128 → about 0.502, and blue is 0.
				uint red	= (colorCode & 0xFF0000) >> 0x10;
				uint green	= (colorCode & 0xFF00) >> 0x8;
				uint blue	= (colorCode & 0xFF);

				// return with use of NSColor
				outColor = NSColor.FromCalibratedRgba(red / 255.0f, 
														 green / 255.0f, 
														 blue / 255.0f, alpha );
			}
			return outColor;
		}

		public static NSColor FromRGBA(Int32 r, Int32 g, Int32 b, float alpha = 1.0f)
		{
			return NSColor.FromCalibratedRgba(r/255.0f, g/255.0f, b/255.0f, alpha);

		}

		public static NSColor FromRGBA(float r, float g, float b, float a = 1.0f)
		{
			return NSColor.FromCalibratedRgba(r, g, b, a);
			
		}

		/// <summary>
		/// Unlike the other methods, this one uses FromRgba rather than FromCalibratedRgba, and it
		/// also scales alpha from a byte.
		/// </summary>
		public static NSColor ColorFromRGBA(byte r, byte g, byte b, byte a = 255)
		{
			return NSColor.FromRgba (r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
		}

	}
}
