/*
 * Dialog that collects a rotation angle, a fill color and a keep-size choice, and turns them into
 * an AForge rotation filter. The caller sets Direction, shows the form, and reads Filter once the
 * result is DialogResult.OK. The entered angle is saved to the application settings, so the next
 * dialog starts with it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AForge.Imaging.Filters;
using jalvivik.client.Utils;

namespace jalvivik.client
{
    public class RotateForm : Form
    {
        private IContainer components;

        public RotateForm()
        {
            this.InitializeComponent();
            this.txtAngle.Text = jalvivik.client.Properties.Settings.Default.RotateAngle;
            // The fill color defaults to 255 for each channel, which is white.
            this.redBox.Text = "255";
            this.greenBox.Text = "255";
            this.blueBox.Text = "255";
        }

        public RotateForm(RotateDirection direction) : this()
        {
            this.Direction = direction;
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
            this.lblRotateName = new System.Windows.Forms.Label();
            this.txtAngle = new System.Windows.Forms.TextBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnYes = new System.Windows.Forms.Button();
            this.chkKeepSize = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.greenBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.redBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.blueBox = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            this.lblRotateName.AutoSize = true;
            this.lblRotateName.Location = new System.Drawing.Point(12, 9);
            this.lblRotateName.Name = "lblRotateName";
            this.lblRotateName.Size = new System.Drawing.Size(76, 17);
            this.lblRotateName.TabIndex = 0;
            this.lblRotateName.Text = "左旋转-角度:";
            this.txtAngle.DataBindings.Add(new System.Windows.Forms.Binding("Text", jalvivik.client.Properties.Settings.Default, "RotateAngle", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.txtAngle.Location = new System.Drawing.Point(85, 6);
            this.txtAngle.Name = "txtAngle";
            this.txtAngle.Size = new System.Drawing.Size(100, 23);
            this.txtAngle.TabIndex = 1;
            this.txtAngle.Text = jalvivik.client.Properties.Settings.Default.RotateAngle;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(254, 97);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnYes.Location = new System.Drawing.Point(164, 97);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 23);
            this.btnYes.TabIndex = 3;
            this.btnYes.Text = "确定";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            this.chkKeepSize.AutoSize = true;
            this.chkKeepSize.Checked = true;
            this.chkKeepSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkKeepSize.Location = new System.Drawing.Point(15, 97);
            this.chkKeepSize.Name = "chkKeepSize";
            this.chkKeepSize.Size = new System.Drawing.Size(99, 21);
            this.chkKeepSize.TabIndex = 4;
            this.chkKeepSize.Text = "保持照片大小";
            this.chkKeepSize.UseVisualStyleBackColor = true;
            this.groupBox1.Controls.Add(this.greenBox);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.redBox);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.blueBox);
            this.groupBox1.Location = new System.Drawing.Point(16, 32);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(228, 54);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "(&F)填充色";
            this.greenBox.Location = new System.Drawing.Point(104, 22);
            this.greenBox.Name = "greenBox";
            this.greenBox.Size = new System.Drawing.Size(42, 23);
            this.greenBox.TabIndex = 3;
            this.label4.Location = new System.Drawing.Point(82, 25);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(24, 15);
            this.label4.TabIndex = 2;
            this.label4.Text = "G:";
            this.redBox.Location = new System.Drawing.Point(30, 22);
            this.redBox.Name = "redBox";
            this.redBox.Size = new System.Drawing.Size(42, 23);
            this.redBox.TabIndex = 1;
            this.label2.Location = new System.Drawing.Point(6, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(24, 15);
            this.label2.TabIndex = 0;
            this.label2.Text = "R:";
            this.label5.Location = new System.Drawing.Point(150, 25);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(24, 15);
            this.label5.TabIndex = 6;
            this.label5.Text = "B:";
            this.blueBox.Location = new System.Drawing.Point(174, 22);
            this.blueBox.Name = "blueBox";
            this.blueBox.Size = new System.Drawing.Size(42, 23);
            this.blueBox.TabIndex = 6;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7f, 17f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(341, 127);
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.chkKeepSize);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtAngle);
            this.Controls.Add(this.lblRotateName);
            this.Font = new System.Drawing.Font("Microsoft YaHei", 9f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "RotateForm";
            this.Text = "旋转参数";
            this.Load += new System.EventHandler(this.RotateForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            try
            {
                // Any parse failure, whether of the angle or of a color box, lands in the catch
                // below and shows the angle message, and the dialog stays open.
                double angle = double.Parse(this.txtAngle.Text);
                // Right rotation negates the angle: entering 30 with RotateDirection.Right gives
                // -30, while Left keeps 30.
                angle = (this.Direction == RotateDirection.Right) ? -angle : angle;
                int index = 1;
                // index is fixed at 1, so RotateBilinear is the filter that gets built.
                switch (index)
                {
                    case 0:
                        this.filter = new RotateNearestNeighbor(angle);
                        break;

                    case 1:
                        this.filter = new RotateBilinear(angle);
                        break;

                    case 2:
                        this.filter = new RotateBicubic(angle);
                        break;
                }
                // The angle is saved before the color boxes are parsed, so it is kept even when a
                // color value then fails to parse.
                jalvivik.client.Properties.Settings.Default.RotateAngle = this.txtAngle.Text;
                jalvivik.client.Properties.Settings.Default.Save();
                // byte.Parse accepts 0 to 255; a value such as 256, or any non-numeric text,
                // fails.
                this.filter.FillColor = Color.FromArgb(byte.Parse(this.redBox.Text), byte.Parse(this.greenBox.Text), byte.Parse(this.blueBox.Text));
                this.filter.KeepSize = this.chkKeepSize.Checked;
                this.DialogResult = DialogResult.OK;
                base.Close();
            }
            catch (Exception)
            {
                MessageBox.Show(this, "输入的角度不正确。", "编辑照片", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void RotateForm_Load(object sender, EventArgs e)
        {
            // Sets the label text for Left or Right; any other value leaves the designer's text in
            // place.
            switch (this.Direction)
            {
                case RotateDirection.Left:
                    this.lblRotateName.Text = "左旋转-角度:";
                    return;

                case RotateDirection.Right:
                    this.lblRotateName.Text = "右旋转-角度:";
                    return;
            }
        }

        public RotateDirection Direction { get; set; }

        /// <summary>
        /// Set by btnYes_Click, so read it after the dialog returns OK.
        /// </summary>
        public AForge.Imaging.Filters.IFilter Filter
        {
            get
            {
                return this.filter;
            }
        }

        private Label lblRotateName;
        private TextBox txtAngle;
        private Button btnCancel;
        private Button btnYes;
        private CheckBox chkKeepSize;
        private GroupBox groupBox1;
        private TextBox greenBox;
        private Label label4;
        private TextBox redBox;
        private Label label2;
        private Label label5;
        private TextBox blueBox;
        private FilterRotate filter;
    }
}
