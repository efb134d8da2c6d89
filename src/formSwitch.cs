/*
 * Base class for a thin, nearly transparent strip docked to one edge of the primary screen's
 * working area. The strip is parked with only one pixel inside the working area. mouseEnter slides
 * it fully in at half opacity, and mouseLeave parks it again and fades it. formPosition is the
 * state every layout method switches on, and setPosition is the way to change it so that place,
 * size and arrow stay in step. A timer polls the cursor and calls tickCursorAtEdge, window
 * activation calls click, and subclasses override both to act.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Screen_Edge_Task_Switcher
{
	public partial class formSwitch : System.Windows.Forms.Form
	{
		[DllImport("User32")] private static extern int GetWindowLong(IntPtr hwnd,int nIndex);
		[DllImport("User32")] private static extern int SetWindowLong(IntPtr hwnd,int nIndex, int value);
		private const int  WS_EX_TOOLWINDOW = 0x00000080, GWL_STYLE = -16, GWL_EXSTYLE=-20;

		private System.ComponentModel.IContainer components;
		private position formPosition = position.Right;
		private System.Windows.Forms.Panel panel;
		/// <summary>
		/// These sizes are in pixels. defaultHeight and defaultWidth set the revealed thickness,
		/// defaultMenuSize offsets side strips down from the working area top, and the two gaps
		/// inset a top strip from both corners.
		/// </summary>
		private int defaultHeight = 18;
		private int defaultWidth = 18;
		private int defaultMenuSize = 18;
		private int topLeftGap = 20;
		private int topRightGap = 20;
		protected System.Windows.Forms.Label labelName;
		protected System.Windows.Forms.Label labelValue;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.PictureBox picArrowTop;
		private System.Windows.Forms.PictureBox picArrowLeft;
		private System.Windows.Forms.PictureBox picArrowRight;
		private System.Windows.Forms.PictureBox picArrowBottom;
		/// <summary>
		/// The hidden value is near zero, so a parked strip is all but invisible.
		/// </summary>
		private double opacityVisible = 0.5, opacityHidden = 0.01;

		/// <summary>
		/// Each free edge calls setPosition, and later calls replace earlier ones, so priority runs
		/// Top, Bottom, Left, Right. If no edge is free, the field default Right stays but no
		/// layout pass runs.
		/// </summary>
		public formSwitch()
		{
			InitializeComponent();
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Right == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Right)	{
				setPosition(position.Right);
			}
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Left)	{
				setPosition(position.Left);
			}
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Bottom == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Bottom){
				setPosition(position.Bottom);
			}
			if( System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top == System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Top){
				setPosition(position.Top);
			}
			this.Opacity = this.opacityHidden;
			this.Show();
			// Activation, for example a click on the strip, is routed to the overridable click.
			this.Activated += new EventHandler(this.click);
			// The tool-window style keeps the strip out of the taskbar and Alt+Tab.
			int windowStyle = GetWindowLong(Handle, GWL_EXSTYLE);
			SetWindowLong(Handle, GWL_EXSTYLE, windowStyle|WS_EX_TOOLWINDOW);
		}
		protected override void Dispose(bool disposing) {
			if(disposing){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		virtual protected void click(object sender, System.EventArgs e) {}
		/// <summary>
		/// Top and Left also reset the thickness to the default. Right and Bottom keep the 18
		/// pixels resetPosition gave them and only move inward. For example, Right on a working
		/// area 1920 wide moves Left from 1919 to 1902.
		/// </summary>
		virtual protected void mouseEnter(object sender, System.EventArgs e) {
			switch(formPosition){
				case position.Top:
					this.Height = defaultHeight;					
					this.Top = Screen.PrimaryScreen.WorkingArea.Top;
					break;
				case position.Right:
					this.Left = Screen.PrimaryScreen.WorkingArea.Right - this.Width;
					break;
				case position.Bottom:
					this.Top = Screen.PrimaryScreen.WorkingArea.Bottom - this.Height;
					break;
				case position.Left:
					this.Width = defaultWidth;					
					this.Left = Screen.PrimaryScreen.WorkingArea.Left;
					break;
				default :
					this.Top = Screen.PrimaryScreen.WorkingArea.Bottom - this.Height;
					break;
			}
			this.Opacity = this.opacityVisible;
		}
		private void mouseLeave(object sender, System.EventArgs e) {
			resetPosition();
			this.Opacity = this.opacityHidden;
		}
		/// <summary>
		/// Parks the strip so that exactly one pixel overlaps the working area. Example for Right
		/// on a 1920x1040 working area at (0,0): Top 18, Left 1919, Width 18, Height 1022. A top
		/// strip is inset by the gaps, giving Left 20 and Width 1880. Bottom and any other value
		/// span the full width.
		/// </summary>
		private void resetPosition(){
			switch(formPosition){
				case position.Top:
					this.Top = Screen.PrimaryScreen.WorkingArea.Top - 1;
					this.Left = Screen.PrimaryScreen.WorkingArea.Left+topLeftGap;
					this.Width = Screen.PrimaryScreen.WorkingArea.Width-(topLeftGap+topRightGap);
					this.Height = 2;
					break;
				case position.Right:
					this.Top = Screen.PrimaryScreen.WorkingArea.Top+defaultMenuSize;
					this.Left = Screen.PrimaryScreen.WorkingArea.Right - 1;
					this.Width = defaultWidth;
					this.Height = Screen.PrimaryScreen.WorkingArea.Height-defaultMenuSize;
					break;
				case position.Left:
					this.Top = Screen.PrimaryScreen.WorkingArea.Top+defaultMenuSize;
					this.Left = Screen.PrimaryScreen.WorkingArea.Left - 1;
					this.Width = 2;
					this.Height = Screen.PrimaryScreen.WorkingArea.Height-defaultMenuSize;
					break;
				default:
					this.Top = Screen.PrimaryScreen.WorkingArea.Bottom - 1;
					this.Left = Screen.PrimaryScreen.WorkingArea.Left;
					this.Width = Screen.PrimaryScreen.WorkingArea.Width;
					this.Height = defaultHeight;
					break;
			}
		}
		/// <summary>
		/// Hides both labels and every arrow, then shows only the arrow for the current edge. The
		/// arrow is centred with integer division on the form's current size, which is why
		/// setPosition runs resetPosition first.
		/// </summary>
		private void formatLabels(){
			picArrowBottom.Visible = false;
			picArrowTop.Visible = false;
			picArrowLeft.Visible = false;
			picArrowRight.Visible = false;
			labelName.Visible = false;
			labelValue.Visible = false;
			switch(formPosition){
				case position.Right:
					picArrowRight.Top = this.Height / 2 - picArrowRight.Height/2;
					picArrowRight.Left = this.Width / 2 - picArrowRight.Width/2;
					picArrowRight.Visible = true;
					break;
				case position.Left:
					picArrowLeft.Top = this.Height / 2 - picArrowLeft.Height/2;
					picArrowLeft.Left = this.Width / 2 - picArrowLeft.Width/2;
					picArrowLeft.Visible = true;
					break;
				case position.Top:
					picArrowTop.Top = this.Height / 2 - picArrowTop.Height/2;
					picArrowTop.Left = this.Width / 2 - picArrowTop.Width/2;
					picArrowTop.Visible = true;
					break;
				default:
					picArrowBottom.Top = this.Height / 2 - picArrowBottom.Height/2;
					picArrowBottom.Left = this.Width / 2 - picArrowBottom.Width/2;
					picArrowBottom.Visible = true;
					break;
			}
		}
		public void setTitle(string windowTitle)
		{
			this.Text = windowTitle;
		}
		public void setPosition(position newPosition){
			formPosition = newPosition;
			resetPosition();
			formatLabels();
		}
		/// <summary>
		/// The value label is placed flush against the name label's right edge.
		/// </summary>
		public void setText(string nameLabel, string valueLabel){
			labelName.Text = nameLabel;
			labelValue.Text = valueLabel;
			labelValue.Left = labelName.Right;
			Refresh();
		}
		public void startTimer(){
			timer.Enabled = true;
		}
		/// <summary>
		/// The edge counts as hit only on the outermost pixel of the working area. Rectangle Right
		/// and Bottom are exclusive, hence the -1: with a working area 1920 wide, X must equal
		/// 1919.
		/// </summary>
		private void timer_Tick(object sender, System.EventArgs e) {
			// check to see if the mouse cursor is on the edge
			if(formPosition == position.Top && Screen.PrimaryScreen.WorkingArea.Top == Control.MousePosition.Y || 
				formPosition == position.Right && Screen.PrimaryScreen.WorkingArea.Right-1 == Control.MousePosition.X ||
				formPosition == position.Bottom && Screen.PrimaryScreen.WorkingArea.Bottom-1 == Control.MousePosition.Y ||
				formPosition == position.Left && Screen.PrimaryScreen.WorkingArea.Left == Control.MousePosition.X){
				tickCursorAtEdge(sender, e);
			}
		}
		/// <summary>
		/// Does nothing here. Subclasses override it to act while the cursor rests at the edge.
		/// </summary>
		virtual protected void tickCursorAtEdge(object sender, System.EventArgs e) {}
	}
}
