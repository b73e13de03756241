/*
 * A borderless WinForms registration dialog collects a customer's photo store, login, password and
 * contact details and sends them through GlobalsHelper. Four drop-down lists cascade: province,
 * state, county and store. Each selection rebinds the lists below it, and the store selection sets
 * DevelopStoreId. On submit, ValidateChildren runs the per-field Validating handlers,
 * ValidateClient then checks rules across fields, and only after both pass does RegCustomer build
 * a one-row DataTable and submit it. Messages appear in lblMessage, and on success the form's
 * DialogResult becomes OK so the caller can read LoginName and Password.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using jalvivik.client.controls.ui;
using jalvivik.client.Utils;
using jalvivik.shared.utils.form;
using jalvivik.shared.utils;


namespace jalvivik.client
{
    public class RegForm : AsyncBaseDialog
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.GroupBox groupBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 自动生成的内容
        private Label lblMessage;
        private TextBox txtConfirmPassword;
        private TextBox txtPassword;
        private TextBox txtUsername;
        private TextBox txtLoginName;
        private ComboBox cmbDevStore;
        private ComboBox cmbCounty;
        private ComboBox cmbState;
        private ComboBox cmbProvince;
        private Label label12;
        private Label label11;
        private Label label10;
        private Label label9;
        private Label label8;
        private Label label7;
        private Label label6;
        private Label label5;
        private Label label4;
        private Label label3;
        private Label label2;
        private Label label1;
        private TextBox txtPhone;
        private TextBox txtQQ;
        private TextBox txtMSN;
        private TextBox txtMail;
        private Button btnCancel;
        private Button btnSubmit;
        private TextBox txtAddress;
        private TextBox txtMobile;
        private RadioButton rbFemale;
        private RadioButton rbMale;
        #endregion 自动生成的内容


        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            pnlMain = new Panel();
            lblMessage = new Label();
            textBox1 = new TextBox();
            btnCancel = new Button();
            btnSubmit = new Button();
            groupBox1 = new GroupBox();
            rbFemale = new RadioButton();
            rbMale = new RadioButton();
            txtAddress = new TextBox();
            txtMobile = new TextBox();
            txtPhone = new TextBox();
            txtQQ = new TextBox();
            txtMSN = new TextBox();
            txtMail = new TextBox();
            txtConfirmPassword = new TextBox();
            txtPassword = new TextBox();
            txtUsername = new TextBox();
            txtLoginName = new TextBox();
            cmbDevStore = new ComboBox();
            cmbCounty = new ComboBox();
            cmbState = new ComboBox();
            cmbProvince = new ComboBox();
            label12 = new Label();
            label11 = new Label();
            label10 = new Label();
            label9 = new Label();
            label8 = new Label();
            label7 = new Label();
            label6 = new Label();
            label5 = new Label();
            label4 = new Label();
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            pnlHeader = new Panel();
            lblCaption = new Label();
            pnlMain.SuspendLayout();
            groupBox1.SuspendLayout();
            pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            pnlMain.BackgroundImage = global::jalvivik.client.Properties.Resources.reg_bk;
            pnlMain.Controls.Add(lblMessage);
            pnlMain.Controls.Add(textBox1);
            pnlMain.Controls.Add(btnCancel);
            pnlMain.Controls.Add(btnSubmit);
            pnlMain.Controls.Add(groupBox1);
            pnlMain.Controls.Add(pnlHeader);
            pnlMain.Dock = DockStyle.Fill;
            pnlMain.Location = new Point(0, 0);
            pnlMain.Name = "pnlMain";
            pnlMain.Size = new Size(568, 459);
            pnlMain.TabIndex = 0;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.BackColor = Color.Transparent;
            lblMessage.Font = new Font("微软雅黑", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            lblMessage.ForeColor = Color.Red;
            lblMessage.Location = new Point(11, 427);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(71, 19);
            lblMessage.TabIndex = 5;
            lblMessage.Text = "[Message]";
            // 
            // textBox1
            // 
            textBox1.BackColor = SystemColors.Info;
            textBox1.BorderStyle = BorderStyle.FixedSingle;
            textBox1.Font = new Font("微软雅黑", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            textBox1.Location = new Point(13, 36);
            textBox1.Multiline = true;
            textBox1.Name = "textBox1";
            textBox1.ReadOnly = true;
            textBox1.Size = new Size(543, 88);
            textBox1.TabIndex = 999;
            textBox1.TabStop = false;
            textBox1.Text = "说明:\r\n1．请填入详细的真实的资料，以便在送货、联系、充值时发生意外。\r\n2．请保证送货地址、电话可以直接联系上收货人。\r\n3．E-mail是接受：密码、卡号、金额确认信息的。尽量填写支付宝邮箱。";
            // 
            // btnCancel
            // 
            btnCancel.CausesValidation = false;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(481, 427);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = "取消(&C)";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // btnSubmit
            // 
            btnSubmit.Location = new Point(385, 427);
            btnSubmit.Name = "btnSubmit";
            btnSubmit.Size = new Size(75, 23);
            btnSubmit.TabIndex = 3;
            btnSubmit.Text = "提交(&S)";
            btnSubmit.UseVisualStyleBackColor = true;
            btnSubmit.Click += new EventHandler(btnSubmit_Click);
            // 
            // groupBox1
            // 
            groupBox1.BackColor = Color.Transparent;
            groupBox1.Controls.Add(rbFemale);
            groupBox1.Controls.Add(rbMale);
            groupBox1.Controls.Add(txtAddress);
            groupBox1.Controls.Add(txtMobile);
            groupBox1.Controls.Add(txtPhone);
            groupBox1.Controls.Add(txtQQ);
            groupBox1.Controls.Add(txtMSN);
            groupBox1.Controls.Add(txtMail);
            groupBox1.Controls.Add(txtConfirmPassword);
            groupBox1.Controls.Add(txtPassword);
            groupBox1.Controls.Add(txtUsername);
            groupBox1.Controls.Add(txtLoginName);
            groupBox1.Controls.Add(cmbDevStore);
            groupBox1.Controls.Add(cmbCounty);
            groupBox1.Controls.Add(cmbState);
            groupBox1.Controls.Add(cmbProvince);
            groupBox1.Controls.Add(label12);
            groupBox1.Controls.Add(label11);
            groupBox1.Controls.Add(label10);
            groupBox1.Controls.Add(label9);
            groupBox1.Controls.Add(label8);
            groupBox1.Controls.Add(label7);
            groupBox1.Controls.Add(label6);
            groupBox1.Controls.Add(label5);
            groupBox1.Controls.Add(label4);
            groupBox1.Controls.Add(label3);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(label1);
            groupBox1.Font = new Font("微软雅黑", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            groupBox1.Location = new Point(13, 123);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(543, 300);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "信息";
            // 
            // rbFemale
            // 
            rbFemale.AutoSize = true;
            rbFemale.Location = new Point(429, 200);
            rbFemale.Name = "rbFemale";
            rbFemale.Size = new Size(40, 23);
            rbFemale.TabIndex = 27;
            rbFemale.Text = "女";
            rbFemale.UseVisualStyleBackColor = true;
            // 
            // rbMale
            // 
            rbMale.AutoSize = true;
            rbMale.Checked = true;
            rbMale.Location = new Point(368, 200);
            rbMale.Name = "rbMale";
            rbMale.Size = new Size(40, 23);
            rbMale.TabIndex = 26;
            rbMale.TabStop = true;
            rbMale.Text = "男";
            rbMale.UseVisualStyleBackColor = true;
            // 
            // txtAddress
            // 
            txtAddress.Location = new Point(89, 268);
            txtAddress.MaxLength = 50;
            txtAddress.Name = "txtAddress";
            txtAddress.Size = new Size(417, 25);
            txtAddress.TabIndex = 25;
            txtAddress.Validating += new CancelEventHandler(txtAddress_Validating);
            // 
            // txtMobile
            // 
            txtMobile.Location = new Point(368, 232);
            txtMobile.MaxLength = 12;
            txtMobile.Name = "txtMobile";
            txtMobile.Size = new Size(138, 25);
            txtMobile.TabIndex = 24;
            txtMobile.Validating += new CancelEventHandler(txtMobile_Validating);
            // 
            // txtPhone
            // 
            txtPhone.Location = new Point(89, 232);
            txtPhone.MaxLength = 25;
            txtPhone.Name = "txtPhone";
            txtPhone.Size = new Size(138, 25);
            txtPhone.TabIndex = 23;
            txtPhone.Validating += new CancelEventHandler(txtPhone_Validating);
            // 
            // txtQQ
            // 
            txtQQ.Location = new Point(89, 197);
            txtQQ.MaxLength = 25;
            txtQQ.Name = "txtQQ";
            txtQQ.Size = new Size(138, 25);
            txtQQ.TabIndex = 22;
            txtQQ.Validating += new CancelEventHandler(txtQQ_Validating);
            // 
            // txtMSN
            // 
            txtMSN.Location = new Point(368, 164);
            txtMSN.MaxLength = 45;
            txtMSN.Name = "txtMSN";
            txtMSN.Size = new Size(138, 25);
            txtMSN.TabIndex = 21;
            txtMSN.Validating += new CancelEventHandler(txtMSN_Validating);
            // 
            // txtMail
            // 
            txtMail.Location = new Point(89, 161);
            txtMail.MaxLength = 45;
            txtMail.Name = "txtMail";
            txtMail.Size = new Size(138, 25);
            txtMail.TabIndex = 20;
            txtMail.Validating += new CancelEventHandler(txtMail_Validating);
            // 
            // txtConfirmPassword
            // 
            txtConfirmPassword.Location = new Point(368, 129);
            txtConfirmPassword.MaxLength = 25;
            txtConfirmPassword.Name = "txtConfirmPassword";
            txtConfirmPassword.Size = new Size(138, 25);
            txtConfirmPassword.TabIndex = 19;
            txtConfirmPassword.UseSystemPasswordChar = true;
            txtConfirmPassword.Validating += new CancelEventHandler(txtConfirmPassword_Validating);
            // 
            // txtPassword
            // 
            txtPassword.Location = new Point(89, 126);
            txtPassword.MaxLength = 25;
            txtPassword.Name = "txtPassword";
            txtPassword.Size = new Size(138, 25);
            txtPassword.TabIndex = 18;
            txtPassword.UseSystemPasswordChar = true;
            txtPassword.Validating += new CancelEventHandler(txtPassword_Validating);
            // 
            // txtUsername
            // 
            txtUsername.ImeMode = ImeMode.On;
            txtUsername.Location = new Point(368, 93);
            txtUsername.MaxLength = 16;
            txtUsername.Name = "txtUsername";
            txtUsername.Size = new Size(138, 25);
            txtUsername.TabIndex = 17;
            // 
            // txtLoginName
            // 
            txtLoginName.Location = new Point(89, 92);
            txtLoginName.MaxLength = 16;
            txtLoginName.Name = "txtLoginName";
            txtLoginName.Size = new Size(138, 25);
            txtLoginName.TabIndex = 16;
            txtLoginName.Validating += new CancelEventHandler(txtLoginName_Validating);
            // 
            // cmbDevStore
            // 
            cmbDevStore.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbDevStore.FormattingEnabled = true;
            cmbDevStore.Location = new Point(89, 52);
            cmbDevStore.Name = "cmbDevStore";
            cmbDevStore.Size = new Size(417, 27);
            cmbDevStore.TabIndex = 15;
            cmbDevStore.SelectedIndexChanged += new EventHandler(cmbDevStore_SelectedIndexChanged);
            // 
            // cmbCounty
            // 
            cmbCounty.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbCounty.FormattingEnabled = true;
            cmbCounty.Location = new Point(385, 18);
            cmbCounty.Name = "cmbCounty";
            cmbCounty.Size = new Size(121, 27);
            cmbCounty.TabIndex = 14;
            cmbCounty.SelectedIndexChanged += new EventHandler(cmbCounty_SelectedIndexChanged);
            // 
            // cmbState
            // 
            cmbState.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbState.FormattingEnabled = true;
            cmbState.Location = new Point(236, 18);
            cmbState.Name = "cmbState";
            cmbState.Size = new Size(136, 27);
            cmbState.TabIndex = 13;
            cmbState.SelectedIndexChanged += new EventHandler(cmbState_SelectedIndexChanged);
            // 
            // cmbProvince
            // 
            cmbProvince.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbProvince.FormattingEnabled = true;
            cmbProvince.Location = new Point(89, 18);
            cmbProvince.Name = "cmbProvince";
            cmbProvince.Size = new Size(134, 27);
            cmbProvince.TabIndex = 12;
            cmbProvince.SelectedIndexChanged += new EventHandler(cmbProvince_SelectedIndexChanged);
            // 
            // label12
            // 
            label12.AutoSize = true;
            label12.Location = new Point(29, 270);
            label12.Name = "label12";
            label12.Size = new Size(44, 19);
            label12.TabIndex = 11;
            label12.Text = "地址*:";
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Location = new Point(312, 235);
            label11.Name = "label11";
            label11.Size = new Size(44, 19);
            label11.TabIndex = 10;
            label11.Text = "手机*:";
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(34, 235);
            label10.Name = "label10";
            label10.Size = new Size(38, 19);
            label10.TabIndex = 9;
            label10.Text = "电话:";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(311, 201);
            label9.Name = "label9";
            label9.Size = new Size(38, 19);
            label9.TabIndex = 8;
            label9.Text = "性别:";
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(304, 167);
            label8.Name = "label8";
            label8.Size = new Size(44, 19);
            label8.TabIndex = 7;
            label8.Text = "MSN:";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(38, 201);
            label7.Name = "label7";
            label7.Size = new Size(34, 19);
            label7.TabIndex = 6;
            label7.Text = "QQ:";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(10, 165);
            label6.Name = "label6";
            label6.Size = new Size(64, 19);
            label6.TabIndex = 5;
            label6.Text = "电子邮件:";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(285, 130);
            label5.Name = "label5";
            label5.Size = new Size(70, 19);
            label5.TabIndex = 4;
            label5.Text = "确认密码*:";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(36, 128);
            label4.Name = "label4";
            label4.Size = new Size(44, 19);
            label4.TabIndex = 3;
            label4.Text = "密码*:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(307, 94);
            label3.Name = "label3";
            label3.Size = new Size(44, 19);
            label3.TabIndex = 2;
            label3.Text = "姓名*:";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(21, 93);
            label2.Name = "label2";
            label2.Size = new Size(57, 19);
            label2.TabIndex = 1;
            label2.Text = "登录名*:";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(6, 21);
            label1.Name = "label1";
            label1.Size = new Size(77, 19);
            label1.TabIndex = 0;
            label1.Text = "选择冲印店:";
            // 
            // pnlHeader
            // 
            pnlHeader.BackColor = Color.Transparent;
            pnlHeader.Controls.Add(lblCaption);
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Location = new Point(0, 0);
            pnlHeader.Name = "pnlHeader";
            pnlHeader.Size = new Size(568, 30);
            pnlHeader.TabIndex = 0;
            // 
            // lblCaption
            // 
            lblCaption.AutoSize = true;
            lblCaption.Font = new Font("微软雅黑", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(134)));
            lblCaption.ForeColor = Color.White;
            lblCaption.Location = new Point(5, 4);
            lblCaption.Name = "lblCaption";
            lblCaption.Size = new Size(74, 19);
            lblCaption.TabIndex = 0;
            lblCaption.Text = "新用户注册";
            // 
            // RegForm
            // 
            AutoScaleDimensions = new SizeF(6F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(568, 459);
            ControlBox = false;
            Controls.Add(pnlMain);
            FormBorderStyle = FormBorderStyle.None;
            Name = "RegForm";
            Text = "新用户注册";
            Load += new EventHandler(RegForm_Load);
            pnlMain.ResumeLayout(false);
            pnlMain.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            pnlHeader.ResumeLayout(false);
            pnlHeader.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Backing store for ValidMessage; it only changes through that property.
        /// </summary>
        private string _msg = string.Empty;
        /// <summary>
        /// The setter copies each message onto lblMessage, but several methods write
        /// lblMessage.Text directly, so this getter can return a value that is no longer on screen.
        /// </summary>
        private string ValidMessage
        {
            get
            {
                return _msg;
            }
            set
            {
                _msg = value;
                lblMessage.Text = value;
            }
        }

        public RegForm()
        {
            InitializeComponent();
            // Clears the "[Message]" placeholder text set by the designer.
            lblMessage.Text = string.Empty;

            this.SetStyle(ControlStyles.UserPaint, true);
            //缓冲变量,消除闪烁问题
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);

            // The form has no border or control box, so the helper is attached to the header panel
            // and its caption label.
            new DragFormHelper().BindControl(pnlHeader);
            new DragFormHelper().BindControl(lblCaption);

            // Must follow InitializeComponent, because the bind methods read the combo boxes it
            // creates.
            InitControls();
        }

        /// <summary>
        /// Reads the live text box value; it is meaningful once the dialog has ended with OK after
        /// a successful registration.
        /// </summary>
        public string LoginName
        {
            get
            {
                return txtLoginName.Text;
            }
        }
        public string Password
        {
            get
            {
                return txtPassword.Text;
            }
        }

        #region 内部处理

        /// <summary>
        /// Guid.Empty while no store is selected; only cmbDevStore_SelectedIndexChanged assigns it,
        /// and RegCustomer sends it as the row's DevelopStoreId.
        /// </summary>
        private Guid DevelopStoreId;

        /// <summary>
        /// Order matters: each bind method reads the current selection of the list filled just
        /// before it.
        /// </summary>
        private void InitControls()
        {
            BindProvinces();
            BindStates();
            BindCounties();
            BindDevStores();
        }
        private void BindProvinces()
        {
            DataView list = GlobalsHelper.GetCustomerRegProvinces();
            cmbProvince.DataSource = list;
            cmbProvince.DisplayMember = "ProvinceName";
        }
        private void BindStates()
        {
            // If no province is selected, for example because the list is empty, the state list
            // keeps whatever it was bound to before.
            DataRowView li = cmbProvince.SelectedItem as DataRowView;
            if (li != null)
            {
                string proCode = Convert.ToString(li["ProvinceCode"]);
                cmbState.DataSource = GlobalsHelper.GetCustomerRegStates(proCode);
                cmbState.DisplayMember = "StateName";
            }
        }
        private void BindCounties()
        {
            DataRowView li = cmbState.SelectedItem as DataRowView;
            if (li != null)
            {
                string stuCode = Convert.ToString(li["StateCode"]);
                cmbCounty.DataSource = GlobalsHelper.GetCustomerRegCounties(stuCode);
                cmbCounty.DisplayMember = "CountyName";
            }
        }
        private void BindDevStores()
        {
            DataRowView li = cmbCounty.SelectedItem as DataRowView;
            if (li != null)
            {
                string couCode = Convert.ToString(li["CountyCode"]);
                cmbDevStore.DataSource = GlobalsHelper.GetCustomerRegStores(couCode);
                cmbDevStore.DisplayMember = "DevelopStoreName";

                // Called directly so DevelopStoreId follows the store now selected in the newly
                // bound list, not the one from the previous county.
                cmbDevStore_SelectedIndexChanged(cmbDevStore, EventArgs.Empty);
            }
        }
        private void RegForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// ValidateChildren raises every field's Validating handler. The &amp;&amp; means
        /// ValidateClient runs only when all of them pass, so the message shown comes from the
        /// first failing layer.
        /// </summary>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            ValidMessage = string.Empty;
            if (this.ValidateChildren() && this.ValidateClient())
            {
                lblMessage.Text = "开始注册...请稍候";

                // Both buttons stay disabled after a successful registration; RegCustomer
                // re-enables them only when the server returns an error.
                btnSubmit.Enabled = false;
                btnCancel.Enabled = false;

                RegCustomer();
            }
            else
            {
                btnSubmit.Enabled = true;
                btnCancel.Enabled = true;
            }
        }
        private void RegCustomer()
        {
            // The returned table supplies the schema, so the column names assigned below must
            // exist in it.
            DataTable tabRegInfo = GlobalsHelper.GetCustomerRegInfoTable(CustomerRegInfo.NewCustomer);

            DataRow row = tabRegInfo.NewRow();

            row["DevelopStoreId"] = this.DevelopStoreId;
            row["LoginName"] = txtLoginName.Text;
            row["Name"] = txtUsername.Text;
            row["Password"] = txtPassword.Text;
            // Gender is stored as 0 for male and 1 for female; male is checked by default in the
            // designer.
            row["Gender"] = rbMale.Checked ? 0 : 1;
            row["Phone"] = txtPhone.Text;
            row["Mobile"] = txtMobile.Text;
            row["Email"] = txtMail.Text;
            row["QQ"] = txtQQ.Text;
            row["MSN"] = txtMSN.Text;
            row["Address"] = txtAddress.Text;
            tabRegInfo.Rows.Add(row);

            // A null or empty return means success; any other text is an error message and is
            // shown with a leading "*".
            string rtn = GlobalsHelper.RegCustomer(tabRegInfo);

            if (!string.IsNullOrEmpty(rtn))
            {
                lblMessage.Text = "*" + rtn;
                btnCancel.Enabled = true;
                btnSubmit.Enabled = true;
            }
            else
            {
                lblMessage.Text = "注册成功，请使用用户名登录";
                if (DialogResult.OK == MessageBox.Show(this, "注册成功，请使用用户名登录。", "新用户注册", MessageBoxButtons.OK, MessageBoxIcon.Information))
                {
                    this.DialogResult = DialogResult.OK;
                }
            }
        }

        #endregion 内部处理 end

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, so only one message is shown.
        /// For example, an empty name together with mismatched passwords reports only the missing
        /// name.
        /// </summary>
        private bool ValidateClient()
        {
            bool valid = true;
            this.ValidMessage = string.Empty;
            // A store must be selected; SelectedIndex is -1 when the store list is empty.
            if (cmbDevStore.SelectedIndex == -1)
            {
                valid = false;
                this.ValidMessage = "必须选择冲印店";
            }
            else if (string.IsNullOrEmpty(txtUsername.Text.Trim()))
            {
                valid = false;
                this.ValidMessage = "姓名必填";
            }
            else if (!string.Equals(txtPassword.Text, txtConfirmPassword.Text))
            {
                valid = false;
                this.ValidMessage = "密码与确认密码不一致";
            }
            else if (string.IsNullOrEmpty(txtPhone.Text) && string.IsNullOrEmpty(txtMobile.Text))
            {
                valid = false;
                this.ValidMessage = "电话手机必选一个填写, 以便及时联系";
            }
            return valid;
        }

        #region 事件处理


        /// <summary>
        /// A province change invalidates every list below it, so states, counties and stores are
        /// rebound in that order.
        /// </summary>
        private void cmbProvince_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindStates();
            BindCounties();
            BindDevStores();
        }

        private void cmbState_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindCounties();
            BindDevStores();
        }

        private void cmbCounty_SelectedIndexChanged(object sender, EventArgs e)
        {
            BindDevStores();
        }

        private void cmbDevStore_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reset first, so that with no selected item the id stays Guid.Empty instead of
            // keeping the previous store's id.
            DevelopStoreId = Guid.Empty;
            DataRowView li = cmbDevStore.SelectedItem as DataRowView;
            if (li != null)
            {
                // The column value is converted to a string and parsed as a Guid.
                DevelopStoreId = new Guid(Convert.ToString(li["DevelopStoreId"]));
            }
        }

        /// <summary>
        /// Setting e.Cancel keeps focus in the field and makes ValidateChildren return false. The
        /// pattern is the same in the handlers below: clear the label, then set ValidMessage only
        /// on failure.
        /// </summary>
        private void txtLoginName_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string loginName = txtLoginName.Text;
            if (!ValidHelper.IsWellLoginName(loginName))
            {
                this.ValidMessage = "无效登录名,应只包行a~z,A-Z,0-9及中文";
                e.Cancel = true;
                txtLoginName.Focus();
            }
        }
        private void txtPassword_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string pass = txtPassword.Text;
            
            // The length check applies in addition to the helper, so a five-character password
            // fails even if IsWellPassword accepts it.
            if (!ValidHelper.IsWellPassword(pass) || pass.Length < 6)
            {
                e.Cancel = true;
                this.ValidMessage = "密码至少6位,应含字母、数字、非字母字符等";
            }
        }
        private void txtConfirmPassword_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string pass = txtPassword.Text;
            // The comparison is skipped while the password is empty. ValidateClient still compares
            // the two fields exactly at submit time.
            if (pass.Length > 0 && !string.Equals(pass, txtConfirmPassword.Text))
            {
                e.Cancel = true;
                this.ValidMessage = "确认密码与密码不一致";
            }
        }

        private void txtMail_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string mail = txtMail.Text;
            // E-mail is optional: an empty box passes, and only non-empty text is checked by
            // IsEmail.
            if (!string.IsNullOrEmpty(mail) && !ValidHelper.IsEmail(mail))
            {
                e.Cancel = true;
                this.ValidMessage = "电子邮件可选,格式如:someone@mail.example";
            }
        }

        private void txtMSN_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string msn = txtMSN.Text;
            // The MSN field is checked with the same e-mail format test, and an empty box passes.
            if (!string.IsNullOrEmpty(msn) && !ValidHelper.IsEmail(msn))
            {
                e.Cancel = true;
                this.ValidMessage = "MSN可选,应填:@hotmail.com或则@live.com等电子邮件地址";
            }
        }

        private void txtQQ_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string qq = txtQQ.Text;
            // Optional field: the format check runs only on non-empty text.
            if (!string.IsNullOrEmpty(qq) && !ValidHelper.IsQQ(qq))
            {
                e.Cancel = true;
                this.ValidMessage = "QQ可选,应填不多于11位的数字串";
            }
        }

        private void txtPhone_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string phone = txtPhone.Text;
            // Optional on its own; ValidateClient requires either this field or the mobile field.
            if (!string.IsNullOrEmpty(phone) && !ValidHelper.IsPhone(phone))
            {
                e.Cancel = true;
                this.ValidMessage = "电话, 区号及分机号使用“-”区隔 格式如:010-12345678-123";
            }
        }

        private void txtMobile_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lblMessage.Text = string.Empty;
            string mobile = txtMobile.Text;
            // Optional on its own, but the other half of the phone-or-mobile rule in
            // ValidateClient.
            if (!string.IsNullOrEmpty(mobile) && !ValidHelper.IsMobile(mobile))
            {
                e.Cancel = true;
                this.ValidMessage = "手机, 必须为11位数字串, 格式如:13800000000";
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one does not clear lblMessage first. The text is trimmed
        /// before the check, so "  ab  " becomes "ab" and fails the four-character minimum.
        /// </summary>
        private void txtAddress_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            string address = txtAddress.Text.Trim();
            if (string.IsNullOrEmpty(address) || address.Length < 4)
            {
                e.Cancel = true;
                this.ValidMessage = "地址必填, 填写详细地址，以便快递发货";
            }
        }

        /// <summary>
        /// btnCancel has CausesValidation set to false, so cancelling does not trigger the field
        /// validators first.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion


    }
}
