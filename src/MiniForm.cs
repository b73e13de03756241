/*
 * Always-on-top, borderless mini window that shows upload progress as a bar and a percentage
 * label. The constructor builds the controls, puts the window 10 pixels in from the top-right
 * corner of the primary screen's working area, and binds the panel and title to DragFormHelper.
 * Callers push values through UpdateProgress. The checkbox saves the "don't show next time" choice
 * in user settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using jalvivik.shared.utils.form;

namespace jalvivik.client
{
    /// <summary>
    /// 迷你栏：始终在最前，显示上传进度。
    /// </summary>
    public class MiniForm : Form
    {
        private IContainer components;

        public MiniForm()
        {
            this.InitializeComponent();
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            this.Location = new Point(area.Right - this.Width - 10, area.Top + 10);

            new DragFormHelper().BindControl(this.pnlMain);
            new DragFormHelper().BindControl(this.lblTitle);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlMain = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblPercent = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.chkNotNextShow = new System.Windows.Forms.CheckBox();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMain.Controls.Add(this.lblTitle);
            this.pnlMain.Controls.Add(this.lblPercent);
            this.pnlMain.Controls.Add(this.progressBar);
            this.pnlMain.Controls.Add(this.chkNotNextShow);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(220, 76);
            this.pnlMain.TabIndex = 0;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(6, 5);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(56, 17);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "上传进度";
            // 
            // lblPercent
            // 
            this.lblPercent.Location = new System.Drawing.Point(150, 5);
            this.lblPercent.Name = "lblPercent";
            this.lblPercent.Size = new System.Drawing.Size(60, 17);
            this.lblPercent.TabIndex = 1;
            this.lblPercent.Text = "0%";
            this.lblPercent.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(8, 27);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(202, 16);
            this.progressBar.TabIndex = 2;
            // 
            // chkNotNextShow
            // 
            this.chkNotNextShow.AutoSize = true;
            this.chkNotNextShow.Location = new System.Drawing.Point(8, 48);
            this.chkNotNextShow.Name = "chkNotNextShow";
            this.chkNotNextShow.Size = new System.Drawing.Size(87, 21);
            this.chkNotNextShow.TabIndex = 3;
            this.chkNotNextShow.Text = "下次不显示";
            this.chkNotNextShow.UseVisualStyleBackColor = true;
            this.chkNotNextShow.CheckedChanged += new System.EventHandler(this.chkNotNextShow_CheckedChanged);
            // 
            // MiniForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(220, 76);
            this.Controls.Add(this.pnlMain);
            this.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "MiniForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "上传进度";
            this.TopMost = true;
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
        }

        public void UpdateProgress(int percent)
        {
            // percent must stay within the bar's default range of 0 to 100, or the ProgressBar
            // setter throws before the label changes; 42 shows as "42%".
            this.progressBar.Value = percent;
            this.lblPercent.Text = percent + "%";
        }

        private void chkNotNextShow_CheckedChanged(object sender, EventArgs e)
        {
            // Every toggle is written to the user-scoped setting and saved at once, so the choice
            // outlives the session.
            jalvivik.client.Properties.Settings.Default.MiniFormNotNextShow = this.chkNotNextShow.Checked;
            jalvivik.client.Properties.Settings.Default.Save();
        }

        private Panel pnlMain;
        private Label lblTitle;
        private Label lblPercent;
        private ProgressBar progressBar;
        private CheckBox chkNotNextShow;
    }
}
