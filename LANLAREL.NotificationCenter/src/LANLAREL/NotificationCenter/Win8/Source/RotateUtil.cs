/*
 * Switches the current display to landscape through Win32: it reads the active settings into a
 * DEVMODE, swaps width and height, remaps the portrait orientations to their landscape
 * counterparts, and applies the result.
 */
using System;
using System.Runtime.InteropServices;

namespace LANLAREL.NotificationCenter.Win8.Source {
	 public  class RotateUtil{
		private const int DMDO_DEFAULT = 0;
		private const int DMDO_90 = 1;
		private const int DMDO_180 = 2;
		private const int DMDO_270 = 3;

		public static void RotateToLandscape() {
			var device = CreateDevmode();
			NativeMethods.EnumDisplaySettings(null, -1, ref device);
			int width = device.dmPelsHeight;
			int height = device.dmPelsWidth;
			device.dmPelsHeight = height;
			device.dmPelsWidth = width;
			// Only 90 and 270 are remapped, to 0 and 180; any other orientation keeps its value
			// while the dimensions are still swapped.
			if (device.dmDisplayOrientation == DMDO_90) {
				device.dmDisplayOrientation = DMDO_DEFAULT;
			} else if (device.dmDisplayOrientation == DMDO_270) {
				device.dmDisplayOrientation = DMDO_180;
			}

			NativeMethods.ChangeDisplaySettings(ref device, 0);
		}

		private static NativeMethods.DEVMODE CreateDevmode() {
			NativeMethods.DEVMODE dm = new NativeMethods.DEVMODE();
			// Device and form names start as 32 NUL characters and dmSize holds the marshaled
			// struct size, which the Win32 calls read to know the structure's layout.
			dm.dmDeviceName = new String(new char[32]);
			dm.dmFormName = new String(new char[32]);
			dm.dmSize = (short)Marshal.SizeOf(dm);
			return dm;
		}
	}
}
