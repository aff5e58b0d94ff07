/*
 * Shows a topmost volume bar with mute and vibrate buttons, driven by a low-level keyboard hook
 * that catches the volume keys. Each volume key-down moves the volume one step, writes it through
 * waveOut and the registry, and then calls SetProgress. SetProgress updates the bar, shows the
 * form and restarts the hide timer, whose tick hides the form again. The two buttons exclude each
 * other: pressing one saves the current volume in savedVolume and sets the volume to zero, and
 * while either is pressed, volume changes only update savedVolume. A call state of 1 hides the
 * buttons and limits volume reads and writes to waveOut.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security.Permissions;
using VolumeKeys.Properties;
using Microsoft.WindowsCE.Forms;
using Microsoft.WindowsMobile.Status;
using Microsoft.Win32;

namespace VolumeKeys
{  
	/// <summary>
	/// Signature of the callback handed to SetWindowsHookEx.
	/// </summary>
	public delegate int HookProc(int code, IntPtr wParam, IntPtr lParam);
	
	public class VolumeForm : Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private TextBox logTextBox;
		private Timer hideTimer;
		private VolumeProgress volumeProgress1;

		private bool isDebug = false;

		private ImageButton muteButton;
		private ImageButton vibrateButton;
		/// <summary>
		/// Held in a field so the delegate given to native code stays reachable for as long as the
		/// hook is installed.
		/// </summary>
		private HookProc hookDeleg;
		/// <summary>
		/// Hook handle; 0 means installation failed.
		/// </summary>
		private static int hHook = 0;
		/// <summary>
		/// Count of further key-downs that the hook passes on without handling them.
		/// </summary>
		private int skipkey;     // first hook receives 117 then 92!!

		private SystemState systemstate;
		private bool isInCall;

		/// <summary>
		/// Volume on the 0–255 scale that is restored when mute or vibrate is released.
		/// </summary>
		private int savedVolume;
		private int savedRingerVolume;
		private int savedInitVol;
		/// <summary>
		/// Shared by the mute and vibrate paths to restore the ringtone sound.
		/// </summary>
		private string savedSound = "";

		private bool isOverlay = false;

		private System.Windows.Forms.Timer VibrateTimer;

		private IntPtr foreground = IntPtr.Zero;

		private Rectangle overlayRect = new Rectangle();

		private MsgWindow MsgWin;

		private Settings settings;

		protected override void Dispose( bool disposing)
		{
			if( disposing )
				if( components != null )
					components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{	
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.logTextBox = new System.Windows.Forms.TextBox();
			this.hideTimer = new System.Windows.Forms.Timer();
			this.volumeProgress1 = new VolumeKeys.VolumeProgress();
			this.SuspendLayout();
			// 
			// logTextBox
			// 
			this.logTextBox.Location = new System.Drawing.Point(105, 3);
			this.logTextBox.Multiline = true;
			this.logTextBox.Name = "logTextBox";
			this.logTextBox.ReadOnly = true;
			this.logTextBox.Size = new System.Drawing.Size(292, 707);
			this.logTextBox.TabIndex = 0;
			this.logTextBox.Visible = false;
			// 
			// hideTimer
			// 
			this.hideTimer.Tick += new System.EventHandler(this.hideTimer_Tick);
			// 
			// volumeProgress1
			// 
			this.volumeProgress1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.volumeProgress1.Location = new System.Drawing.Point(6, 6);
			this.volumeProgress1.Name = "volumeProgress1";
			this.volumeProgress1.Size = new System.Drawing.Size(83, 392);
			this.volumeProgress1.TabIndex = 4;
			// 
			// VolumeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(192F, 192F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.AutoScroll = true;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(33)))), ((int)(((byte)(33)))), ((int)(((byte)(33)))));
			this.ClientSize = new System.Drawing.Size(96, 826);
			this.Controls.Add(this.volumeProgress1);
			this.Controls.Add(this.logTextBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Location = new System.Drawing.Point(0, 52);
			this.Menu = this.mainMenu1;
			this.Name = "VolumeForm";
			this.Text = "Volume";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.VolumeForm_Load);
			this.Click += new System.EventHandler(this.VolumeForm_Click);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.VolumeForm_Closing);
			this.ResumeLayout(false);
		}
		#endregion
		
		/* --------------------------------------------------------------------------
		 *                         Volume Form Events
		 * --------------------------------------------------------------------------
		 */

		public VolumeForm()
		{
			// Scale is 1 at 192 dpi and 0.5 at any other dpi, so at 96 dpi a 96-pixel width
			// becomes 48.
			using (Graphics g = this.CreateGraphics())
				Program.scale = g.DpiX == 192 ? 1 : 0.5f;
			
			// Settings must be loaded before Layout runs, because Layout reads the position
			// options.
			settings = SettingsHelper.Load();
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.AutoScroll = false;

			VibrateTimer = new System.Windows.Forms.Timer();
			VibrateTimer.Tick += new EventHandler(this.VibrateTimer_Tick);

			muteButton = new ImageButton();
			Image muteNormal = VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.buttonMuteNormal, Program.scale);
			Image mutePressed = VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.buttonMutePressed, Program.scale);
			// Sizing the button to its scaled image makes the texture fill it exactly once.
			muteButton.Height = muteNormal.Height;
			muteButton.Width = muteNormal.Width;
			muteButton.BackColor = System.Drawing.Color.FromArgb(33, 33, 33);
			muteButton.ImageNormal = muteNormal;
			muteButton.ImagePressed = mutePressed;
			muteButton.Click += new System.EventHandler(this.muteButton_Click);
			muteButton.PressedChanged += new ImageButton.PressedChangedEventHandler(muteButton_PressedChanged);
			this.Controls.Add(muteButton);

			vibrateButton = new ImageButton();
			Image vibrateNormal = VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.buttonVibraNormal, Program.scale);
			Image vibratePressed = VolumeForm.ResizeImage(VolumeKeys.Properties.Resources.buttonVibraPressed, Program.scale);
			vibrateButton.Height = vibrateNormal.Height;
			vibrateButton.Width = vibrateNormal.Width;
			vibrateButton.BackColor = System.Drawing.Color.FromArgb(33, 33, 33);
			vibrateButton.ImageNormal = vibrateNormal;
			vibrateButton.ImagePressed = vibratePressed;
			vibrateButton.Click += new System.EventHandler(this.vibrateButton_Click);
			vibrateButton.PressedChanged += new ImageButton.PressedChangedEventHandler(vibrateButton_PressedChanged);
			this.Controls.Add(vibrateButton);

			// Runs after both buttons exist, because Layout positions them.
			Layout();

			volumeProgress1.OnValueChanged += new VolumeProgress.ValueChangedEventHandler(volumeProgress1_OnValueChanged);
		}

		/// <summary>
		/// With factor 1 the same instance is returned; otherwise a new bitmap with truncated sizes
		/// is returned, e.g. 83x100 at 0.5 gives 41x50.
		/// </summary>
		public static Image ResizeImage(Image src, float factor)
		{
			if (factor == 1)
				return src;

			int newHeight = (int)(src.Height * factor);
			int newWidth = (int)(src.Width * factor);

			Bitmap bmp = new Bitmap(newWidth, newHeight);
			Graphics g = Graphics.FromImage(bmp);
			g.DrawImage(src, new Rectangle(0, 0, newWidth, newHeight), new Rectangle(0, 0, src.Width, src.Height), GraphicsUnit.Pixel);
			g.Dispose();

			return bmp;
		}

		 

		/* --------------------------------------------------------------------------
		 *                       Windows Control Events
		 * --------------------------------------------------------------------------
		*/
		
		private void volumeProgress1_OnValueChanged(int percent)
		{
			// Converts a 0–100 percentage to 0–255 with integer math, e.g. 50 gives 127; while a
			// button is pressed, only savedVolume changes.
			if (!muteButton.Pressed && !vibrateButton.Pressed)
				SetVolume(percent * 255 / 100);
			else
				savedVolume = percent * 255 / 100;
			
			SetProgress(percent * 255 / 100);
		}


		private void muteButton_PressedChanged(bool state)
		{
			// Releasing the other button first runs its handler with false, which restores volume
			// and sound, so the values saved below are the restored ones.
			if (state && vibrateButton.Pressed)
				vibrateButton.Pressed = false;

			if (state) 
			{
				MuteRingerVolume(true);

				// Must be read before SetVolume(0), or zero would be saved.
				savedVolume = GetVolume();
				SetVolume(0);

				// Mute writes Mode 2, vibrate writes 1, and releasing either writes 0.
				SetNotifyMode(2);

				Win.SetProfileMuted();
			} 
			else 
			{
				MuteRingerVolume(false);				
				
				SetVolume(savedVolume);

				SetNotifyMode(0);

				Win.SetProfileNormal();
			}
		}

		private void vibrateButton_PressedChanged(bool state)
		{
			if (state && muteButton.Pressed)
				muteButton.Pressed = false;

			if (state) 
			{
				try 
				{					
					// The old ringtone is kept in savedSound for the release path; any failure,
					// such as a missing key, is swallowed and leaves savedSound as it was.
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0", true);
					savedSound = Convert.ToString(rk.GetValue("Sound", ""));
					rk.SetValue("Sound", "*vibrate*");
					rk.Close();
				}
				catch 
				{
				}

				savedVolume = GetVolume();				
				SetVolume(0);

				// Runs the vibrator for 100 ms; VibrateTimer switches it off.
				Vibrate(100);
				SetNotifyMode(1);

				Win.SetProfileVibrate();
			} 
			else 
			{
				try 
				{				
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0", true);
					rk.SetValue("Sound", savedSound);
					rk.Close();
				}
				catch 
				{
				}

				SetVolume(savedVolume);
				SetNotifyMode(0);

				Win.SetProfileNormal();
			}
		}

		private void muteButton_Click(object sender, EventArgs e)
		{
			ShowForm();
			// Toggling Pressed raises PressedChanged, which does the work; ShowForm comes first
			// and StartTimerHide last, so the form stays visible for a full timeout after the
			// change.
			muteButton.Pressed = !muteButton.Pressed;
			StartTimerHide();
		}

		private void vibrateButton_Click(object sender, EventArgs e)
		{
			ShowForm();
			vibrateButton.Pressed = !vibrateButton.Pressed;
			StartTimerHide();
		}

		private void VolumeForm_Load(object sender, EventArgs e)
		{
			int s = Win.GetWindowLong(this.Handle, Win.GWL_EXSTYLE);
			// Keeps the existing extended styles and adds three more flags.
			Win.SetWindowLong(this.Handle, Win.GWL_EXSTYLE, s | 0x08000000 | 0x80 | 0x08 );

			// On WM2005 the following hotkeys already exist but don't work, so unregister
			Win.UnregisterFunc1(0, Win.VK_VOLUME_DOWN);						  
			Win.UnregisterFunc1(0, Win.VK_VOLUME_UP);
			
			// Install hook for volume keys
			hookDeleg = new HookProc(HookProcedure);
			// Global low-level keyboard hook (thread id 0) that calls HookProcedure.
			hHook = Win.SetWindowsHookEx(Win.WH_KEYBOARD_LL, hookDeleg, Win.GetModuleHandle(null), 0);
							
			if (hHook == 0)
			{
				MessageBox.Show("Keyboard Hook Failed", "VolumeKeys Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
				Application.Exit();
			}
			
			// Sets the bar from the current volume; this also shows the form and starts the hide
			// timer.
			SetProgress(GetVolume());

			// Watch for RingOn/RingOff 
			systemstate = new SystemState(SystemProperty.PhoneCallState);
			systemstate.Changed += new ChangeEventHandler(systemstate_Changed);

			// Watch for changes in the messagewindow
			MsgWin = new MsgWindow(this);
			
			// Start form hide timer !!!!
			StartTimerHide();
		}

		private void Layout()
		{
			SuspendLayout();

			int desiredWidth = 96;
			if (isDebug)
			{
				desiredWidth = 300;
				logTextBox.Font = new Font(FontFamily.GenericSansSerif, 4, new FontStyle());
				logTextBox.Width = desiredWidth - 90;
				logTextBox.Visible = true;
			}

			Win.RECT r = new Win.RECT();
			IntPtr foregroundHwnd = Win.GetForegroundWindow();
			Win.GetWindowRect(foregroundHwnd, out r);

			int ptop = Screen.PrimaryScreen.WorkingArea.Top;
			// Space kept free below the bar: e.g. with scale 0.5 and a working area starting at
			// 26, 50 − 26 leaves 24 pixels.
			int osd = Program.Scale(100) - Screen.PrimaryScreen.WorkingArea.Top;

			// When the foreground window covers the whole screen, no space is kept at the top or
			// the bottom.
			if (r.X == 0 && r.Y == 0 && r.Width == Screen.PrimaryScreen.Bounds.Width && r.Height == Screen.PrimaryScreen.Bounds.Height) 
			{
				ptop = 0;
				osd = 0;
			}

			// Portrait when the screen is narrower than it is tall.
			if (Screen.PrimaryScreen.Bounds.Width < Screen.PrimaryScreen.Bounds.Height) 
			{
				// Position volume bar
				int xSplitLeft  = 0;
				// E.g. a screen 480 wide at scale 0.5 gives 480 − 48 = 432.
				int xSplitRight = Screen.PrimaryScreen.Bounds.Width - Program.Scale(desiredWidth);

				int left = settings.PortraitPosition == Settings.PortraitPositions.Right ? xSplitRight : xSplitLeft;
				Bounds = new Rectangle(left, ptop, Program.Scale(desiredWidth), Screen.PrimaryScreen.Bounds.Height - ptop - osd);

				// Leaves Scale(200) below the bar for the two buttons, which are stacked under it.
				volumeProgress1.Bounds = new Rectangle(Program.Scale(6), Program.Scale(6), Program.Scale(83), Height - Program.Scale(200));
				volumeProgress1.Orientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle0;

				muteButton.Location = new Point(Program.Scale(7), volumeProgress1.Top + volumeProgress1.Height + Program.Scale(10));
				vibrateButton.Location = new Point(Program.Scale(7), muteButton.Top + muteButton.Height + Program.Scale(10));

				if (isDebug)
				{
					logTextBox.Bounds = new Rectangle(volumeProgress1.Width + Program.Scale(10),
						Program.Scale(5), Width - volumeProgress1.Width - Program.Scale(10), Height - Program.Scale(10));
				}
			}
			else 
			{
				// Position volume bar
				int yTopLeft    = ptop;
				int yBottomLeft = Screen.PrimaryScreen.Bounds.Height - osd - Program.Scale(desiredWidth); 
				
				int top = settings.LandscapePosition == Settings.LandscapePositions.Bottom ? yBottomLeft : yTopLeft;
				Bounds = new Rectangle(0, top, 
									   Screen.PrimaryScreen.Bounds.Width, Program.Scale(desiredWidth));

				// In landscape the vibrate button sits rightmost, the mute button to its left, and
				// the bar fills the width that remains.
				vibrateButton.Location = new Point(Width - vibrateButton.Width - Program.Scale(10), Program.Scale(7));
				muteButton.Location = new Point(vibrateButton.Left - (muteButton.Width + Program.Scale(10)), Program.Scale(7));

				volumeProgress1.Bounds = new Rectangle(Program.Scale(6), Program.Scale(6), muteButton.Left - (volumeProgress1.Left + Program.Scale(10)), Program.Scale(83));
				volumeProgress1.Orientation = Microsoft.WindowsCE.Forms.ScreenOrientation.Angle90;
				
				if (isDebug)
				{
					logTextBox.Bounds = new Rectangle(Program.Scale(5), volumeProgress1.Height + Program.Scale(10),
						Width - Program.Scale(10), Height - volumeProgress1.Height - Program.Scale(10));
				}				
			}

			ResumeLayout();
		}

		/// <summary>
		/// Called from MsgWindow when the screen setting changes.
		/// </summary>
		public void Rotate()
		{
			Layout();
			isOverlay = false;
		}

		private void systemstate_Changed(object sender, ChangeEventArgs args)
		{
			// A new value of 1 counts as in a call; any other value ends it.
			if ((int)args.NewValue == 1) 
			{
				isInCall = true;
				muteButton.Visible = false;
				vibrateButton.Visible = false;
			} 
			else 
			{
				isInCall = false;
				muteButton.Visible = true;
				vibrateButton.Visible = true;
			}
		}

		private void VolumeForm_Closing(object sender, EventArgs e)
		{
			// Clear hook
			Win.UnhookWindowsHookEx(hHook);
		}

		private void Log(string text)
		{
			if (isDebug) 
			{
				// Newest entries go on top; File.CreateText replaces log.txt, so the file holds
				// only the latest line.
				logTextBox.Text = text + "\r\n" + logTextBox.Text;

				StreamWriter s = File.CreateText("log.txt");
				s.WriteLine(text);
				s.Close();
			}
		}
		
		/// <summary>
		/// Runs for every keyboard event system-wide and always passes the event on through
		/// CallNextHookEx, so keys are never swallowed.
		/// </summary>
		private int HookProcedure(int code, IntPtr wParam, IntPtr lParam)
		{			
			Log("-------");			
			Win.KBDLLHOOKSTRUCT k = (Win.KBDLLHOOKSTRUCT) Marshal.PtrToStructure(lParam, typeof(Win.KBDLLHOOKSTRUCT));

			// A negative code must be passed on without processing.
			if (code < 0)
				return Win.CallNextHookEx(hHook, code, wParam, lParam);

			if (!Visible)
				foreground = Win.GetForegroundWindow();

			if (wParam.ToInt32() == Win.WM_KEYDOWN)
				Log("Key: " + k.vkCode);

			// This key-down sets the count to 2 and, through the check below, uses one of them at
			// once, so only the next key-down is skipped.
			if (k.vkCode == 92 && wParam.ToInt32() == Win.WM_KEYDOWN) 
			{
				Log("skip");
				skipkey = 2;
			}

			if (skipkey > 0 && wParam.ToInt32() == Win.WM_KEYDOWN)
			{
				skipkey--;				
				return Win.CallNextHookEx(hHook, code, wParam, lParam);
			}			

			if (k.vkCode == Win.VK_VOLUME_UP || k.vkCode == Win.VK_VOLUME_DOWN) 
			{
				// Only key-down changes the volume; key-up events are just passed on.
				if (wParam.ToInt32() == Win.WM_KEYDOWN)			
				{
					int currentVolume;
					// While muted or vibrating the real volume is 0, so steps start from
					// savedVolume.
					if (muteButton.Pressed || vibrateButton.Pressed)
						currentVolume = savedVolume;
					else
						currentVolume = GetVolume();

					// E.g. with step 16, 250 up gives 266 and is clamped to 255; 10 down gives −6
					// and is clamped to 0.
					int stepResolution = (256 / settings.Steps);
					if (k.vkCode == Win.VK_VOLUME_UP) 
					{
						// Upwards
						if (currentVolume + stepResolution > 255)
							currentVolume = 255;
						else 
							currentVolume += stepResolution;
					} 
					else if (k.vkCode == Win.VK_VOLUME_DOWN) 
					{
						// Downwards
						if (currentVolume - stepResolution < 0)
							currentVolume = 0;
						else
							currentVolume -= stepResolution;
					}
					// While muted or vibrating, a key press changes only the bar and the saved
					// volume, not the real volume.
					if (!muteButton.Pressed && !vibrateButton.Pressed)
						SetVolume(currentVolume);
					else
						savedVolume = currentVolume;

					SetProgress(currentVolume);
				}
			}
			return Win.CallNextHookEx(hHook, code, wParam, lParam);
		}
	
		/// <summary>
		/// Returns a volume on the 0–255 scale that SetVolume uses.
		/// </summary>
		private int GetVolume()
		{
			int volume = 0;
			if (!isInCall)
			{
				try 
				{
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications\\ShellOverrides");
					volume = Convert.ToInt32(rk.GetValue("SavedVolume", 0));
					rk.Close();
				
					// The stored value is read from the high 16 bits and divided by 255, the
					// reverse of the packing done in SetVolume. It returns 0 when the registry read
					// fails.
					volume = (int)((volume & 0xffff0000) >> 16) / 255;
				} 
				catch 
				{
				}
			}
			else
			{
				// During a call SetVolume sets only the wave-out volume, so it is read back from
				// the low byte.
				Win.waveOutGetVolume(IntPtr.Zero, out volume);
				volume &= 0xff;
			}
			return volume;
		}

		private void SetVolume(int volume)
		{
			// The byte is repeated into a 16-bit value, e.g. 128 gives 0x8080, which GetVolume
			// reads back through its low byte.
			int v = ((volume << 8) + volume);
			Win.waveOutSetVolume(IntPtr.Zero, v);

			// Both 16-bit halves hold volume*255, e.g. 128 gives 32640 in each; for 255 the sum
			// goes past int range and wraps to a negative number with the same bits.
			int fullvolume = ((((volume*255) << 16) + (volume*255)));
			if (!isInCall)
			{
				try 
				{
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications\\ShellOverrides", true);
					rk.SetValue("SavedVolume", fullvolume, RegistryValueKind.DWord);
					rk.Close();
				} 
				catch 
				{
				}

				try 
				{
					RegistryKey rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Volume", true);
					rk.SetValue("Volume", fullvolume, RegistryValueKind.DWord);
					rk.Close();
				} 
				catch 
				{
				}
				
				try 
				{
					RegistryKey rk = Registry.LocalMachine.OpenSubKey("Software\\HTC\\VolumeOverlay", true);
					rk.SetValue("Volume", fullvolume, RegistryValueKind.DWord);
					rk.Close();
				}
				catch
				{
				}
			}
			// Runs both in and out of a call, after whatever was written.
			Win.AudioUpdateFromRegistry();
		}

		/// <summary>
		/// Mute saves the ringer volume, ringtone sound and ring InitVol into fields and sets them
		/// to zero or none; restore writes the saved values back. Each step has its own try, so one
		/// failure does not stop the others.
		/// </summary>
		private void MuteRingerVolume(bool mute)
		{
			RegistryKey rk;

			if (mute) 
			{
				// Mute
				try 
				{
					rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Volume", true);
					savedRingerVolume = Convert.ToInt32(rk.GetValue("Ringer"));
					rk.SetValue("Ringer", 0, RegistryValueKind.DWord);
					rk.Close();
				}
				catch 
				{
				}

				try 
				{
					rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0", true);
					savedSound = Convert.ToString(rk.GetValue("Sound", ""));
					rk.SetValue("Sound", "*none*");
					rk.Close();
				}
				catch 
				{
				}

				try 
				{
					rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\SoundCategories\\Ring", true);
					savedInitVol = Convert.ToInt32(rk.GetValue("InitVol"));
					rk.SetValue("InitVol", 0, RegistryValueKind.DWord);				
					rk.Close();
				}
				catch 
				{
				}
			} 
			else 
			{
				// Restore
				try 
				{
					rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Volume", true);
					rk.SetValue("Ringer", savedRingerVolume, RegistryValueKind.DWord);
					rk.Close();
				}
				catch 
				{
				}

				try 
				{
					rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\Sounds\\RingTone0", true);
					rk.SetValue("Sound", savedSound);
					rk.Close();
				}
				catch 
				{
				}

				try 
				{
					rk = Registry.CurrentUser.OpenSubKey("ControlPanel\\SoundCategories\\Ring", true);
					rk.SetValue("InitVol", savedInitVol);
					rk.Close();
				}
				catch 
				{
				}
			}

			Win.AudioUpdateFromRegistry();
		}
		
		/// <summary>
		/// Every volume change passes through here, so each change shows the form and restarts its
		/// hide countdown.
		/// </summary>
		private void SetProgress(int value)
		{
			volumeProgress1.SetProgress(value);
			ShowForm();
			StartTimerHide();
		}

		/// <summary>
		/// With DontShow set nothing is shown, but callers still start the hide timer.
		/// </summary>
		private void ShowForm()
		{
			if (!settings.DontShow)
			{
				Layout();
				// The form is shown full screen, with the taskbar, Start icon and SIP button
				// hidden, and hideTimer_Tick shows them again.
				Win.SHFullScreen(Handle, Win.SHFS_HIDESTARTICON | Win.SHFS_HIDETASKBAR | Win.SHFS_HIDESIPBUTTON);
				Show();
			}
		}

		private void StartTimerHide()
		{
			// In debug the timer is never started, so the form stays visible for logging.
			if (!isDebug)
			{
				hideTimer.Interval = settings.FormTimeout;
				hideTimer.Enabled = true;
			}
		}

		private void hideTimer_Tick(object sender, EventArgs e)
		{
			hideTimer.Enabled = false;
			Hide();
			// Shows again what ShowForm hid.
			Win.SHFullScreen(Handle, Win.SHFS_SHOWSTARTICON | Win.SHFS_SHOWTASKBAR | Win.SHFS_SHOWSIPBUTTON);
		}
		
		private void VolumeForm_Click(object sender, EventArgs e)
		{
		
		}

		private void SetNotifyMode(int mode) 
		{
			try 
			{
				RegistryKey k = Registry.CurrentUser.OpenSubKey("ControlPanel\\Notifications\\ShellOverrides",true);
				k.SetValue("Mode",mode);
				k.Close();
				Win.AudioUpdateFromRegistry();
			}
			catch 
			{
			}
		}
		
		/// <summary>
		/// Turns notification LED 1 on (1) or off (0) through NLedSetDevice.
		/// </summary>
		private static void SetVibrate(bool state) 
		{
			Win.NLED_SETTINGS_INFO i = new Win.NLED_SETTINGS_INFO();
            i.LedNum = 1;
            i.OffOnBlink = state ? 1 : 0;

            Win.NLedSetDevice(1, ref i );
		}

		private void Vibrate(int ms)
		{
			SetVibrate(true);
			// The vibrator stays on until VibrateTimer_Tick turns it off after ms milliseconds.
			VibrateTimer.Interval = ms;
			VibrateTimer.Enabled = true;
		}

		private void VibrateTimer_Tick(object sender, EventArgs e) 
		{
			VibrateTimer.Enabled = false;
			SetVibrate(false);
		}
	}
}
