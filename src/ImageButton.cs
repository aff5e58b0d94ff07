/*
 * Paints its whole client area with one of two images, picked by a pressed flag, and raises an
 * event whenever that flag is set. Setting ImageNormal or ImagePressed also builds the texture
 * brush that OnPaint uses. OnPaint draws nothing of its own until both brushes exist. Setting
 * Pressed repaints the control and then passes the new value to subscribers, even when the value
 * has not changed. The form toggles Pressed from its Click handler and does its real work in
 * PressedChanged.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace VolumeKeys
{
	public class ImageButton : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components = null;

		public delegate void PressedChangedEventHandler(bool state);

		/// <summary>
		/// Backing delegate for PressedChanged; it stays null until the first handler is added, so
		/// the setter checks it before calling.
		/// </summary>
		private PressedChangedEventHandler pressedChanged; 

		private Image imageNormal;
		private Image imagePressed;
		private Brush brushNormal;
		private Brush brushPressed;

		private bool pressed;

		public event PressedChangedEventHandler PressedChanged
		{
		  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		  add  
		  {
			pressedChanged += value;
		  }

		  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		  remove  
		  {
			pressedChanged -= value;
		  }
		}

		public Image ImageNormal
		{
			get 
			{
				return imageNormal;
			}
			set 
			{
				imageNormal = value;
				// The brush is built once here rather than on every paint; OnPaint fills
				// ClientRectangle with it, so the image is tiled if the control is larger than the
				// image.
				brushNormal = new TextureBrush(imageNormal);
			}
		}

		public Image ImagePressed
		{
			get 
			{
				return imagePressed;
			}
			set 
			{
				imagePressed = value;
				brushPressed = new TextureBrush(imagePressed);
			}
		}
		public bool Pressed
		{
			get 
			{
				return pressed;
			}
			set 
			{
				pressed = value;
				// Invalidate comes before the notification, so the repaint is queued even if a
				// handler changes Pressed again.
				Invalidate();

				if (pressedChanged != null)
					pressedChanged(Pressed);
			}
		}

		public ImageButton()
		{
			// This call is required by the Windows.Forms UserControl designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
				if (components != null)
					components.Dispose();

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
		}
		#endregion
				
		protected override void OnPaint(PaintEventArgs e) 
		{
			base.OnPaint(e);
			
			// Until both images are assigned, only the base painting happens.
			if (brushNormal == null || brushPressed == null)
				return;
			
			if (pressed)
				e.Graphics.FillRectangle(brushPressed, ClientRectangle);
			else
				e.Graphics.FillRectangle(brushNormal, ClientRectangle);
		}

		protected override void OnDoubleClick(EventArgs e) 
		{
			// Raises Click rather than DoubleClick, so the second tap of a fast double tap toggles
			// the button just as the first one did.
			base.OnClick(e);
		}
	}
}
