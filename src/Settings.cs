/*
 * Holds the user options with their defaults and stores them as XML in settings.xml, in the folder
 * of the executing assembly. Load starts from a default Settings and returns it unchanged when the
 * file is missing or any open or deserialize step throws. Save overwrites the file with the given
 * object.
 */
using System;

namespace VolumeKeys
{
	[Serializable]
	public class Settings
	{
	    public bool DontShow = false;
		public enum PortraitPositions {Left, Right};
		public enum LandscapePositions {Top, Bottom};

		public PortraitPositions PortraitPosition = PortraitPositions.Left;
		public LandscapePositions LandscapePosition = LandscapePositions.Top;

		/// <summary>
		/// Milliseconds the form stays visible after the last change; the form uses it as the hide
		/// timer interval.
		/// </summary>
		public int FormTimeout = 1000;
		/// <summary>
		/// The form's step size is 256 / Steps on the 0–255 volume scale, so the default 16 gives
		/// steps of 16.
		/// </summary>
		public int Steps = 16;

		public bool AutoStart = true;
	}

	public class SettingsHelper 
	{
		private static string filename =
			System.IO.Path.GetDirectoryName(
					System.Reflection.Assembly.GetExecutingAssembly().Location)
			+ "\\settings.xml";

		public static void Save(Settings obj)
		{
			System.IO.StreamWriter file = new System.IO.StreamWriter( filename );
			System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer( typeof(Settings) );
			x.Serialize( file, obj);
			file.Close();
		}


		public static Settings Load()
		{
			// Defaults are returned if anything below throws before the assignment.
			Settings obj = new Settings();
			System.IO.StreamReader file = null;
			
			try 
			{
				file = new System.IO.StreamReader( filename );
				System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer( typeof(Settings) );
				obj = x.Deserialize( file ) as Settings;
				file.Close();
			} 
			catch 
			{
				if (file != null)
					file.Close();
			}

			return obj;
		}
	}
}
