namespace Screen_Edge_Task_Switcher
{
	public partial class formSwitch
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.labelName = new System.Windows.Forms.Label();
			this.labelValue = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.picArrowTop = new System.Windows.Forms.PictureBox();
			this.picArrowLeft = new System.Windows.Forms.PictureBox();
			this.picArrowRight = new System.Windows.Forms.PictureBox();
			this.picArrowBottom = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.picArrowTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picArrowLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picArrowRight)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.picArrowBottom)).BeginInit();
			this.SuspendLayout();
			// 
			// labelName
			// 
			this.labelName.AutoSize = true;
			this.labelName.Location = new System.Drawing.Point(0, 0);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(0, 13);
			this.labelName.TabIndex = 0;
			// 
			// labelValue
			// 
			this.labelValue.AutoSize = true;
			this.labelValue.Location = new System.Drawing.Point(0, 0);
			this.labelValue.Name = "labelValue";
			this.labelValue.Size = new System.Drawing.Size(0, 13);
			this.labelValue.TabIndex = 1;
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// picArrowTop
			// 
			this.picArrowTop.Location = new System.Drawing.Point(0, 0);
			this.picArrowTop.Name = "picArrowTop";
			this.picArrowTop.Size = new System.Drawing.Size(16, 16);
			this.picArrowTop.TabIndex = 2;
			this.picArrowTop.TabStop = false;
			// 
			// picArrowLeft
			// 
			this.picArrowLeft.Location = new System.Drawing.Point(0, 0);
			this.picArrowLeft.Name = "picArrowLeft";
			this.picArrowLeft.Size = new System.Drawing.Size(16, 16);
			this.picArrowLeft.TabIndex = 3;
			this.picArrowLeft.TabStop = false;
			// 
			// picArrowRight
			// 
			this.picArrowRight.Location = new System.Drawing.Point(0, 0);
			this.picArrowRight.Name = "picArrowRight";
			this.picArrowRight.Size = new System.Drawing.Size(16, 16);
			this.picArrowRight.TabIndex = 4;
			this.picArrowRight.TabStop = false;
			// 
			// picArrowBottom
			// 
			this.picArrowBottom.Location = new System.Drawing.Point(0, 0);
			this.picArrowBottom.Name = "picArrowBottom";
			this.picArrowBottom.Size = new System.Drawing.Size(16, 16);
			this.picArrowBottom.TabIndex = 5;
			this.picArrowBottom.TabStop = false;
			// 
			// formSwitch
			// 
			this.ClientSize = new System.Drawing.Size(18, 18);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.labelValue);
			this.Controls.Add(this.picArrowTop);
			this.Controls.Add(this.picArrowLeft);
			this.Controls.Add(this.picArrowRight);
			this.Controls.Add(this.picArrowBottom);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "formSwitch";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "formSwitch";
			this.TopMost = true;
			this.MouseEnter += new System.EventHandler(this.mouseEnter);
			this.MouseLeave += new System.EventHandler(this.mouseLeave);
			((System.ComponentModel.ISupportInitialize)(this.picArrowTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picArrowLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picArrowRight)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.picArrowBottom)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
