/*
 * Listens on a hidden message window for setting-change messages and, for one WParam value, asks
 * the form to lay itself out again; every message then goes on to the base handler.
 */
using System;
using Microsoft.WindowsCE.Forms;


namespace VolumeKeys
{
	public class MsgWindow : MessageWindow
	{
		VolumeForm msgform;

		public MsgWindow(VolumeForm msgform) 
		{
			this.msgform = msgform;
		}

		protected override void WndProc(ref Message msg) 
		{
			switch (msg.Msg) 
			{
				case Win.WM_SETTINGCHANGE:

					if (msg.WParam.ToInt32() == 0x3002) 
					{
						msgform.Rotate();
					}
					break;
			}
			base.WndProc(ref msg);
		}
	}
}
