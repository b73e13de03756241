/*
 * Login dialog. The name and password go to ClientServiceHelper.Login, and a non-empty sign is
 * stored in GlobalsHelper.Sign before the form closes. A null or empty sign keeps the dialog open
 * with a warning. Registering through RegForm prefills both boxes on OK, so the user only has to
 * press 登录. No path sets DialogResult, so success shows only through Sign being set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using jalvivik.client.Utils;
using jalvivik.shared.ws;

namespace jalvivik.client
{
    public class LoginForm : Form
    {
        private IContainer components;
        private Label label1;
        private Label label2;
        private TextBox txtLoginName;
        private TextBox txtPassword;
        private Button btnLogin;
        private Button btnReg;
        private Button btnCancel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtLoginName = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.btnReg = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(28, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(51, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "登录名:";
            // 
            // txtLoginName
            // 
            this.txtLoginName.Location = new System.Drawing.Point(85, 24);
            this.txtLoginName.MaxLength = 16;
            this.txtLoginName.Name = "txtLoginName";
            this.txtLoginName.Size = new System.Drawing.Size(180, 23);
            this.txtLoginName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(40, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "密码:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(85, 59);
            this.txtPassword.MaxLength = 25;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(180, 23);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(28, 103);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(75, 25);
            this.btnLogin.TabIndex = 4;
            this.btnLogin.Text = "登录(&L)";
            this.btnLogin.UseVisualStyleBackColor = true;
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // btnReg
            // 
            this.btnReg.Location = new System.Drawing.Point(109, 103);
            this.btnReg.Name = "btnReg";
            this.btnReg.Size = new System.Drawing.Size(75, 25);
            this.btnReg.TabIndex = 5;
            this.btnReg.Text = "注册(&R)";
            this.btnReg.UseVisualStyleBackColor = true;
            this.btnReg.Click += new System.EventHandler(this.btnReg_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(190, 103);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // LoginForm
            // 
            this.AcceptButton = this.btnLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(294, 148);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnReg);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtLoginName);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = Program.ApplicationName + " - 登录";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public LoginForm()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            // The boxes cap input at 16 and 25 characters, and their text is passed on without
            // trimming.
            string sign = ClientServiceHelper.Login(txtLoginName.Text, txtPassword.Text);
            if (string.IsNullOrEmpty(sign))
            {
                MessageBox.Show(this, "登录名或密码错误，请重新输入。", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            GlobalsHelper.Sign = sign;
            this.Close();
        }

        private void btnReg_Click(object sender, EventArgs e)
        {
            using (RegForm regForm = new RegForm())
            {
                if (regForm.ShowDialog(this) == DialogResult.OK)
                {
                    // The boxes are filled only when registration returns OK; a cancelled RegForm
                    // leaves the typed values unchanged.
                    txtLoginName.Text = regForm.LoginName;
                    txtPassword.Text = regForm.Password;
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
