/*
 * Edge strip whose activation sends keystrokes rather than choosing a window itself. It records
 * the foreground window each time the cursor enters the strip.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Screen_Edge_Task_Switcher
{
	public class formSwitchTab : Screen_Edge_Task_Switcher.formSwitch
	{
		[DllImport("User32")] public static extern uint SetForegroundWindow(uint hWnd);
		[DllImport("User32")] public static extern uint GetForegroundWindow();
		[DllImport("user32.dll", CharSet=CharSet.Auto)] public static extern uint PostMessage(uint hWnd, uint uMsg, uint wParam, uint lParam);
		const int WM_KEYDOWN = 0x100, WM_KEYUP=0x101,WM_CHAR = 0x102, VK_CONTROL = 0x11, VK_TAB=0x9;

		private System.ComponentModel.IContainer components = null;
		private uint currentlyActiveWindow = 0;
		public formSwitchTab()
		{
		}
		protected override void Dispose(bool disposing)
		{
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// formSwitchTab
			// 
			this.components = new System.ComponentModel.Container();
		}
		#endregion
		/// <summary>
		/// In SendKeys syntax % is Alt and ^ is Ctrl, so this sends Alt+Tab followed by Ctrl+Tab to
		/// whatever has focus.
		/// </summary>
		protected override void click(object sender, System.EventArgs e) {
			System.Windows.Forms.SendKeys.Send("%{TAB}^{TAB}");
		}
		protected override void mouseEnter(object sender, System.EventArgs e) {
			// Captured before the base class reveals the strip.
			currentlyActiveWindow = GetForegroundWindow();
			base.mouseEnter (sender, e);
		}
	}
}
