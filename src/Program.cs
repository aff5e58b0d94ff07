/*
 * Starts the volume form and keeps the DPI factor that Scale applies to design pixel sizes.
 */
using System;
using System.Windows.Forms;

namespace VolumeKeys
{
	static class Program
	{
		public static float scale = 1;

		[MTAThread]
		static void Main()
		{
			Application.Run(new VolumeForm());
		}

		/// <summary>
		/// Truncates toward zero, e.g. with scale 0.5 Scale(83) gives 41.
		/// </summary>
		public static int Scale(int pixel) 
		{
			return (int)(pixel * scale);
		}
	}
}
