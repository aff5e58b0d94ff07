using System;
using System.Drawing;
using System.Windows.Forms;

namespace VolumeKeys
{
	/// <summary>
	/// The volume bar: a vertical bar filling from the bottom (Angle0) or a horizontal one filling
	/// from the left (Angle90), lit up to the level on the 0..255 scale.
	/// </summary>
	public class VolumeProgress : System.Windows.Forms.Control
	{
		public delegate void ValueChangedEventHandler(int percent);

		/// <summary>
		/// Raised on a tap or a drag with the percentage under the pointer, 0 at the bottom or left
		/// end and 100 at the top or right end.
		/// </summary>
		public event ValueChangedEventHandler OnValueChanged;

		private int value;
		private Microsoft.WindowsCE.Forms.ScreenOrientation orientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0;

		private Brush brushUnlit;
		private Brush brushLit;
		private Brush brushUnlitHorizontal;
		private Brush brushLitHorizontal;

		public VolumeProgress()
		{
			brushUnlit = new TextureBrush(VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.bar0, Program.scale));
			brushLit = new TextureBrush(VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.bar1, Program.scale));
			brushUnlitHorizontal = new TextureBrush(VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.bar0h, Program.scale));
			brushLitHorizontal = new TextureBrush(VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.bar1h, Program.scale));
		}

		public Microsoft.WindowsCE.Forms.ScreenOrientation Orientation
		{
			get
			{
				return orientation;
			}
			set
			{
				orientation = value;
				Invalidate();
			}
		}

		public void SetProgress(int value)
		{
			this.value = value;
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			if (orientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0)
			{
				int lit = Height * value / 255;
				e.Graphics.FillRectangle(brushUnlit, 0, 0, Width, Height - lit);
				e.Graphics.FillRectangle(brushLit, 0, Height - lit, Width, lit);
			}
			else
			{
				int lit = Width * value / 255;
				e.Graphics.FillRectangle(brushLitHorizontal, 0, 0, lit, Height);
				e.Graphics.FillRectangle(brushUnlitHorizontal, lit, 0, Width - lit, Height);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			ChangeValue(e.X, e.Y);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (e.Button != MouseButtons.None)
				ChangeValue(e.X, e.Y);
		}

		private void ChangeValue(int x, int y)
		{
			int percent;
			if (orientation == Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0)
				percent = (Height - y) * 100 / Height;
			else
				percent = x * 100 / Width;

			if (OnValueChanged != null)
				OnValueChanged(Math.Max(0, Math.Min(100, percent)));
		}
	}
}
