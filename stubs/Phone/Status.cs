// A stand-in for the Windows Mobile phone, not the project's code: the members of its
// Microsoft.WindowsMobile.Status assembly that the program calls.
using System;
using System.Collections.Generic;

namespace Microsoft.WindowsMobile.Status
{
	public enum SystemProperty
	{
		PhoneCallState
	}

	public class ChangeEventArgs : EventArgs
	{
		private object newValue;

		internal ChangeEventArgs(object newValue)
		{
			this.newValue = newValue;
		}

		public object NewValue
		{
			get
			{
				return newValue;
			}
		}
	}

	public delegate void ChangeEventHandler(object sender, ChangeEventArgs args);

	public class SystemState
	{
		internal static List<SystemState> states = new List<SystemState>();

		internal SystemProperty property;

		public event ChangeEventHandler Changed;

		public SystemState(SystemProperty property)
		{
			this.property = property;
			lock (states)
				states.Add(this);
		}

		internal void Raise(object newValue)
		{
			if (Changed != null)
				Changed(this, new ChangeEventArgs(newValue));
		}
	}
}
