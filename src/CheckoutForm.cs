/*
 * Shows the order terms checked against the current print amount and lets the user pick a delivery
 * mode and edit the consignee before confirming. On Load one DataSet is fetched, and everything
 * shown comes from it: the consignee boxes, the balance and credit, and the mode list. Binding the
 * mode list selects its first mode and raises SelectedIndexChanged, which adds that mode's freight
 * to the print amount. 确定 copies the selected mode and the edited consignee into SendingMode and
 * ConsigneeInfo and closes with OK. Callers read those two properties only after that result.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using jalvivik.client.Manager;
using jalvivik.client.Model;
using jalvivik.client.Utils;

namespace jalvivik.client
{
    /// <summary>
    /// 结算：选择配送方式，核对收货人，查看余额与订单总额。
    /// </summary>
    public class CheckoutForm : Form
    {
        private IContainer components;

        private PhotoManager photoManager;

        /// <summary>
        /// The form only reads DevelopExpend from photoManager; it sends that amount for
        /// verification and uses it as the base of the total.
        /// </summary>
        public CheckoutForm(PhotoManager photoManager)
        {
            this.InitializeComponent();
            this.photoManager = photoManager;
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
            this.label1 = new System.Windows.Forms.Label();
            this.cmbSendingMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.lblPayment = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtConsignee = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtAddress = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.txtPhone = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.lblDevelopExpend = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.lblTotal = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lblBalance = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.lblDeferPayCredit = new System.Windows.Forms.Label();
            this.btnYes = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(63, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "配送方式:";
            // 
            // cmbSendingMode
            // 
            this.cmbSendingMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSendingMode.Location = new System.Drawing.Point(81, 12);
            this.cmbSendingMode.Name = "cmbSendingMode";
            this.cmbSendingMode.Size = new System.Drawing.Size(150, 25);
            this.cmbSendingMode.TabIndex = 1;
            this.cmbSendingMode.SelectedIndexChanged += new System.EventHandler(this.cmbSendingMode_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(245, 15);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "运费:";
            // 
            // lblPayment
            // 
            this.lblPayment.AutoSize = true;
            this.lblPayment.Location = new System.Drawing.Point(290, 15);
            this.lblPayment.Name = "lblPayment";
            this.lblPayment.Size = new System.Drawing.Size(32, 17);
            this.lblPayment.TabIndex = 3;
            this.lblPayment.Text = "0.00";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.txtConsignee);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.txtAddress);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.txtPhone);
            this.groupBox1.Location = new System.Drawing.Point(12, 45);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(360, 115);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "收货人信息";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 25);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(51, 17);
            this.label3.TabIndex = 0;
            this.label3.Text = "收货人:";
            // 
            // txtConsignee
            // 
            this.txtConsignee.Location = new System.Drawing.Point(69, 22);
            this.txtConsignee.Name = "txtConsignee";
            this.txtConsignee.Size = new System.Drawing.Size(150, 23);
            this.txtConsignee.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(24, 54);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(39, 17);
            this.label4.TabIndex = 2;
            this.label4.Text = "地址:";
            // 
            // txtAddress
            // 
            this.txtAddress.Location = new System.Drawing.Point(69, 51);
            this.txtAddress.Name = "txtAddress";
            this.txtAddress.Size = new System.Drawing.Size(275, 23);
            this.txtAddress.TabIndex = 3;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(24, 83);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(39, 17);
            this.label5.TabIndex = 4;
            this.label5.Text = "电话:";
            // 
            // txtPhone
            // 
            this.txtPhone.Location = new System.Drawing.Point(69, 80);
            this.txtPhone.Name = "txtPhone";
            this.txtPhone.Size = new System.Drawing.Size(150, 23);
            this.txtPhone.TabIndex = 5;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(12, 172);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(63, 17);
            this.label6.TabIndex = 5;
            this.label6.Text = "冲印金额:";
            // 
            // lblDevelopExpend
            // 
            this.lblDevelopExpend.AutoSize = true;
            this.lblDevelopExpend.Location = new System.Drawing.Point(81, 172);
            this.lblDevelopExpend.Name = "lblDevelopExpend";
            this.lblDevelopExpend.Size = new System.Drawing.Size(32, 17);
            this.lblDevelopExpend.TabIndex = 6;
            this.lblDevelopExpend.Text = "0.00";
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(191, 172);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(63, 17);
            this.label7.TabIndex = 7;
            this.label7.Text = "订单总额:";
            // 
            // lblTotal
            // 
            this.lblTotal.AutoSize = true;
            this.lblTotal.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblTotal.ForeColor = System.Drawing.Color.Red;
            this.lblTotal.Location = new System.Drawing.Point(260, 172);
            this.lblTotal.Name = "lblTotal";
            this.lblTotal.Size = new System.Drawing.Size(32, 17);
            this.lblTotal.TabIndex = 8;
            this.lblTotal.Text = "0.00";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(12, 198);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(63, 17);
            this.label8.TabIndex = 9;
            this.label8.Text = "账户余额:";
            // 
            // lblBalance
            // 
            this.lblBalance.AutoSize = true;
            this.lblBalance.Location = new System.Drawing.Point(81, 198);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(32, 17);
            this.lblBalance.TabIndex = 10;
            this.lblBalance.Text = "0.00";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(191, 198);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(63, 17);
            this.label9.TabIndex = 11;
            this.label9.Text = "信用额度:";
            // 
            // lblDeferPayCredit
            // 
            this.lblDeferPayCredit.AutoSize = true;
            this.lblDeferPayCredit.Location = new System.Drawing.Point(260, 198);
            this.lblDeferPayCredit.Name = "lblDeferPayCredit";
            this.lblDeferPayCredit.Size = new System.Drawing.Size(15, 17);
            this.lblDeferPayCredit.TabIndex = 12;
            this.lblDeferPayCredit.Text = "0";
            // 
            // btnYes
            // 
            this.btnYes.Location = new System.Drawing.Point(206, 230);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new System.Drawing.Size(75, 27);
            this.btnYes.TabIndex = 13;
            this.btnYes.Text = "确定";
            this.btnYes.UseVisualStyleBackColor = true;
            this.btnYes.Click += new System.EventHandler(this.btnYes_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(297, 230);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 27);
            this.btnCancel.TabIndex = 14;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // CheckoutForm
            // 
            this.AcceptButton = this.btnYes;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(384, 269);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbSendingMode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblPayment);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.lblDevelopExpend);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.lblTotal);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.lblBalance);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.lblDeferPayCredit);
            this.Controls.Add(this.btnYes);
            this.Controls.Add(this.btnCancel);
            this.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CheckoutForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "结算";
            this.Load += new System.EventHandler(this.CheckoutForm_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void CheckoutForm_Load(object sender, EventArgs e)
        {
            DataSet orderTermsDataSet = GlobalsHelper.VerifyOrderTerms(this.photoManager.DevelopExpend);

            // Only the first consignee row is used. Convert.ToString turns a DBNull field into an
            // empty string, so a missing value shows as an empty box.
            DataRow consignee = GlobalsHelper.GetConsigneeTable(orderTermsDataSet).Rows[0];
            this.txtConsignee.Text = Convert.ToString(consignee["Consignee"]);
            this.txtAddress.Text = Convert.ToString(consignee["Address"]);
            this.txtPhone.Text = Convert.ToString(consignee["Phone"]);

            CustomerTerm term = GlobalsHelper.GetCustomerTerm(orderTermsDataSet);
            this.lblBalance.Text = term.Balance.ToString("F2");
            this.lblDeferPayCredit.Text = term.DeferPayCredit.ToString();

            this.lblDevelopExpend.Text = this.photoManager.DevelopExpend.ToString("F2");
            // The total starts as the print amount alone. Once a mode is selected it becomes print
            // amount plus freight, e.g. 36.50 + 10.00 shows 46.50.
            this.lblTotal.Text = this.photoManager.DevelopExpend.ToString("F2");
            SendingMode[] modes = GlobalsHelper.GetSendingModes(orderTermsDataSet);
            // 没有可选的配送方式时不能下单
            this.btnYes.Enabled = modes.Length > 0;
            // DisplayMember is set before DataSource so the very first binding already shows each
            // mode's Name.
            this.cmbSendingMode.DisplayMember = "Name";
            this.cmbSendingMode.DataSource = modes;
        }

        /// <summary>
        /// Freight and total are recomputed from the selected mode on every change. F2 rounds only
        /// the displayed text; the decimal values are left untouched.
        /// </summary>
        private void cmbSendingMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            SendingMode mode = (SendingMode)this.cmbSendingMode.SelectedItem;
            this.lblPayment.Text = mode.Payment.ToString("F2");
            this.lblTotal.Text = (this.photoManager.DevelopExpend + mode.Payment).ToString("F2");
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            // The mode and the boxes are read at click time, so edits made here go into
            // ConsigneeInfo and are not written back to the DataSet.
            this.SendingMode = (SendingMode)this.cmbSendingMode.SelectedItem;
            this.ConsigneeInfo = new ConsigneeInfo
            {
                Consignee = this.txtConsignee.Text,
                Address = this.txtAddress.Text,
                Phone = this.txtPhone.Text
            };
            this.DialogResult = DialogResult.OK;
            base.Close();
        }

        public SendingMode SendingMode { get; private set; }

        public ConsigneeInfo ConsigneeInfo { get; private set; }

        private Label label1;
        private ComboBox cmbSendingMode;
        private Label label2;
        private Label lblPayment;
        private GroupBox groupBox1;
        private Label label3;
        private TextBox txtConsignee;
        private Label label4;
        private TextBox txtAddress;
        private Label label5;
        private TextBox txtPhone;
        private Label label6;
        private Label lblDevelopExpend;
        private Label label7;
        private Label lblTotal;
        private Label label8;
        private Label lblBalance;
        private Label label9;
        private Label lblDeferPayCredit;
        private Button btnYes;
        private Button btnCancel;
    }
}
