/*
 * Shows a live webcam preview inside a panel and returns one still frame to the caller. On Load
 * the camera starts, drawing into the panel's window handle at the panel's size. The capture
 * button stores a bitmap in Image, stops the camera and sets DialogResult to OK, which closes a
 * modal form.
 */
namespace jalvivik.client
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using jalvivik.client.Utils;
    using jalvivik.shared.utils.camera;

    public class CameraForm : Form
    {
        private IContainer components;
        private Panel pnlPreview;
        private Button btnCapture;

        WebCamera wc = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // A form closed without a capture still has the webcam running, so it is closed here too.
            if (disposing && wc != null)
            {
                wc.CloseWebcam();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlPreview = new System.Windows.Forms.Panel();
            this.btnCapture = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pnlPreview
            // 
            this.pnlPreview.Location = new System.Drawing.Point(12, 12);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(362, 329);
            this.pnlPreview.TabIndex = 0;
            // 
            // btnCapture
            // 
            this.btnCapture.Location = new System.Drawing.Point(393, 318);
            this.btnCapture.Name = "btnCapture";
            this.btnCapture.Size = new System.Drawing.Size(75, 23);
            this.btnCapture.TabIndex = 1;
            this.btnCapture.Text = "拍照";
            this.btnCapture.UseVisualStyleBackColor = true;
            this.btnCapture.Click += new System.EventHandler(this.btnCapture_Click);
            // 
            // CameraForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(480, 353);
            this.Controls.Add(this.btnCapture);
            this.Controls.Add(this.pnlPreview);
            this.Name = "CameraForm";
            this.Text = "CameraForm";
            this.Load += new System.EventHandler(this.CameraForm_Load);
            this.ResumeLayout(false);

        }



        public CameraForm()
        {
            InitializeComponent();

        }

        private void CameraForm_Load(object sender, EventArgs e)
        {
            wc = new WebCamera(this.pnlPreview.Handle,pnlPreview.Width,pnlPreview.Height);
            wc.StartWebCam();
        }

        /// <summary>
        /// Stays null until the capture button is clicked, so a form closed any other way leaves it
        /// null.
        /// </summary>
        public Bitmap Image { get; private set; }

        private void btnCapture_Click(object sender, EventArgs e)
        {
            Image = wc.Capture();
            wc.CloseWebcam();
            DialogResult = DialogResult.OK;
        }



    }
}
