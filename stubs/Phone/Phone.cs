// A stand-in for the Windows Mobile phone, not the project's code: its hardware, driven by the
// tests or, one command a line, by standard input (up, down, key N, rotate, call, hangup, exit).
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;

namespace Stubs
{
	public static class Phone
	{
		[DllImport("coredll.dll")]
		private static extern void PressHardwareKey(int vk);

		/// <summary>
		/// Presses a hardware key: the phone runs its keyboard hook with the key-down and key-up.
		/// </summary>
		public static void PressKey(int vk)
		{
			PressHardwareKey(vk);
		}

		/// <summary>
		/// Turns the screen: every message window gets WM_SETTINGCHANGE with wParam 0x3002.
		/// </summary>
		public static void Rotate()
		{
			Message m = new Message();
			m.Msg = 0x001A;
			m.WParam = new IntPtr(0x3002);
			foreach (MessageWindow window in MessageWindow.windows.ToArray())
				window.Send(m);
		}

		/// <summary>
		/// Changes the phone's call state, 1 during a call and 0 without one.
		/// </summary>
		public static void SetCallState(int state)
		{
			Console.Error.WriteLine("phone: call state " + state);
			foreach (SystemState s in SystemState.states.ToArray())
				if (s.property == SystemProperty.PhoneCallState)
					s.Raise(state);
		}

		/// <summary>
		/// Ends the program as the phone's task manager does.
		/// </summary>
		public static void Exit()
		{
			System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// Reads the phone's buttons from standard input and runs each on the calling thread,
		/// where the real phone runs the hook and the message window too.
		/// </summary>
		internal static void StartButtons()
		{
			SynchronizationContext ui = SynchronizationContext.Current;
			Thread reader = new Thread(delegate()
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
				{
					string command = line.Trim();
					ui.Post(delegate(object state) { Run(command); }, null);
				}
			});
			reader.IsBackground = true;
			reader.Start();
		}

		private static void Run(string command)
		{
			string[] words = command.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
				return;
			switch (words[0])
			{
				case "up":
					PressKey(0x75);
					break;
				case "down":
					PressKey(0x76);
					break;
				case "key":
					int vk;
					if (words.Length == 2 && int.TryParse(words[1], out vk))
						PressKey(vk);
					break;
				case "rotate":
					Rotate();
					break;
				case "call":
					SetCallState(1);
					break;
				case "hangup":
					SetCallState(0);
					break;
				case "exit":
					Exit();
					break;
				default:
					Console.Error.WriteLine("phone: unknown command " + command);
					break;
			}
		}
	}
}
