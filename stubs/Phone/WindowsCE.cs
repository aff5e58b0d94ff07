// A stand-in for the Windows Mobile phone, not the project's code: the members of its
// Microsoft.WindowsCE.Forms assembly that the program calls.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		public int Msg;
		public IntPtr WParam;
	}

	public enum ScreenOrientation
	{
		Angle0 = 0,
		Angle90 = 90
	}

	public class MessageWindow
	{
		internal static List<MessageWindow> windows = new List<MessageWindow>();

		public MessageWindow()
		{
			lock (windows)
			{
				if (windows.Count == 0)
					Stubs.Phone.StartButtons();
				windows.Add(this);
			}
		}

		protected virtual void WndProc(ref Message m)
		{
		}

		internal void Send(Message m)
		{
			WndProc(ref m);
		}
	}
}
