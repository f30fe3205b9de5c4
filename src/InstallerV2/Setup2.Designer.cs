namespace Penabled_Installer
{
	public partial class Form1
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnInstall = new System.Windows.Forms.Button();
			this.btnRemove = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnFinish = new System.Windows.Forms.Button();
			this.picTitle = new System.Windows.Forms.PictureBox();
			this.lblInstructionsInstall = new System.Windows.Forms.Label();
			this.lblInstructionsRemove = new System.Windows.Forms.Label();
			this.lblInstallProgress = new System.Windows.Forms.Label();
			this.lblRemoveProgress = new System.Windows.Forms.Label();
			this.lblFinished = new System.Windows.Forms.Label();
			this.timer1 = new System.Timers.Timer();
			this.timerStartInstall = new System.Timers.Timer();
			((System.ComponentModel.ISupportInitialize)(this.picTitle)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.timerStartInstall)).BeginInit();
			this.SuspendLayout();
			// 
			// btnInstall
			// 
			this.btnInstall.Location = new System.Drawing.Point(232, 224);
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.Size = new System.Drawing.Size(75, 23);
			this.btnInstall.TabIndex = 0;
			this.btnInstall.Text = "Install";
			this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
			// 
			// btnRemove
			// 
			this.btnRemove.Location = new System.Drawing.Point(232, 224);
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.Size = new System.Drawing.Size(75, 23);
			this.btnRemove.TabIndex = 1;
			this.btnRemove.Text = "Remove";
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(313, 224);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Location = new System.Drawing.Point(313, 224);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.Size = new System.Drawing.Size(75, 23);
			this.btnFinish.TabIndex = 3;
			this.btnFinish.Text = "Finish";
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// picTitle
			// 
			this.picTitle.Location = new System.Drawing.Point(0, 0);
			this.picTitle.Name = "picTitle";
			this.picTitle.Size = new System.Drawing.Size(400, 60);
			this.picTitle.TabIndex = 4;
			this.picTitle.TabStop = false;
			// 
			// lblInstructionsInstall
			// 
			this.lblInstructionsInstall.Location = new System.Drawing.Point(12, 72);
			this.lblInstructionsInstall.Name = "lblInstructionsInstall";
			this.lblInstructionsInstall.Size = new System.Drawing.Size(376, 64);
			this.lblInstructionsInstall.TabIndex = 5;
			this.lblInstructionsInstall.Text = "Setup will install the Ixnetec Penabled pen driver. Click Install to continue, or Cancel to quit.";
			// 
			// lblInstructionsRemove
			// 
			this.lblInstructionsRemove.Location = new System.Drawing.Point(12, 72);
			this.lblInstructionsRemove.Name = "lblInstructionsRemove";
			this.lblInstructionsRemove.Size = new System.Drawing.Size(376, 64);
			this.lblInstructionsRemove.TabIndex = 6;
			this.lblInstructionsRemove.Text = "Setup will remove the Ixnetec Penabled pen driver. Click Remove to continue, or Cancel to quit.";
			// 
			// lblInstallProgress
			// 
			this.lblInstallProgress.Location = new System.Drawing.Point(12, 148);
			this.lblInstallProgress.Name = "lblInstallProgress";
			this.lblInstallProgress.Size = new System.Drawing.Size(376, 23);
			this.lblInstallProgress.TabIndex = 7;
			this.lblInstallProgress.Text = "Installing the driver, please wait...";
			// 
			// lblRemoveProgress
			// 
			this.lblRemoveProgress.Location = new System.Drawing.Point(12, 148);
			this.lblRemoveProgress.Name = "lblRemoveProgress";
			this.lblRemoveProgress.Size = new System.Drawing.Size(376, 23);
			this.lblRemoveProgress.TabIndex = 8;
			this.lblRemoveProgress.Text = "Removing the driver, please wait...";
			// 
			// lblFinished
			// 
			this.lblFinished.Location = new System.Drawing.Point(12, 148);
			this.lblFinished.Name = "lblFinished";
			this.lblFinished.Size = new System.Drawing.Size(376, 23);
			this.lblFinished.TabIndex = 9;
			this.lblFinished.Text = "Finished. Click Finish to close Setup.";
			this.lblFinished.Visible = false;
			// 
			// timer1
			// 
			this.timer1.Interval = 500;
			this.timer1.SynchronizingObject = this;
			this.timer1.Elapsed += new System.Timers.ElapsedEventHandler(this.timer1_Elapsed);
			// 
			// timerStartInstall
			// 
			this.timerStartInstall.Interval = 1500;
			this.timerStartInstall.SynchronizingObject = this;
			this.timerStartInstall.Elapsed += new System.Timers.ElapsedEventHandler(this.timerStartInstall_Elapsed);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(400, 259);
			this.Controls.Add(this.lblFinished);
			this.Controls.Add(this.lblRemoveProgress);
			this.Controls.Add(this.lblInstallProgress);
			this.Controls.Add(this.lblInstructionsRemove);
			this.Controls.Add(this.lblInstructionsInstall);
			this.Controls.Add(this.picTitle);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRemove);
			this.Controls.Add(this.btnInstall);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Ixnetec Penabled Setup";
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.picTitle)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.timerStartInstall)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
