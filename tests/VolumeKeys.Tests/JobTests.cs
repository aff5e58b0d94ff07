using System;
using System.Windows.Forms;
using Stubs;
using Xunit;

namespace VolumeKeys.Tests
{
	public class KeysTests : PhoneTest
	{
		[Fact]
		public void VolumeUpMovesOneStepAndShowsTheBar()
		{
			SetVolume(128);
			VolumeForm form = Start(new Settings());
			// The form is hidden first so the last assertion proves that the key press shows the
			// bar. With default Settings, one press moves 128 to 144.
			form.Hide();
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(144), SavedVolume());
			Assert.Equal(Packed(144), (int)Get(PhoneTest.Volume, "Volume"));
			Assert.True(form.Visible);
		}

		[Fact]
		public void VolumeStopsAtZeroAndFull()
		{
			// Going down from 10 stops at 0 instead of going negative, and going up from 240 stops
			// at 255 instead of 256.
			SetVolume(10);
			Start(new Settings());
			Phone.PressKey(Win.VK_VOLUME_DOWN);
			Assert.Equal(0, SavedVolume());
			SetVolume(240);
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(255), SavedVolume());
		}

		[Fact]
		public void KeyDown92PassesTheNextKeyUnhandled()
		{
			SetVolume(128);
			Start(new Settings());
			// After key 92, the first volume-up leaves 128 unchanged, and only the second moves it
			// to 144.
			Phone.PressKey(92);
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(128), SavedVolume());
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(144), SavedVolume());
		}
	}

	public class BarTests : PhoneTest
	{
		[Fact]
		public void TapSetsThePercentageOrOnlyTheVolumeThatUnmuteRestores()
		{
			SetVolume(128);
			VolumeForm form = Start(new Settings());
			VolumeProgress bar = Find<VolumeProgress>(form, 0);
			// The pointer sits a quarter of the height from the top. VolumeProgress.ChangeValue
			// maps this to (Height - Height/4) * 100 / Height; for example, Height 200 gives 150 *
			// 100 / 200 = 75 percent, which is saved as 75 * 255 / 100 = 191.
			MouseEventArgs quarterFromTop = new MouseEventArgs(MouseButtons.Left, 1, 5, bar.Height / 4, 0);
			Raise(bar, "OnMouseDown", quarterFromTop);
			Assert.Equal(Packed(75 * 255 / 100), SavedVolume());

			SetVolume(128);
			// While mute is pressed, the same bar tap leaves the saved volume at 0. Tapping mute
			// again restores the tapped 191, not the 128 seeded earlier.
			Tap(Find<ImageButton>(form, 0));
			Raise(bar, "OnMouseDown", quarterFromTop);
			Assert.Equal(0, SavedVolume());
			Tap(Find<ImageButton>(form, 0));
			Assert.Equal(Packed(75 * 255 / 100), SavedVolume());
		}
	}

	public class ButtonTests : PhoneTest
	{
		private static void SetRinger()
		{
			Set(PhoneTest.Volume, "Ringer", 3);
			Set(Ring, "InitVol", 4);
			Set(RingTone, "Sound", "\\Windows\\Ring.wav");
			Set(Overrides, "Mode", 0);
			SetVolume(128);
		}

		[Fact]
		public void MuteSavesAndZeroesTheRingerAndATapRestoresIt()
		{
			SetRinger();
			VolumeForm form = Start(new Settings());
			ImageButton mute = Find<ImageButton>(form, 0);
			Tap(mute);
			Assert.Equal(0, (int)Get(PhoneTest.Volume, "Ringer"));
			Assert.Equal(0, (int)Get(Ring, "InitVol"));
			Assert.Equal("*none*", Get(RingTone, "Sound"));
			Assert.Equal(0, SavedVolume());
			Assert.Equal(2, (int)Get(Overrides, "Mode"));

			// A double tap counts as a tap.
			Raise(mute, "OnDoubleClick", EventArgs.Empty);
			Assert.Equal(3, (int)Get(PhoneTest.Volume, "Ringer"));
			Assert.Equal(4, (int)Get(Ring, "InitVol"));
			Assert.Equal("\\Windows\\Ring.wav", Get(RingTone, "Sound"));
			Assert.Equal(Packed(128), SavedVolume());
			Assert.Equal(0, (int)Get(Overrides, "Mode"));
		}

		[Fact]
		public void VibrateIsReleasedBeforeMute()
		{
			SetRinger();
			VolumeForm form = Start(new Settings());
			ImageButton mute = Find<ImageButton>(form, 0);
			ImageButton vibrate = Find<ImageButton>(form, 1);
			// Vibrate alone sets the ring tone to *vibrate*, the override mode to 1 and the saved
			// volume to 0.
			Tap(vibrate);
			Assert.Equal("*vibrate*", Get(RingTone, "Sound"));
			Assert.Equal(0, SavedVolume());
			Assert.Equal(1, (int)Get(Overrides, "Mode"));

			// Tapping mute while vibrate is pressed releases vibrate. The second mute tap
			// therefore restores the ringer values from before vibrate.
			Tap(mute);
			Assert.False(vibrate.Pressed);
			Tap(mute);
			Assert.Equal("\\Windows\\Ring.wav", Get(RingTone, "Sound"));
			Assert.Equal(Packed(128), SavedVolume());
		}
	}

	public class ShowingTests : PhoneTest
	{
		[Fact]
		public void TheBarHidesAfterTheTimeout()
		{
			Settings settings = new Settings();
			settings.FormTimeout = 300;
			VolumeForm form = Start(settings);
			Phone.PressKey(Win.VK_VOLUME_DOWN);
			Assert.True(form.Visible);
			Wait(800);
			Assert.False(form.Visible);
		}

		[Fact]
		public void DontShowChangesTheVolumeWithoutTheBar()
		{
			SetVolume(128);
			Settings settings = new Settings();
			settings.DontShow = true;
			settings.FormTimeout = 100;
			VolumeForm form = Start(settings);
			// The 100 ms timeout passes before the key press, so a hidden form afterwards comes
			// from DontShow.
			Wait(400);
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(144), SavedVolume());
			Assert.False(form.Visible);
		}
	}

	public class LayoutTests : PhoneTest
	{
		[Fact]
		public void RightPositionStandsAtTheRightEdgeAgainAfterRotation()
		{
			Settings settings = new Settings();
			settings.PortraitPosition = Settings.PortraitPositions.Right;
			VolumeForm form = Start(settings);
			VolumeProgress bar = Find<VolumeProgress>(form, 0);
			ImageButton mute = Find<ImageButton>(form, 0);
			ImageButton vibrate = Find<ImageButton>(form, 1);
			// With portrait position Right, the form ends at the screen's right edge, the bar
			// stands upright, and mute then vibrate sit below it.
			Assert.Equal(Screen.PrimaryScreen.Bounds.Width, form.Right);
			Assert.True(bar.Height > bar.Width);
			Assert.True(mute.Top > bar.Bottom && vibrate.Top > mute.Bottom);

			// The form is moved away first, which shows that the WM_SETTINGCHANGE sent by
			// Phone.Rotate puts it back at the right edge.
			form.Left = 0;
			Phone.Rotate();
			Assert.Equal(Screen.PrimaryScreen.Bounds.Width, form.Right);
		}
	}

	public class CallTests : PhoneTest
	{
		[Fact]
		public void ACallHidesTheButtonsAndLeavesTheRegistry()
		{
			SetVolume(128);
			VolumeForm form = Start(new Settings());
			ImageButton mute = Find<ImageButton>(form, 0);
			ImageButton vibrate = Find<ImageButton>(form, 1);
			Phone.PressKey(Win.VK_VOLUME_UP);
			// The press before the call saves 144. The two presses during the call leave the
			// registry at 144 and change only the wave-out volume.
			Phone.SetCallState(1);
			Assert.False(mute.Visible || vibrate.Visible);
			Phone.PressKey(Win.VK_VOLUME_UP);
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(144), SavedVolume());
			// Each press in a call goes on from the wave-out volume that the one before set.
			int wave;
			Win.waveOutGetVolume(IntPtr.Zero, out wave);
			Assert.Equal(0xb0b0, wave);

			Phone.SetCallState(0);
			Assert.True(mute.Visible && vibrate.Visible);
		}
	}

	public class SettingsTests : PhoneTest
	{
		[Fact]
		public void LoadReadsBackWhatSaveWrote()
		{
			Settings saved = new Settings();
			saved.DontShow = true;
			saved.PortraitPosition = Settings.PortraitPositions.Right;
			saved.LandscapePosition = Settings.LandscapePositions.Bottom;
			saved.FormTimeout = 2500;
			saved.Steps = 8;
			saved.AutoStart = false;
			// The timeout, step count and portrait position all differ from the defaults that the
			// next test checks, so their round trip cannot pass by falling back to defaults.
			SettingsHelper.Save(saved);

			Settings loaded = SettingsHelper.Load();
			Assert.True(loaded.DontShow);
			Assert.Equal(Settings.PortraitPositions.Right, loaded.PortraitPosition);
			Assert.Equal(Settings.LandscapePositions.Bottom, loaded.LandscapePosition);
			Assert.Equal(2500, loaded.FormTimeout);
			Assert.Equal(8, loaded.Steps);
			Assert.False(loaded.AutoStart);
		}

		[Fact]
		public void AMissingOrUnreadableFileGivesTheDefaults()
		{
			// settings.xml sits beside the assembly that holds Settings. Load returns the defaults
			// both when the file is missing and when it is not XML, without throwing.
			string file = System.IO.Path.GetDirectoryName(typeof(Settings).Assembly.Location) + "/settings.xml";
			System.IO.File.Delete(file);
			Assert.Equal(1000, SettingsHelper.Load().FormTimeout);

			System.IO.File.WriteAllText(file, "not xml");
			Settings loaded = SettingsHelper.Load();
			Assert.Equal(1000, loaded.FormTimeout);
			Assert.Equal(16, loaded.Steps);
			Assert.Equal(Settings.PortraitPositions.Left, loaded.PortraitPosition);
		}
	}

	public class EndTests : PhoneTest
	{
		[Fact]
		public void AfterTheFormClosesAKeyChangesNothing()
		{
			SetVolume(128);
			Settings settings = new Settings();
			settings.FormTimeout = 100;
			VolumeForm form = Start(settings);
			// The hide timer is left to stop first; nothing else would stop it after Close.
			Wait(400);
			// Once the form is closed, it no longer reacts to the volume key, so the saved volume
			// stays at 128.
			form.Close();
			Phone.PressKey(Win.VK_VOLUME_UP);
			Assert.Equal(Packed(128), SavedVolume());
		}
	}
}
