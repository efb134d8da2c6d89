/*
 * Edge strip that switches to one chosen top-level window. Each mouse enter, and each timer tick
 * with the cursor at the edge, rebuilds the window list, picks an index into tabTo and shows that
 * window's title. Activating the strip brings that window forward. currentlyActiveWindow links the
 * steps: mouseEnter sets it from the foreground window, and click sets it to the window just
 * switched to.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Screen_Edge_Task_Switcher
{
	public class formSwitchWindow : formSwitch
	{
		[DllImport("user32.dll")] private static extern int FindWindow(string _ClassName, string _WindowName);
		[DllImport("user32.dll")] private static extern IntPtr SendMessage(uint hWnd, uint uMsg, uint wParam, uint lParam);
		[DllImport("User32")] public static extern uint GetWindow(uint handle, uint flags);
		[DllImport("User32")] public static extern uint GetTopWindow(uint handle);
		[DllImport("User32")] public static extern uint IsWindowVisible(uint handle);
		[DllImport("User32")] public static extern uint GetParent(uint handle);
		[DllImport("User32")] public static extern uint GetWindowLongA(uint handle, int nIndex);
		[DllImport("User32")] public static extern uint GetWindowTextA(uint hWnd, System.Text.StringBuilder lpString, uint cch);
		[DllImport("User32")] public static extern uint IsIconic(uint hWnd);
		[DllImport("User32")] public static extern uint SetForegroundWindow(uint hWnd);
		[DllImport("User32")] public static extern uint GetForegroundWindow();
		[DllImport("User32")] public static extern uint GetActiveWindow();
		[DllImport("User32")] public static extern uint ShowWindow(uint hWnd, int nCmdShow);
		public const int WM_GETICON = 127, ICON_BIG = 1, GWL_HWNDPARENT = -8, GWL_STYLE = -16, GWL_EXSTYLE = -20, WS_EX_TOOLWINDOW = 0x00000080, SW_RESTORE = 9;
		private int tabTo = 0;
		private ArrayList windows;
		private uint currentlyActiveWindow = 0;
		public formSwitchWindow()
		{
		}
		/// <summary>
		/// Walks top-level windows from the top of the Z order. It keeps visible, parentless,
		/// non-tool windows that are unowned or owned by a tool window, excluding the taskbar.
		/// Meeting the active window sets tabTo to the kept count plus one; for example, met with 2
		/// kept, tabTo is 3. If the active window is never met, tabTo keeps its last value. Any
		/// out-of-range index falls back to 0.
		/// </summary>
		private ArrayList getTaskList(){
			uint tray_handle = (uint)FindWindow("Shell_TrayWnd", null);
			uint cur_wnd = GetTopWindow(0);
			ArrayList hWnds = new ArrayList();
			while (cur_wnd != 0){
				if(cur_wnd == currentlyActiveWindow){
					tabTo = hWnds.Count + 1;
				}
				if (IsWindowVisible(cur_wnd) != 0 && GetParent(cur_wnd) == 0){   
					uint parent = GetWindowLongA(cur_wnd, GWL_HWNDPARENT);
					if ((parent == 0) || (isToolWindow(parent))){  
						if (!(isToolWindow(cur_wnd))){
							if (cur_wnd != tray_handle){ 
								hWnds.Add(cur_wnd); 
							} 
						} 
					} 
				} 
				cur_wnd = GetWindow(cur_wnd, 2);
			}
			// Drops the last collected window, where there is one.
			if(hWnds.Count > 0){
				hWnds.RemoveAt(hWnds.Count-1);
			}
			if(tabTo >= hWnds.Count){
				tabTo = 0;
			}
			return hWnds;

		}
		private bool isToolWindow(uint handle){
			return (GetWindowLongA(handle, GWL_EXSTYLE)& WS_EX_TOOLWINDOW) == WS_EX_TOOLWINDOW;
		}
		/// <summary>
		/// Switches to the entry picked by the last rebuild and remembers it, so the next rebuild
		/// picks relative to it.
		/// </summary>
		protected override void click(object sender, System.EventArgs e) {
			if(windows.Count <= tabTo){
				Console.WriteLine("Error, no window to tab to");
				return;
			}
			uint windowToTabTo = (uint)windows[tabTo];
			tabToWindow(windowToTabTo);
			currentlyActiveWindow = windowToTabTo;
		}
		private void tabToWindow(uint windowToTabTo){
			// A minimized window is restored before it is brought to the foreground.
			if(IsIconic(windowToTabTo)!=0){
				ShowWindow(windowToTabTo, SW_RESTORE);
			}
			SetForegroundWindow(windowToTabTo);
		}
		protected override void mouseEnter(object sender, System.EventArgs e) {
			currentlyActiveWindow = GetForegroundWindow();
			getWindows();
			base.mouseEnter (sender, e);
		}
		private void getWindows(){
			// read the windows in and get the name of the next
			windows = getTaskList();
			// With no window to switch to, handle 0 gives an empty title.
			uint windowHandle = windows.Count > 0 ? (uint)windows[tabTo] : 0;
			displaySwitchToWindow(windowHandle);
		}
		private void displaySwitchToWindow(uint windowHandle){
			System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
			// Capacity is the 1024 allocated, so the title read never exceeds the buffer.
			GetWindowTextA( windowHandle, sb, (uint)sb.Capacity);
			labelValue.Text = sb.ToString();	
		}
		/// <summary>
		/// Uses the currentlyActiveWindow left by the last mouse enter or click.
		/// </summary>
		protected override void tickCursorAtEdge(object sender, System.EventArgs e) {
			// read the windows in and get the name of the next
			getWindows();
		}
	}

}
