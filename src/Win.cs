/*
 * Declares the phone's native entry points in coredll.dll and aygshell.dll, along with the
 * constants and sequential-layout structs they take, so the rest of the program can call them
 * directly. The only managed logic is SetProfile. It fills an SNDFILEINFO with an empty path, an
 * empty name and one sound type, then passes it to SndSetSound for all events. The three public
 * wrappers only choose that type.
 */
using System;
using System.Runtime.InteropServices;

namespace VolumeKeys
{
	/// <summary>
	/// The phone's native calls, with the constants and structs that they take.
	/// </summary>
	public class Win
	{
		public const int WM_SETTINGCHANGE = 0x001A;
		public const int WM_KEYDOWN = 0x0100;
		public const int GWL_EXSTYLE = -20;
		/// <summary>
		/// Hook id for SetWindowsHookEx that installs a low-level keyboard hook. The hook procedure
		/// then gets the message, such as WM_KEYDOWN, in wParam and a KBDLLHOOKSTRUCT through
		/// lParam.
		/// </summary>
		public const int WH_KEYBOARD_LL = 20;

		// The phone's volume keys.
		public const int VK_VOLUME_UP = 0x75;
		public const int VK_VOLUME_DOWN = 0x76;

		/// <summary>
		/// Bit flags for the dwState argument of SHFullScreen. Each show flag has a hide partner,
		/// and several flags can be ORed into one call.
		/// </summary>
		public const int SHFS_SHOWTASKBAR = 0x1;
		public const int SHFS_HIDETASKBAR = 0x2;
		public const int SHFS_SHOWSIPBUTTON = 0x4;
		public const int SHFS_HIDESIPBUTTON = 0x8;
		public const int SHFS_SHOWSTARTICON = 0x10;
		public const int SHFS_HIDESTARTICON = 0x20;

		private const int SND_EVENT_ALL = 0;
		private const int SND_SOUNDTYPE_ON = 0;
		private const int SND_SOUNDTYPE_VIBRATE = 2;
		private const int SND_SOUNDTYPE_NONE = 3;

		/// <summary>
		/// The field order must match the native struct because the layout is sequential. Width and
		/// Height are derived from the edges: for example, Left 20 and Right 260 give a Width of
		/// 240.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;

			public int X
			{
				get
				{
					return Left;
				}
			}

			public int Y
			{
				get
				{
					return Top;
				}
			}

			public int Width
			{
				get
				{
					return Right - Left;
				}
			}

			public int Height
			{
				get
				{
					return Bottom - Top;
				}
			}
		}

		/// <summary>
		/// The system fills this struct for the keyboard hook. dwExtraInfo is an IntPtr, so the
		/// struct keeps the native pointer size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct KBDLLHOOKSTRUCT
		{
			public int vkCode;
			public int scanCode;
			public int flags;
			public int time;
			public IntPtr dwExtraInfo;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct NLED_SETTINGS_INFO
		{
			public int LedNum;
			public int OffOnBlink;
			public int TotalCycleTime;
			public int OnTime;
			public int OffTime;
			public int MetaCycleOn;
			public int MetaCycleOff;
		}

		/// <summary>
		/// Both strings are marshaled inline as fixed 260-character Unicode buffers rather than as
		/// pointers, so SndSetSound finds the text inside the struct itself.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SNDFILEINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szPathName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			public int sstType;
		}

		[DllImport("coredll.dll", EntryPoint = "GetWindowLongW")]
		public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("coredll.dll", EntryPoint = "SetWindowLongW")]
		public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		[DllImport("coredll.dll")]
		public static extern int UnregisterFunc1(int fsModifiers, int id);

		/// <summary>
		/// The returned int is the hook handle that CallNextHookEx and UnhookWindowsHookEx take.
		/// The delegate passed as lpfn must stay referenced while the hook is set, because native
		/// code keeps calling it.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint = "SetWindowsHookExW")]
		public static extern int SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hMod, int dwThreadId);

		[DllImport("coredll.dll")]
		public static extern int CallNextHookEx(int hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("coredll.dll")]
		public static extern int UnhookWindowsHookEx(int hhk);

		[DllImport("coredll.dll", EntryPoint = "GetModuleHandleW", CharSet = CharSet.Unicode)]
		public static extern IntPtr GetModuleHandle(string lpModuleName);

		[DllImport("coredll.dll")]
		public static extern IntPtr GetForegroundWindow();

		[DllImport("coredll.dll")]
		public static extern int GetWindowRect(IntPtr hWnd, out RECT lpRect);

		[DllImport("coredll.dll")]
		public static extern int waveOutSetVolume(IntPtr hwo, int dwVolume);

		[DllImport("coredll.dll")]
		public static extern int waveOutGetVolume(IntPtr hwo, out int pdwVolume);

		[DllImport("coredll.dll")]
		public static extern void AudioUpdateFromRegistry();

		[DllImport("coredll.dll")]
		public static extern int NLedSetDevice(int nDeviceId, ref NLED_SETTINGS_INFO pInput);

		[DllImport("aygshell.dll")]
		public static extern int SHFullScreen(IntPtr hwndRequester, int dwState);

		[DllImport("aygshell.dll")]
		private static extern int SndSetSound(int seSoundEvent, ref SNDFILEINFO pSoundFileInfo, int fSuppressUI);

		/// <summary>
		/// Sets the sound of every event of the phone's sound profile to the given type.
		/// </summary>
		private static void SetProfile(int soundType)
		{
			// The path and name are empty, so the sound type alone decides the profile. The last
			// argument, 1, goes to fSuppressUI.
			SNDFILEINFO info = new SNDFILEINFO();
			info.szPathName = "";
			info.szDisplayName = "";
			info.sstType = soundType;
			SndSetSound(SND_EVENT_ALL, ref info, 1);
		}

		public static void SetProfileNormal()
		{
			SetProfile(SND_SOUNDTYPE_ON);
		}

		public static void SetProfileVibrate()
		{
			SetProfile(SND_SOUNDTYPE_VIBRATE);
		}

		public static void SetProfileMuted()
		{
			SetProfile(SND_SOUNDTYPE_NONE);
		}
	}
}
