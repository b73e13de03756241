/*
 * Main window of the print client. Photos come from files or the camera, are converted to working
 * JPEGs and are listed with thumbnails. Shared controls edit the spec, count and 不印 flag of the
 * selected photos, and the per-spec subtotal is rebuilt after each edit. Submitting passes
 * photoManager through CheckoutForm into orderManager. The AddOrder handler then queues
 * UploadOrder on a pool thread, which posts each photo and marshals every status change back with
 * BeginInvoke. loadingPhoto is the shared guard that keeps values loaded by code from being
 * written back to the photos.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using jalvivik.client.Manager;
using jalvivik.client.Model;
using jalvivik.client.Utils;
using cp.shared.utils;

namespace jalvivik.client
{
    /// <summary>
    /// 主窗口：照片、冲印规格与小计、订单提交与上传进度、公告和账户页面。
    /// </summary>
    public class MainForm : Form
    {
        private IContainer components;

        /// <summary>
        /// This may be null. RefreshOrders pushes the overall upload percentage to it only when it
        /// is set.
        /// </summary>
        private MiniForm miniForm;

        /// <summary>
        /// Holds the photos of the order being built. After a submit it is cleared through
        /// ClearLastOrder and reused for the next order.
        /// </summary>
        internal PhotoManager photoManager = new PhotoManager();

        /// <summary>
        /// Holds the submitted orders. UploadOrder changes their state from pool threads, while
        /// RefreshOrders reads them to draw the list.
        /// </summary>
        internal OrderManager orderManager = new OrderManager();

        /// <summary>
        /// 选中照片的规格、数量、不印载入控件时为 true，此时控件的改变不写回照片。
        /// </summary>
        private bool loadingPhoto;

        public MainForm(MiniForm miniForm)
        {
            this.InitializeComponent();
            this.Text = Program.ApplicationName;
            this.miniForm = miniForm;
            // The subscription is made before any submit, so every order added through
            // orderManager reaches the upload handler.
            this.orderManager.AddOrder += new EventHandler<AddOrderEventArgs>(this.orderManager_AddOrder);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// lvPhotos draws its large icons from imlThumbs at 128×96. Each account menu item carries
        /// its page type in Tag for the shared click handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuMain = new System.Windows.Forms.MenuStrip();
            this.mnuAccount = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDevPrice = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMyOrders = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuConsumeRecords = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAccountChange = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMyOnlineAlbums = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMyProfile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuOnlineCharge = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRemit = new System.Windows.Forms.ToolStripMenuItem();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblCustomer = new System.Windows.Forms.Label();
            this.btnAddPhoto = new System.Windows.Forms.Button();
            this.btnCamera = new System.Windows.Forms.Button();
            this.btnRotateLeft = new System.Windows.Forms.Button();
            this.btnRotateRight = new System.Windows.Forms.Button();
            this.lvPhotos = new System.Windows.Forms.ListView();
            this.imlThumbs = new System.Windows.Forms.ImageList(this.components);
            this.grpPhoto = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cmbSpec = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.nudCount = new System.Windows.Forms.NumericUpDown();
            this.chkCanceled = new System.Windows.Forms.CheckBox();
            this.lvSubtotal = new System.Windows.Forms.ListView();
            this.colSpecName = new System.Windows.Forms.ColumnHeader();
            this.colDevelopCount = new System.Windows.Forms.ColumnHeader();
            this.colSubtotal = new System.Windows.Forms.ColumnHeader();
            this.label3 = new System.Windows.Forms.Label();
            this.txtOrderName = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.txtDevRequest = new System.Windows.Forms.TextBox();
            this.btnSubmit = new System.Windows.Forms.Button();
            this.grpUpload = new System.Windows.Forms.GroupBox();
            this.lvOrders = new System.Windows.Forms.ListView();
            this.colOrderName = new System.Windows.Forms.ColumnHeader();
            this.colUploadState = new System.Windows.Forms.ColumnHeader();
            this.colProgress = new System.Windows.Forms.ColumnHeader();
            this.colSize = new System.Windows.Forms.ColumnHeader();
            this.lblUploadingOrders = new System.Windows.Forms.Label();
            this.lblOrderItems = new System.Windows.Forms.Label();
            this.lblBytes = new System.Windows.Forms.Label();
            this.lblPendExpend = new System.Windows.Forms.Label();
            this.grpNotices = new System.Windows.Forms.GroupBox();
            this.lstNotices = new System.Windows.Forms.ListBox();
            this.menuMain.SuspendLayout();
            this.grpPhoto.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudCount)).BeginInit();
            this.grpUpload.SuspendLayout();
            this.grpNotices.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuMain
            // 
            this.menuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuAccount});
            this.menuMain.Location = new System.Drawing.Point(0, 0);
            this.menuMain.Name = "menuMain";
            this.menuMain.Size = new System.Drawing.Size(1000, 25);
            this.menuMain.TabIndex = 0;
            // 
            // mnuAccount
            // 
            this.mnuAccount.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuDevPrice,
            this.mnuMyOrders,
            this.mnuConsumeRecords,
            this.mnuAccountChange,
            this.mnuMyOnlineAlbums,
            this.mnuMyProfile,
            this.mnuSeparator,
            this.mnuOnlineCharge,
            this.mnuRemit});
            this.mnuAccount.Name = "mnuAccount";
            this.mnuAccount.Text = "我的账户";
            // 
            // mnuDevPrice
            // 
            this.mnuDevPrice.Name = "mnuDevPrice";
            this.mnuDevPrice.Tag = jalvivik.client.Utils.CustomerSrvWebPageUrlType.DevPrice;
            this.mnuDevPrice.Text = "冲印价格";
            this.mnuDevPrice.Click += new System.EventHandler(this.mnuCustomerSrvWebPage_Click);
            // 
            // mnuMyOrders
            // 
            this.mnuMyOrders.Name = "mnuMyOrders";
            this.mnuMyOrders.Tag = jalvivik.client.Utils.CustomerSrvWebPageUrlType.MyOrders;
            this.mnuMyOrders.Text = "我的订单";
            this.mnuMyOrders.Click += new System.EventHandler(this.mnuCustomerSrvWebPage_Click);
            // 
            // mnuConsumeRecords
            // 
            this.mnuConsumeRecords.Name = "mnuConsumeRecords";
            this.mnuConsumeRecords.Tag = jalvivik.client.Utils.CustomerSrvWebPageUrlType.ConsumeRecords;
            this.mnuConsumeRecords.Text = "消费记录";
            this.mnuConsumeRecords.Click += new System.EventHandler(this.mnuCustomerSrvWebPage_Click);
            // 
            // mnuAccountChange
            // 
            this.mnuAccountChange.Name = "mnuAccountChange";
            this.mnuAccountChange.Tag = jalvivik.client.Utils.CustomerSrvWebPageUrlType.AccountChange;
            this.mnuAccountChange.Text = "账户变动";
            this.mnuAccountChange.Click += new System.EventHandler(this.mnuCustomerSrvWebPage_Click);
            // 
            // mnuMyOnlineAlbums
            // 
            this.mnuMyOnlineAlbums.Name = "mnuMyOnlineAlbums";
            this.mnuMyOnlineAlbums.Tag = jalvivik.client.Utils.CustomerSrvWebPageUrlType.MyOnlineAlbums;
            this.mnuMyOnlineAlbums.Text = "在线相簿";
            this.mnuMyOnlineAlbums.Click += new System.EventHandler(this.mnuCustomerSrvWebPage_Click);
            // 
            // mnuMyProfile
            // 
            this.mnuMyProfile.Name = "mnuMyProfile";
            this.mnuMyProfile.Tag = jalvivik.client.Utils.CustomerSrvWebPageUrlType.MyProfile;
            this.mnuMyProfile.Text = "我的资料";
            this.mnuMyProfile.Click += new System.EventHandler(this.mnuCustomerSrvWebPage_Click);
            // 
            // mnuSeparator
            // 
            this.mnuSeparator.Name = "mnuSeparator";
            // 
            // mnuOnlineCharge
            // 
            this.mnuOnlineCharge.Name = "mnuOnlineCharge";
            this.mnuOnlineCharge.Text = "网银充值";
            this.mnuOnlineCharge.Click += new System.EventHandler(this.mnuOnlineCharge_Click);
            // 
            // mnuRemit
            // 
            this.mnuRemit.Name = "mnuRemit";
            this.mnuRemit.Text = "汇款登记";
            this.mnuRemit.Click += new System.EventHandler(this.mnuRemit_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Microsoft YaHei", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblTitle.Location = new System.Drawing.Point(12, 30);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(0, 27);
            this.lblTitle.TabIndex = 1;
            // 
            // lblCustomer
            // 
            this.lblCustomer.AutoSize = true;
            this.lblCustomer.Location = new System.Drawing.Point(12, 64);
            this.lblCustomer.Name = "lblCustomer";
            this.lblCustomer.Size = new System.Drawing.Size(0, 17);
            this.lblCustomer.TabIndex = 2;
            // 
            // btnAddPhoto
            // 
            this.btnAddPhoto.Location = new System.Drawing.Point(12, 90);
            this.btnAddPhoto.Name = "btnAddPhoto";
            this.btnAddPhoto.Size = new System.Drawing.Size(90, 28);
            this.btnAddPhoto.TabIndex = 3;
            this.btnAddPhoto.Text = "添加照片";
            this.btnAddPhoto.UseVisualStyleBackColor = true;
            this.btnAddPhoto.Click += new System.EventHandler(this.btnAddPhoto_Click);
            // 
            // btnCamera
            // 
            this.btnCamera.Location = new System.Drawing.Point(108, 90);
            this.btnCamera.Name = "btnCamera";
            this.btnCamera.Size = new System.Drawing.Size(90, 28);
            this.btnCamera.TabIndex = 4;
            this.btnCamera.Text = "拍照";
            this.btnCamera.UseVisualStyleBackColor = true;
            this.btnCamera.Click += new System.EventHandler(this.btnCamera_Click);
            // 
            // btnRotateLeft
            // 
            this.btnRotateLeft.Location = new System.Drawing.Point(204, 90);
            this.btnRotateLeft.Name = "btnRotateLeft";
            this.btnRotateLeft.Size = new System.Drawing.Size(90, 28);
            this.btnRotateLeft.TabIndex = 5;
            this.btnRotateLeft.Text = "左旋转";
            this.btnRotateLeft.UseVisualStyleBackColor = true;
            this.btnRotateLeft.Click += new System.EventHandler(this.btnRotateLeft_Click);
            // 
            // btnRotateRight
            // 
            this.btnRotateRight.Location = new System.Drawing.Point(300, 90);
            this.btnRotateRight.Name = "btnRotateRight";
            this.btnRotateRight.Size = new System.Drawing.Size(90, 28);
            this.btnRotateRight.TabIndex = 6;
            this.btnRotateRight.Text = "右旋转";
            this.btnRotateRight.UseVisualStyleBackColor = true;
            this.btnRotateRight.Click += new System.EventHandler(this.btnRotateRight_Click);
            // 
            // lvPhotos
            // 
            this.lvPhotos.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lvPhotos.HideSelection = false;
            this.lvPhotos.LargeImageList = this.imlThumbs;
            this.lvPhotos.Location = new System.Drawing.Point(12, 124);
            this.lvPhotos.Name = "lvPhotos";
            this.lvPhotos.Size = new System.Drawing.Size(660, 366);
            this.lvPhotos.TabIndex = 7;
            this.lvPhotos.UseCompatibleStateImageBehavior = false;
            this.lvPhotos.SelectedIndexChanged += new System.EventHandler(this.lvPhotos_SelectedIndexChanged);
            // 
            // imlThumbs
            // 
            this.imlThumbs.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imlThumbs.ImageSize = new System.Drawing.Size(128, 96);
            // 
            // grpPhoto
            // 
            this.grpPhoto.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.grpPhoto.Controls.Add(this.label1);
            this.grpPhoto.Controls.Add(this.cmbSpec);
            this.grpPhoto.Controls.Add(this.label2);
            this.grpPhoto.Controls.Add(this.nudCount);
            this.grpPhoto.Controls.Add(this.chkCanceled);
            this.grpPhoto.Location = new System.Drawing.Point(684, 84);
            this.grpPhoto.Name = "grpPhoto";
            this.grpPhoto.Size = new System.Drawing.Size(304, 92);
            this.grpPhoto.TabIndex = 8;
            this.grpPhoto.TabStop = false;
            this.grpPhoto.Text = "选中照片";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 27);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(35, 17);
            this.label1.TabIndex = 0;
            this.label1.Text = "规格:";
            // 
            // cmbSpec
            // 
            this.cmbSpec.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSpec.Location = new System.Drawing.Point(60, 24);
            this.cmbSpec.Name = "cmbSpec";
            this.cmbSpec.Size = new System.Drawing.Size(228, 25);
            this.cmbSpec.TabIndex = 1;
            this.cmbSpec.SelectedIndexChanged += new System.EventHandler(this.cmbSpec_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 59);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(35, 17);
            this.label2.TabIndex = 2;
            this.label2.Text = "数量:";
            // 
            // nudCount
            // 
            this.nudCount.Location = new System.Drawing.Point(60, 56);
            this.nudCount.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.nudCount.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudCount.Name = "nudCount";
            this.nudCount.Size = new System.Drawing.Size(80, 23);
            this.nudCount.TabIndex = 3;
            this.nudCount.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudCount.ValueChanged += new System.EventHandler(this.nudCount_ValueChanged);
            // 
            // chkCanceled
            // 
            this.chkCanceled.AutoSize = true;
            this.chkCanceled.Location = new System.Drawing.Point(160, 57);
            this.chkCanceled.Name = "chkCanceled";
            this.chkCanceled.Size = new System.Drawing.Size(51, 21);
            this.chkCanceled.TabIndex = 4;
            this.chkCanceled.Text = "不印";
            this.chkCanceled.UseVisualStyleBackColor = true;
            this.chkCanceled.CheckedChanged += new System.EventHandler(this.chkCanceled_CheckedChanged);
            // 
            // lvSubtotal
            // 
            this.lvSubtotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lvSubtotal.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colSpecName,
            this.colDevelopCount,
            this.colSubtotal});
            this.lvSubtotal.FullRowSelect = true;
            this.lvSubtotal.Location = new System.Drawing.Point(684, 184);
            this.lvSubtotal.Name = "lvSubtotal";
            this.lvSubtotal.Size = new System.Drawing.Size(304, 140);
            this.lvSubtotal.TabIndex = 9;
            this.lvSubtotal.UseCompatibleStateImageBehavior = false;
            this.lvSubtotal.View = System.Windows.Forms.View.Details;
            // 
            // colSpecName
            // 
            this.colSpecName.Text = "规格";
            this.colSpecName.Width = 120;
            // 
            // colDevelopCount
            // 
            this.colDevelopCount.Text = "数量";
            this.colDevelopCount.Width = 70;
            // 
            // colSubtotal
            // 
            this.colSubtotal.Text = "小计(元)";
            this.colSubtotal.Width = 90;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(684, 337);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(59, 17);
            this.label3.TabIndex = 10;
            this.label3.Text = "订单名称:";
            // 
            // txtOrderName
            // 
            this.txtOrderName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtOrderName.Location = new System.Drawing.Point(752, 334);
            this.txtOrderName.Name = "txtOrderName";
            this.txtOrderName.Size = new System.Drawing.Size(236, 23);
            this.txtOrderName.TabIndex = 11;
            // 
            // label4
            // 
            this.label4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(684, 366);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(59, 17);
            this.label4.TabIndex = 12;
            this.label4.Text = "冲印要求:";
            // 
            // txtDevRequest
            // 
            this.txtDevRequest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDevRequest.Location = new System.Drawing.Point(684, 386);
            this.txtDevRequest.Multiline = true;
            this.txtDevRequest.Name = "txtDevRequest";
            this.txtDevRequest.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtDevRequest.Size = new System.Drawing.Size(304, 66);
            this.txtDevRequest.TabIndex = 13;
            // 
            // btnSubmit
            // 
            this.btnSubmit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSubmit.Location = new System.Drawing.Point(888, 460);
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(100, 30);
            this.btnSubmit.TabIndex = 14;
            this.btnSubmit.Text = "提交订单";
            this.btnSubmit.UseVisualStyleBackColor = true;
            this.btnSubmit.Click += new System.EventHandler(this.btnSubmit_Click);
            // 
            // grpUpload
            // 
            this.grpUpload.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpUpload.Controls.Add(this.lvOrders);
            this.grpUpload.Controls.Add(this.lblUploadingOrders);
            this.grpUpload.Controls.Add(this.lblOrderItems);
            this.grpUpload.Controls.Add(this.lblBytes);
            this.grpUpload.Controls.Add(this.lblPendExpend);
            this.grpUpload.Location = new System.Drawing.Point(12, 498);
            this.grpUpload.Name = "grpUpload";
            this.grpUpload.Size = new System.Drawing.Size(660, 170);
            this.grpUpload.TabIndex = 15;
            this.grpUpload.TabStop = false;
            this.grpUpload.Text = "上传进度";
            // 
            // lvOrders
            // 
            this.lvOrders.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colOrderName,
            this.colUploadState,
            this.colProgress,
            this.colSize});
            this.lvOrders.FullRowSelect = true;
            this.lvOrders.Location = new System.Drawing.Point(8, 22);
            this.lvOrders.Name = "lvOrders";
            this.lvOrders.Size = new System.Drawing.Size(410, 138);
            this.lvOrders.TabIndex = 0;
            this.lvOrders.UseCompatibleStateImageBehavior = false;
            this.lvOrders.View = System.Windows.Forms.View.Details;
            // 
            // colOrderName
            // 
            this.colOrderName.Text = "订单名称";
            this.colOrderName.Width = 190;
            // 
            // colUploadState
            // 
            this.colUploadState.Text = "状态";
            this.colUploadState.Width = 70;
            // 
            // colProgress
            // 
            this.colProgress.Text = "进度";
            this.colProgress.Width = 50;
            // 
            // colSize
            // 
            this.colSize.Text = "大小";
            this.colSize.Width = 80;
            // 
            // lblUploadingOrders
            // 
            this.lblUploadingOrders.AutoSize = true;
            this.lblUploadingOrders.Location = new System.Drawing.Point(428, 26);
            this.lblUploadingOrders.Name = "lblUploadingOrders";
            this.lblUploadingOrders.Size = new System.Drawing.Size(0, 17);
            this.lblUploadingOrders.TabIndex = 1;
            // 
            // lblOrderItems
            // 
            this.lblOrderItems.AutoSize = true;
            this.lblOrderItems.Location = new System.Drawing.Point(428, 56);
            this.lblOrderItems.Name = "lblOrderItems";
            this.lblOrderItems.Size = new System.Drawing.Size(0, 17);
            this.lblOrderItems.TabIndex = 2;
            // 
            // lblBytes
            // 
            this.lblBytes.AutoSize = true;
            this.lblBytes.Location = new System.Drawing.Point(428, 86);
            this.lblBytes.Name = "lblBytes";
            this.lblBytes.Size = new System.Drawing.Size(0, 17);
            this.lblBytes.TabIndex = 3;
            // 
            // lblPendExpend
            // 
            this.lblPendExpend.AutoSize = true;
            this.lblPendExpend.Location = new System.Drawing.Point(428, 116);
            this.lblPendExpend.Name = "lblPendExpend";
            this.lblPendExpend.Size = new System.Drawing.Size(0, 17);
            this.lblPendExpend.TabIndex = 4;
            // 
            // grpNotices
            // 
            this.grpNotices.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.grpNotices.Controls.Add(this.lstNotices);
            this.grpNotices.Location = new System.Drawing.Point(684, 498);
            this.grpNotices.Name = "grpNotices";
            this.grpNotices.Size = new System.Drawing.Size(304, 170);
            this.grpNotices.TabIndex = 16;
            this.grpNotices.TabStop = false;
            this.grpNotices.Text = "公告(双击查看)";
            // 
            // lstNotices
            // 
            this.lstNotices.DisplayMember = "Title";
            this.lstNotices.ItemHeight = 17;
            this.lstNotices.Location = new System.Drawing.Point(8, 22);
            this.lstNotices.Name = "lstNotices";
            this.lstNotices.Size = new System.Drawing.Size(288, 140);
            this.lstNotices.TabIndex = 0;
            this.lstNotices.DoubleClick += new System.EventHandler(this.lstNotices_DoubleClick);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 680);
            this.Controls.Add(this.menuMain);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblCustomer);
            this.Controls.Add(this.btnAddPhoto);
            this.Controls.Add(this.btnCamera);
            this.Controls.Add(this.btnRotateLeft);
            this.Controls.Add(this.btnRotateRight);
            this.Controls.Add(this.lvPhotos);
            this.Controls.Add(this.grpPhoto);
            this.Controls.Add(this.lvSubtotal);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.txtOrderName);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.txtDevRequest);
            this.Controls.Add(this.btnSubmit);
            this.Controls.Add(this.grpUpload);
            this.Controls.Add(this.grpNotices);
            this.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.MainMenuStrip = this.menuMain;
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.menuMain.ResumeLayout(false);
            this.menuMain.PerformLayout();
            this.grpPhoto.ResumeLayout(false);
            this.grpPhoto.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudCount)).EndInit();
            this.grpUpload.ResumeLayout(false);
            this.grpUpload.PerformLayout();
            this.grpNotices.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// 第二个实例按窗口标题找到本窗口并发来 WM_SHOWFIRSTINSTANCE。
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // The window is shown, restored if minimized and activated before the message goes on
            // to the base handler.
            if (m.Msg == WinHelper.WM_SHOWFIRSTINSTANCE)
            {
                this.Show();
                if (this.WindowState == FormWindowState.Minimized)
                {
                    this.WindowState = FormWindowState.Normal;
                }
                this.Activate();
            }
            base.WndProc(ref m);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.lblTitle.Text = GlobalsHelper.GetClientTitle();
            // Customer is dereferenced without a check, so it must be set before this form loads.
            Customer customer = GlobalsHelper.Customer;
            this.lblCustomer.Text = string.Format("欢迎您，{0}（{1}）", customer.Name, customer.RankName);
            this.lstNotices.DataSource = GlobalsHelper.GetNotices(false);

            // Binding the spec table selects its first row and raises SelectedIndexChanged; the
            // flag keeps that from being applied to photos. DisplayMember and ValueMember are set
            // first, so SelectedValue holds PhotoSpecId from the start.
            this.loadingPhoto = true;
            this.cmbSpec.DisplayMember = "DisplayName";
            this.cmbSpec.ValueMember = "PhotoSpecId";
            this.cmbSpec.DataSource = GlobalsHelper.GetPhotoSpecTable();
            this.loadingPhoto = false;
            this.txtOrderName.Text = this.GetDefaultOrderName();
            this.RefreshSubtotal();
        }

        private string GetDefaultOrderName()
        {
            // The name is the customer name followed by 14 digits of local time down to the
            // second. Two names built in the same second are therefore equal.
            return string.Format("{0}{1:yyyyMMddHHmmss}", GlobalsHelper.Customer.Name, DateTime.Now);
        }

        private void lstNotices_DoubleClick(object sender, EventArgs e)
        {
            // SelectedItem is null when nothing is selected, so a double-click on an empty list
            // opens nothing.
            Notice notice = (Notice)this.lstNotices.SelectedItem;
            if (notice != null)
            {
                OpenUrl(notice.Url);
            }
        }

        #region 照片

        private void btnAddPhoto_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "添加照片";
                dialog.Multiselect = true;
                // Besides the listed image types, any file can be chosen. Files that cannot be
                // converted are reported and skipped in AddPhotoFiles.
                dialog.Filter = "图片文件|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif;*.tiff;*.psd|所有文件|*.*";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    this.AddPhotoFiles(dialog.FileNames);
                }
            }
        }

        /// <summary>
        /// 每个文件转为 Work\&lt;GetTempPath&gt; 下的 JPEG，成为一张默认规格、冲印 1 张的照片。
        /// </summary>
        internal void AddPhotoFiles(string[] fileNames)
        {
            // Files are handled one at a time, and the subtotal is rebuilt once after the loop.
            foreach (string fileName in fileNames)
            {
                string jpegFile;
                try
                {
                    // Only NullReferenceException is caught. Any other exception from the
                    // conversion leaves the method, skipping the remaining files and the subtotal
                    // refresh.
                    jpegFile = ImageHelper.ConvertToJpeg(fileName, Path.Combine(Application.StartupPath, "Work", ImageHelper.GetTempPath(fileName)));
                }
                catch (NullReferenceException)
                {
                    // ConvertToJpeg throws this when FreeImage can't open the file.
                    MessageBox.Show(this, "无法打开照片：" + fileName, "添加照片", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    continue;
                }
                PhotoItem photoItem = new PhotoItem(this.photoManager);
                photoItem.DisplayName = Path.GetFileName(fileName);
                // SourceFileInfo keeps the file the user picked. FileInfo points at the working
                // JPEG, which rotation later rewrites.
                photoItem.SourceFileInfo = new FileInfo(fileName);
                photoItem.FileInfo = new FileInfo(jpegFile);
                photoItem.DevelopCount = 1;
                this.photoManager.AddItem(photoItem);

                // The image index is taken as Images.Count before the thumbnail is added, so it
                // names the image added next. For example, with 3 thumbnails the new item uses
                // index 3. The two lists must stay in step, which is why they are always cleared
                // together.
                ListViewItem lvi = new ListViewItem(GetPhotoText(photoItem), this.imlThumbs.Images.Count);
                lvi.Tag = photoItem;
                this.imlThumbs.Images.Add(this.MakeThumbnail(jpegFile));
                this.lvPhotos.Items.Add(lvi);
            }
            this.RefreshSubtotal();
        }

        /// <summary>
        /// 缩略图文件写在 JPEG 旁(上传后随照片目录一起删除)，再居中放进列表的图标大小。
        /// </summary>
        private Bitmap MakeThumbnail(string jpegFile)
        {
            ThumbImageInfo thumbInfo = new ThumbImageInfo(jpegFile, jpegFile + ".thumb");
            Bitmap icon = new Bitmap(this.imlThumbs.ImageSize.Width, this.imlThumbs.ImageSize.Height);
            using (Bitmap thumb = LoadBitmap(thumbInfo.FileName))
            using (Bitmap scaled = ImageHelper.ScaleBitmap(thumb, icon.Width, icon.Height))
            using (Graphics g = Graphics.FromImage(icon))
            {
                g.Clear(Color.White);
                // The scaled image is centred on a white 128×96 canvas. For example, a 128×72
                // result is drawn at (0, 12), leaving 12-pixel bands above and below.
                g.DrawImage(scaled, new Rectangle((icon.Width - scaled.Width) / 2, (icon.Height - scaled.Height) / 2, scaled.Width, scaled.Height));
            }
            return icon;
        }

        /// <summary>
        /// 从内存副本读图，不锁住文件，以便之后覆盖或删除。
        /// </summary>
        private static Bitmap LoadBitmap(string fileName)
        {
            using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(fileName)))
            using (Image image = Image.FromStream(ms))
            {
                // new Bitmap(image) copies the pixels, so the result stays valid after the stream
                // and the source image are disposed.
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// The item text has two lines: the file name, then either 不印 or spec name × count, e.g. a
        /// count of 2 shows "× 2".
        /// </summary>
        private static string GetPhotoText(PhotoItem photoItem)
        {
            if (photoItem.Canceled)
            {
                return string.Format("{0}\n不印", photoItem.DisplayName);
            }
            return string.Format("{0}\n{1} × {2}", photoItem.DisplayName, photoItem.PhotoSpecName, photoItem.DevelopCount);
        }

        private void lvPhotos_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With no selection the controls keep their last values. With several photos selected
            // they show the first one, but later edits apply to all of them.
            if (this.lvPhotos.SelectedItems.Count == 0)
            {
                return;
            }
            PhotoItem photoItem = (PhotoItem)this.lvPhotos.SelectedItems[0].Tag;
            // Each of the three assignments raises its change event. Without the flag, loading the
            // first photo would copy its values onto every selected photo.
            this.loadingPhoto = true;
            this.cmbSpec.SelectedValue = photoItem.PhotoSpecId;
            // nudCount accepts only 1 to 999, so a count outside that range makes this assignment
            // throw.
            this.nudCount.Value = photoItem.DevelopCount;
            this.chkCanceled.Checked = photoItem.Canceled;
            this.loadingPhoto = false;
        }

        private void cmbSpec_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedValue is the PhotoSpecId of the chosen row because ValueMember was set in
            // Load.
            this.ChangeSelectedPhotos(item => item.PhotoSpecId = Convert.ToInt32(this.cmbSpec.SelectedValue));
        }

        private void nudCount_ValueChanged(object sender, EventArgs e)
        {
            this.ChangeSelectedPhotos(item => item.DevelopCount = (int)this.nudCount.Value);
        }

        private void chkCanceled_CheckedChanged(object sender, EventArgs e)
        {
            this.ChangeSelectedPhotos(item => item.Canceled = this.chkCanceled.Checked);
        }

        private void ChangeSelectedPhotos(Action<PhotoItem> change)
        {
            // Changes caused by loading a photo into the controls stop here. With no selection the
            // loop is empty, but the subtotal is still rebuilt.
            if (this.loadingPhoto)
            {
                return;
            }
            foreach (ListViewItem lvi in this.lvPhotos.SelectedItems)
            {
                PhotoItem photoItem = (PhotoItem)lvi.Tag;
                change(photoItem);
                lvi.Text = GetPhotoText(photoItem);
            }
            this.RefreshSubtotal();
        }

        private void RefreshSubtotal()
        {
            // The list is rebuilt from scratch on every call, with one row per detail and the
            // amount at two decimals.
            this.lvSubtotal.Items.Clear();
            foreach (OrderSubtotalDetail detail in this.photoManager.GetOrderSubtotalDetail(true))
            {
                this.lvSubtotal.Items.Add(new ListViewItem(new string[] { detail.PhotoSpecName, detail.DevelopCount.ToString(), detail.Subtotal.ToString("F2") }));
            }
        }

        private void btnRotateLeft_Click(object sender, EventArgs e)
        {
            this.RotateSelectedPhotos(RotateDirection.Left);
        }

        private void btnRotateRight_Click(object sender, EventArgs e)
        {
            this.RotateSelectedPhotos(RotateDirection.Right);
        }

        /// <summary>
        /// 旋转参数确定后，把滤镜用在每张选中照片的 JPEG 上，存回并重做缩略图。
        /// </summary>
        internal void RotateSelectedPhotos(RotateDirection direction)
        {
            // With nothing selected, the rotate dialog is never shown.
            if (this.lvPhotos.SelectedItems.Count == 0)
            {
                return;
            }
            using (RotateForm rotateForm = new RotateForm(direction))
            {
                if (rotateForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                foreach (ListViewItem lvi in this.lvPhotos.SelectedItems)
                {
                    PhotoItem photoItem = (PhotoItem)lvi.Tag;
                    string jpegFile = photoItem.FileInfo.FullName;
                    // The JPEG is read into memory first, so the same path can be overwritten
                    // right after with the filtered image.
                    using (Bitmap bitmap = LoadBitmap(jpegFile))
                    {
                        Bitmap result = rotateForm.Filter.Apply(bitmap);
                        ImageHelper.SaveImage(result, jpegFile, ImageFormat.Jpeg, 100);
                    }
                    // FileInfo caches the length and times, so Refresh is needed for it to report
                    // the rewritten file.
                    photoItem.FileInfo.Refresh();
                    // The thumbnail is replaced at the item's existing ImageIndex, keeping the
                    // list and the images aligned. Invalidate then repaints the list with the new
                    // images.
                    this.imlThumbs.Images[lvi.ImageIndex] = this.MakeThumbnail(jpegFile);
                }
                this.lvPhotos.Invalidate();
            }
        }

        private void btnCamera_Click(object sender, EventArgs e)
        {
            this.CapturePhoto();
        }

        /// <summary>
        /// 拍下的画面先存为 Work\Camera 下的 JPEG，再像选中的文件一样加入。
        /// </summary>
        internal void CapturePhoto()
        {
            using (CameraForm cameraForm = new CameraForm())
            {
                if (cameraForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                string cameraDir = Path.Combine(Application.StartupPath, "Work", "Camera");
                // CreateDirectory does nothing when the folder already exists. The name carries 17
                // digits of time down to the millisecond, so two captures in the same second still
                // get distinct files.
                Directory.CreateDirectory(cameraDir);
                string fileName = Path.Combine(cameraDir, string.Format("拍照{0:yyyyMMddHHmmssfff}.jpg", DateTime.Now));
                ImageHelper.SaveImage(cameraForm.Image, fileName, ImageFormat.Jpeg, 100);
                this.AddPhotoFiles(new string[] { fileName });
            }
        }

        #endregion

        #region 订单与上传

        private void btnSubmit_Click(object sender, EventArgs e)
        {
            // Nothing is sent and no dialog opens when ConfirmCount is 0.
            if (this.photoManager.ConfirmCount == 0)
            {
                MessageBox.Show(this, "没有要冲印的照片，请先添加照片。", "提交订单", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The name and requirements are stored before checkout opens, so they stay on
            // photoManager even if checkout is cancelled.
            this.photoManager.ClientOrderName = this.txtOrderName.Text;
            this.photoManager.DevRequestLines = this.txtDevRequest.Lines;
            using (CheckoutForm checkoutForm = new CheckoutForm(this.photoManager))
            {
                if (checkoutForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // Only after OK is the order built from photoManager and the chosen mode and
                // consignee, after which photoManager is cleared for that order id. The window's
                // lists are reset only on this path.
                Guid orderId = this.orderManager.AddNewOrder(this.photoManager, checkoutForm.SendingMode, checkoutForm.ConsigneeInfo);
                this.photoManager.ClearLastOrder(true, orderId);
            }
            // The items and the thumbnails are cleared together, so new image indexes start again
            // at 0.
            this.lvPhotos.Items.Clear();
            this.imlThumbs.Images.Clear();
            this.RefreshSubtotal();
            this.txtDevRequest.Clear();
            this.txtOrderName.Text = this.GetDefaultOrderName();
        }

        internal void orderManager_AddOrder(object sender, AddOrderEventArgs e)
        {
            // The upload runs on a thread-pool thread so the window stays responsive.
            // RefreshOrders ignores its argument, so null is passed.
            ThreadPool.QueueUserWorkItem(new WaitCallback(this.UploadOrder), e.NewOrder);
            this.RefreshOrders(null);
        }

        /// <summary>
        /// 后台线程：订单照片存到 Orders\&lt;订单名称&gt;，逐张上传，全部成功后创建订单并删除工作目录。
        /// </summary>
        private void UploadOrder(object state)
        {
            // This runs off the UI thread, so every control update goes through BeginInvoke, while
            // the order object is changed directly from here.
            OrderContext order = (OrderContext)state;
            // PostFile reads each item's FilePath from disk, so the save happens before the loop
            // starts.
            order.SaveOrderItems(Path.Combine(Application.StartupPath, "Orders", order.OrderName));
            order.UploadState = UploadState.Running;
            foreach (OrderItem item in order.OrderItems)
            {
                item.UpdateState = UploadState.Running;
                // Each item refreshes the list twice: once when its post starts and once when it
                // ends.
                this.BeginInvoke(new InvokerDelegate(this.RefreshOrders), order);
                try
                {
                    // Any exception from one post marks only that item as Error, and the loop
                    // moves on to the next item. The byte size is updated only after a successful
                    // post.
                    PostFile(order.UploadUrl, item.FilePath, item.RequestParameters);
                    order.UpdateOrderItemByteSize(item.OrderItemId);
                    item.UpdateState = UploadState.Finished;
                }
                catch (Exception)
                {
                    item.UpdateState = UploadState.Error;
                }
                this.BeginInvoke(new InvokerDelegate(this.RefreshOrders), order);
            }
            if (order.UploadState != UploadState.Error)
            {
                // A non-empty string returned here is shown as a warning on the UI thread. The
                // uploaded photo items are cleared whether or not that string is empty.
                string err = GlobalsHelper.CreateOrder(order.OrderInfoSet);
                if (!string.IsNullOrEmpty(err))
                {
                    this.BeginInvoke(new InvokerDelegate(message => MessageBox.Show(this, (string)message, "提交订单", MessageBoxButtons.OK, MessageBoxIcon.Warning)), err);
                }
                order.ClearUploadedPhotoItems();
            }
            this.BeginInvoke(new InvokerDelegate(this.RefreshOrders), order);
        }

        /// <summary>
        /// 以 multipart/form-data 发送：每个参数一个表单字段，照片为 file 字段。
        /// </summary>
        private static void PostFile(string url, string fileName, NameValueCollection parameters)
        {
            // The boundary is ten dashes followed by the current tick count in hex, so it differs
            // from call to call.
            string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
            StringBuilder sb = new StringBuilder();
            foreach (string key in parameters.AllKeys)
            {
                // Each parameter becomes one form-data part, with key and value written exactly as
                // given and encoded as UTF-8.
                sb.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, key, parameters[key]);
            }
            sb.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"{1}\"\r\nContent-Type: image/jpeg\r\n\r\n", boundary, Path.GetFileName(fileName));
            byte[] header = Encoding.UTF8.GetBytes(sb.ToString());
            byte[] content = File.ReadAllBytes(fileName);
            byte[] footer = Encoding.UTF8.GetBytes(string.Format("\r\n--{0}--\r\n", boundary));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            // The length is the exact sum of the three arrays, and all three must be written in
            // full. For example, a 500-byte header, a 2,000,000-byte photo and a 33-byte footer
            // give 2,000,533.
            request.ContentLength = header.Length + content.Length + footer.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(header, 0, header.Length);
                stream.Write(content, 0, content.Length);
                stream.Write(footer, 0, footer.Length);
            }
            // GetResponse throws WebException for an HTTP error status, which UploadOrder records
            // as an item error. The response body is not used, so it is closed at once.
            request.GetResponse().Close();
        }

        private static string GetUploadStateText(UploadState state)
        {
            switch (state)
            {
                case UploadState.Running:
                    return "正在上传";
                case UploadState.Pending:
                    return "上传挂起";
                case UploadState.Error:
                    return "上传出错";
                case UploadState.Finished:
                    return "完成上传";
                // Any state not listed above falls through to 等待上传.
                default:
                    return "等待上传";
            }
        }

        private void RefreshOrders(object state)
        {
            // The whole list and all totals are rebuilt from orderManager each time, so a repeated
            // or late call simply shows the latest state.
            this.lvOrders.Items.Clear();
            foreach (OrderContext order in this.orderManager.Orders)
            {
                this.lvOrders.Items.Add(new ListViewItem(new string[] { order.OrderName, GetUploadStateText(order.UploadState), order.UploadedPercentProgress + "%", order.TotalPhotoSizeString }));
            }
            this.lblUploadingOrders.Text = string.Format("正在上传的订单：{0}", this.orderManager.UploadingOrderCount);
            this.lblOrderItems.Text = string.Format("已上传照片：{0}/{1}（{2}%）", this.orderManager.UploadedOrderItemCount, this.orderManager.TotalOrderItemCount, this.orderManager.UploadedOrderItemPercentProgress);
            this.lblBytes.Text = string.Format("已上传字节：{0}/{1}", this.orderManager.UploadedByteSize, this.orderManager.TotalByteSize);
            this.lblPendExpend.Text = string.Format("未完成订单金额：{0:F2} 元", this.orderManager.PendOrdersExpend);
            if (this.miniForm != null)
            {
                this.miniForm.UpdateProgress(this.orderManager.UploadedOrderItemPercentProgress);
            }
        }

        #endregion

        #region 我的账户

        private void mnuCustomerSrvWebPage_Click(object sender, EventArgs e)
        {
            // Tag holds the page type, so this one handler serves all six account pages.
            CustomerSrvWebPageUrlType urlType = (CustomerSrvWebPageUrlType)((ToolStripItem)sender).Tag;
            OpenUrl(GlobalsHelper.GetCustomerSrvWebPageUrl(urlType, null).ToString());
        }

        private void mnuOnlineCharge_Click(object sender, EventArgs e)
        {
            using (ChargeForm chargeForm = new ChargeForm())
            {
                if (chargeForm.ShowDialog(this) == DialogResult.OK)
                {
                    // The amount goes under the name amount as decimal.ToString() in the current
                    // culture, e.g. 100 becomes "100".
                    Uri url = GlobalsHelper.GetDevMgtWebPageUrl(DevMgtWebPageUrlType.OnlineCharge, new NameValueCollection { { "amount", chargeForm.Amount.ToString() } });
                    OpenUrl(url.ToString());
                }
            }
        }

        private void mnuRemit_Click(object sender, EventArgs e)
        {
            using (RemitForm remitForm = new RemitForm())
            {
                // The dialog's result is not checked; RemitForm is only shown and then disposed.
                remitForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// 在浏览器中打开；Mono 的 Process.Start(url) 找不到打开它的程序时，交给 xdg-open。
        /// </summary>
        private static void OpenUrl(string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Win32Exception)
            {
                // Only Win32Exception leads to this fallback. If xdg-open itself cannot be
                // started, this call throws to the caller.
                Process.Start("xdg-open", url);
            }
        }

        #endregion

        private MenuStrip menuMain;
        private ToolStripMenuItem mnuAccount;
        private ToolStripMenuItem mnuDevPrice;
        private ToolStripMenuItem mnuMyOrders;
        private ToolStripMenuItem mnuConsumeRecords;
        private ToolStripMenuItem mnuAccountChange;
        private ToolStripMenuItem mnuMyOnlineAlbums;
        private ToolStripMenuItem mnuMyProfile;
        private ToolStripSeparator mnuSeparator;
        private ToolStripMenuItem mnuOnlineCharge;
        private ToolStripMenuItem mnuRemit;
        private Label lblTitle;
        private Label lblCustomer;
        private Button btnAddPhoto;
        private Button btnCamera;
        private Button btnRotateLeft;
        private Button btnRotateRight;
        private ListView lvPhotos;
        /// <summary>
        /// Its images are addressed by each ListViewItem's ImageIndex, which is why it is cleared
        /// only together with lvPhotos.
        /// </summary>
        private ImageList imlThumbs;
        private GroupBox grpPhoto;
        private Label label1;
        private ComboBox cmbSpec;
        private Label label2;
        private NumericUpDown nudCount;
        private CheckBox chkCanceled;
        private ListView lvSubtotal;
        private ColumnHeader colSpecName;
        private ColumnHeader colDevelopCount;
        private ColumnHeader colSubtotal;
        private Label label3;
        private TextBox txtOrderName;
        private Label label4;
        private TextBox txtDevRequest;
        private Button btnSubmit;
        private GroupBox grpUpload;
        private ListView lvOrders;
        private ColumnHeader colOrderName;
        private ColumnHeader colUploadState;
        private ColumnHeader colProgress;
        private ColumnHeader colSize;
        private Label lblUploadingOrders;
        private Label lblOrderItems;
        private Label lblBytes;
        private Label lblPendExpend;
        private GroupBox grpNotices;
        private ListBox lstNotices;
    }
}
