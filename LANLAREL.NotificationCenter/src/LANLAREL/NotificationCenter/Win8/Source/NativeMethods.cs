/*
 * Declares the user32 entry points needed to read and toggle the screen's auto-rotation and to
 * read and apply display modes. DEVMODE's field order and its ANSI character set must match
 * user32's DEVMODEA, because the native calls read and write the struct by byte offset.
 */
using System.Runtime.InteropServices;

namespace LANLAREL.NotificationCenter.Win8.Source {
	/// <summary>
	/// The user32 calls for screen rotation.
	/// </summary>
	public static class NativeMethods {
		public enum ROTATE_STATE {
			AR_DISABLED = 0x1
		}

		/// <summary>
		/// Before EnumDisplaySettings is called, dmSize must hold Marshal.SizeOf of this struct,
		/// because Windows uses it to tell which fields are present.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
		public struct DEVMODE {
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmDeviceName;
			public short dmSpecVersion;
			public short dmDriverVersion;
			public short dmSize;
			public short dmDriverExtra;
			public int dmFields;
			public int dmPositionX;
			public int dmPositionY;
			public int dmDisplayOrientation;
			public int dmDisplayFixedOutput;
			public short dmColor;
			public short dmDuplex;
			public short dmYResolution;
			public short dmTTOption;
			public short dmCollate;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string dmFormName;
			public short dmLogPixels;
			public int dmBitsPerPel;
			public int dmPelsWidth;
			public int dmPelsHeight;
			public int dmDisplayFlags;
			public int dmDisplayFrequency;
			public int dmICMMethod;
			public int dmICMIntent;
			public int dmMediaType;
			public int dmDitherType;
			public int dmReserved1;
			public int dmReserved2;
			public int dmPanningWidth;
			public int dmPanningHeight;
		}

		[DllImport("user32.dll")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool GetAutoRotationState(ref ROTATE_STATE pState);

		/// <summary>
		/// Undocumented, exported by ordinal only (Windows 8 and later).
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "#2507")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool SetAutoRotation([MarshalAs(UnmanagedType.Bool)] bool bEnable);

		/// <summary>
		/// A nonzero result means success; a null deviceName selects the current display, and a
		/// modeNum of -1 reads its current mode.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Ansi)]
		public static extern int EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

		/// <summary>
		/// Returns 0 on success and a negative code on failure; flags 0 applies the mode without
		/// saving it to the registry.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Ansi)]
		public static extern int ChangeDisplaySettings(ref DEVMODE devMode, int flags);
	}
}
