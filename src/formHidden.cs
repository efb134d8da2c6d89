/*
 * Starts the program: builds a hidden main form that holds a tray icon with an Exit item, then
 * creates a formSwitchWindow strip, docks it to a free screen edge and starts its timer. The
 * message loop runs inside the constructor, so Main's single constructor call returns only after
 * Application.Exit. The chosen edge is stored in currentPositionSwitchWindow and passed to the
 * strip through setPosition.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Screen_Edge_Task_Switcher
{
	public enum position{Top, Right, Bottom, Left};
	public class formHidden : Form
	{
		[DllImport("User32")] public static extern int GetWindowLong(IntPtr hwnd,int nIndex);
		[DllImport("User32")] public static extern int SetWindowLong(IntPtr hwnd,int nIndex, int value);
		public const int GWL_STYLE = -16, GWL_EXSTYLE=-20;
		[Flags] public enum WindowStyleFlags: uint
		{
			WS_OVERLAPPED = 0x00000000, WS_POPUP = 0x80000000, WS_CHILD = 0x40000000, WS_MINIMIZE = 0x20000000,
			WS_VISIBLE = 0x10000000, WS_DISABLED = 0x08000000, WS_CLIPSIBLINGS = 0x04000000, WS_CLIPCHILDREN = 0x02000000,
			WS_MAXIMIZE = 0x01000000, WS_BORDER = 0x00800000, WS_DLGFRAME = 0x00400000, WS_VSCROLL = 0x00200000,
			WS_HSCROLL = 0x00100000, WS_SYSMENU = 0x00080000, WS_THICKFRAME = 0x00040000, WS_GROUP = 0x00020000,
			WS_TABSTOP = 0x00010000, WS_MINIMIZEBOX = 0x00020000, WS_MAXIMIZEBOX = 0x00010000
		}
		[Flags] public enum ExtendedWindowStyleFlags: int
		{
			WS_EX_DLGMODALFRAME = 0x00000001, WS_EX_NOPARENTNOTIFY = 0x00000004, WS_EX_TOPMOST = 0x00000008, WS_EX_ACCEPTFILES = 0x00000010,
			WS_EX_TRANSPARENT = 0x00000020, WS_EX_MDICHILD = 0x00000040, WS_EX_TOOLWINDOW = 0x00000080, WS_EX_WINDOWEDGE = 0x00000100,
			WS_EX_CLIENTEDGE = 0x00000200, WS_EX_CONTEXTHELP = 0x00000400, WS_EX_RIGHT = 0x00001000, WS_EX_LEFT = 0x00000000,
			WS_EX_RTLREADING = 0x00002000, WS_EX_LTRREADING = 0x00000000, WS_EX_LEFTSCROLLBAR = 0x00004000, WS_EX_RIGHTSCROLLBAR = 0x00000000,
			WS_EX_CONTROLPARENT = 0x00010000, WS_EX_STATICEDGE = 0x00020000, WS_EX_APPWINDOW = 0x00040000, WS_EX_LAYERED = 0x00080000,
			WS_EX_NOINHERITLAYOUT = 0x00100000, WS_EX_LAYOUTRTL = 0x00400000, WS_EX_COMPOSITED = 0x02000000, WS_EX_NOACTIVATE = 0x08000000
		}
		private NotifyIcon notifyIcon;
		private ContextMenu contextMenu;
		private MenuItem menuItemExit;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Defaults to Bottom, but setBestPositions overwrites it during construction.
		/// </summary>
		private position currentPositionSwitchWindow = position.Bottom;
		private formSwitchWindow switchWindow;
		public formHidden()
		{
			InitializeComponent();
			switchWindow = new formSwitchWindow();
			switchWindow.setTitle("Switch Window");
			switchWindow.setText("Switch Window", "");
			setBestPositions();
			switchWindow.startTimer();
			// Reading Handle creates the native window if it does not exist yet. Adding
			// WS_EX_TOOLWINDOW keeps the form off the taskbar and out of the Alt+Tab list.
			int windowStyle = GetWindowLong(Handle, GWL_EXSTYLE);
			SetWindowLong(Handle, GWL_EXSTYLE, windowStyle|(int)ExtendedWindowStyleFlags.WS_EX_TOOLWINDOW);

			// Runs the message loop without a main form, so it ends only on Application.Exit.
			// Nothing placed after this call would run until then.
			Application.Run();
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
				if(components!=null)
					components.Dispose();
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(formHidden));
			this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.notifyIcon.ContextMenu = this.contextMenu;
			this.notifyIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon.Icon")));
			this.notifyIcon.Text = "Screen Edge Task Switcher";
			this.notifyIcon.Visible = true;
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { this.menuItemExit });
			this.menuItemExit.Index = 0;
			this.menuItemExit.Text = "E&xit";
			this.menuItemExit.Click += new System.EventHandler(this.ExitClick);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(312, 45);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "formHidden";
			this.Text = "Main Hidden Form";
		}
		[STAThread]
		static void Main() 
		{
			new formHidden();
		}
		private void ExitClick(object sender, System.EventArgs e) {
			// Exit ends the loop started in the constructor. Dispose then releases the components
			// container, which owns the tray icon.
			Application.Exit();
			Dispose();	
		}
		/// <summary>
		/// Later matches overwrite earlier ones, so Top beats Left, Left beats Bottom and Bottom
		/// beats Right, with Left as the fallback when no edge is free. An edge is free when the
		/// working area reaches the screen bound there. Example: on a 1920x1080 screen with working
		/// area bottom 1040, Right, Left and Top all match, and Top, checked last, is chosen.
		/// </summary>
		private void setBestPositions(){
			position newPosition = position.Left;
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Right == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right)	{
				newPosition = position.Right;
			}
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom){
				newPosition = position.Bottom;
			}
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left){
				newPosition = position.Left;
			}
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top){
				newPosition = position.Top;
			}
			currentPositionSwitchWindow = newPosition;
			switchWindow.setPosition(newPosition);
		}
	}
}
