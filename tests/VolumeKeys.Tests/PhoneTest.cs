using System;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;

namespace VolumeKeys.Tests
{
	/// <summary>
	/// Starts the program's form on the stand-in phone and reads back the phone's registry.
	/// </summary>
	public class PhoneTest
	{
		public const string Overrides = "ControlPanel\\Notifications\\ShellOverrides";
		public const string Volume = "ControlPanel\\Volume";
		public const string RingTone = "ControlPanel\\Sounds\\RingTone0";
		public const string Ring = "ControlPanel\\SoundCategories\\Ring";

		/// <summary>
		/// Writes settings.xml beside the program, then creates and shows the form as Program does.
		/// </summary>
		public static VolumeForm Start(Settings settings)
		{
			SettingsHelper.Save(settings);
			VolumeForm form = new VolumeForm();
			form.Show();
			Application.DoEvents();
			return form;
		}

		public static void Set(string key, string name, object value)
		{
			RegistryKey k = Registry.CurrentUser.CreateSubKey(key);
			k.SetValue(name, value);
			k.Close();
		}

		public static object Get(string key, string name)
		{
			RegistryKey k = Registry.CurrentUser.OpenSubKey(key);
			object value = k.GetValue(name);
			k.Close();
			return value;
		}

		/// <summary>
		/// A volume on the 0..255 scale packed as the phone keeps it.
		/// </summary>
		public static int Packed(int volume)
		{
			return ((volume * 255) << 16) + volume * 255;
		}

		public static void SetVolume(int volume)
		{
			Set(Overrides, "SavedVolume", Packed(volume));
		}

		public static int SavedVolume()
		{
			return (int)Get(Overrides, "SavedVolume");
		}

		/// <summary>
		/// The form's controls of one type, in the order the form added them.
		/// </summary>
		public static T Find<T>(Form form, int index) where T : Control
		{
			foreach (Control c in form.Controls)
				if (c is T && index-- == 0)
					return (T)c;
			return null;
		}

		/// <summary>
		/// Raises an event on a control the way Windows Forms does, through its On method.
		/// </summary>
		public static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
		}

		public static void Tap(Control control)
		{
			Raise(control, "OnClick", EventArgs.Empty);
		}

		/// <summary>
		/// Runs the message loop for the given time, so that the form's timers fire.
		/// </summary>
		public static void Wait(int ms)
		{
			DateTime end = DateTime.Now.AddMilliseconds(ms);
			while (DateTime.Now < end)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}
	}
}
