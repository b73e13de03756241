using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using jalvivik.client.Model;
using jalvivik.client.Utils;
using Xunit;

namespace jalvivik.client.Tests
{
    [Collection("ClientService")]
    public class MainFormTests
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "cpmain-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// 400x300 的图片，左上角一块红色，按扩展名存成 PNG、BMP 或 JPEG。
        /// </summary>
        string[] MakePictures(params string[] names)
        {
            Directory.CreateDirectory(dir);
            return names.Select(name =>
            {
                string path = Path.Combine(dir, name);
                using (Bitmap bitmap = new Bitmap(400, 300))
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.SkyBlue);
                    g.FillRectangle(Brushes.Red, 0, 0, 60, 60);
                    ImageFormat format = name.EndsWith(".png") ? ImageFormat.Png : name.EndsWith(".bmp") ? ImageFormat.Bmp : ImageFormat.Jpeg;
                    bitmap.Save(path, format);
                }
                return path;
            }).ToArray();
        }

        static MainForm Open()
        {
            MainForm form = new MainForm(null);
            form.Show();
            Application.DoEvents();
            return form;
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        static void SelectPhoto(MainForm form, params int[] indexes)
        {
            ListView photos = Find<ListView>(form, "lvPhotos");
            photos.SelectedItems.Clear();
            foreach (int index in indexes)
            {
                photos.Items[index].Selected = true;
            }
        }

        /// <summary>
        /// 模态对话框出现后在它的消息循环里操作它。
        /// </summary>
        static void WhenShown<T>(Action<T> act) where T : Form
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (dialog != null && dialog.Visible)
                {
                    timer.Stop();
                    act(dialog);
                }
            };
            timer.Start();
        }

        static Size SizeOf(string file)
        {
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(file))))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                return image.Size;
            }
        }

        [Fact]
        public void Added_png_bmp_and_jpeg_become_jpeg_photos_with_thumbnails()
        {
            string[] files = MakePictures("a.png", "b.bmp", "c.jpg");
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(files);

                Assert.Equal(new[] { "a.png", "b.bmp", "c.jpg" }, form.photoManager.Items.Select(item => item.DisplayName));
                foreach (PhotoItem item in form.photoManager.Items)
                {
                    Assert.Equal(Path.Combine(Application.StartupPath, "Work", ImageHelper.GetTempPath(item.SourceFileInfo.FullName)), item.FileInfo.DirectoryName);
                    Assert.Equal(new Size(400, 300), SizeOf(item.FileInfo.FullName));
                    Assert.Equal(new Size(268, 201), SizeOf(item.FileInfo.FullName + ".thumb"));
                    Assert.Equal(1, item.DevelopCount);
                    Assert.Equal(GlobalsHelper.GetDefaultPhotoSpec().PhotoSpecId, item.PhotoSpecId);
                }
                Assert.Equal(3, Find<ListView>(form, "lvPhotos").LargeImageList.Images.Count);
            }
        }

        [Fact]
        public void Spec_count_and_not_printed_change_the_subtotal_at_the_servers_prices()
        {
            string[] files = MakePictures("a.png", "b.bmp", "c.jpg");
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(files);
                SelectPhoto(form, 0);
                Find<ComboBox>(form, "cmbSpec").SelectedValue = 2;
                Find<NumericUpDown>(form, "nudCount").Value = 3;
                SelectPhoto(form, 1);
                Find<CheckBox>(form, "chkCanceled").Checked = true;
                // 选中几张时控件显示第一张的设置，但不改动其他几张
                SelectPhoto(form, 2, 0);

                // 6寸 1.00 元 × 3，5寸 0.80 元 × 1(不印的一张不计)
                string[] rows = Find<ListView>(form, "lvSubtotal").Items.Cast<ListViewItem>()
                    .Select(row => string.Join("|", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text))).ToArray();
                Assert.Equal(new[] { "6寸|3|3.00", "5寸|1|0.80", "总计：|4|3.80" }, rows);
                Assert.True(form.photoManager.Items[1].Canceled);
                Assert.Equal(3, form.photoManager.Items[0].DevelopCount);
            }
        }

        [Fact]
        public void Rotating_left_by_90_turns_the_jpeg_and_its_thumbnail()
        {
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(MakePictures("a.png"));
                SelectPhoto(form, 0);
                WhenShown<RotateForm>(rotate =>
                {
                    rotate.Controls["txtAngle"].Text = "90";
                    ((CheckBox)rotate.Controls["chkKeepSize"]).Checked = false;
                    ((Button)rotate.Controls["btnYes"]).PerformClick();
                });
                form.RotateSelectedPhotos(RotateDirection.Left);

                string jpeg = form.photoManager.Items[0].FileInfo.FullName;
                Assert.Equal(new Size(300, 400), SizeOf(jpeg));
                Assert.Equal(new Size(150, 201), SizeOf(jpeg + ".thumb"));
                // 逆时针转 90°：左上角的红块到了左下角
                using (Bitmap bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(jpeg))))
                {
                    Assert.True(bitmap.GetPixel(20, 380).R > 200 && bitmap.GetPixel(20, 380).B < 80);
                    Assert.True(bitmap.GetPixel(20, 20).B > 200);
                }
            }
        }

        [Fact]
        public void A_camera_capture_is_added_as_a_photo()
        {
            using (MainForm form = Open())
            {
                WhenShown<CameraForm>(camera => ((Button)camera.Controls["btnCapture"]).PerformClick());
                form.CapturePhoto();

                PhotoItem photo = Assert.Single(form.photoManager.Items);
                Assert.StartsWith("拍照", photo.DisplayName);
                SizeOf(photo.FileInfo.FullName);
                Assert.True(File.Exists(photo.FileInfo.FullName + ".thumb"));
            }
        }

        [Fact]
        public void A_new_order_is_laid_out_uploaded_and_created_on_the_server()
        {
            string[] files = MakePictures("a.png", "b.bmp", "c.jpg");
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(files);
                form.photoManager.Items[0].PhotoSpecId = 2;
                form.photoManager.Items[0].DevelopCount = 2;
                form.photoManager.Items[2].Canceled = true;
                form.photoManager.ClientOrderName = "order-" + Guid.NewGuid().ToString("N");
                form.photoManager.DevRequestLines = new[] { "光面", "无边" };
                string workDir = form.photoManager.Items[0].FileInfo.DirectoryName;
                decimal balance = GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance;

                SendingMode mode = GlobalsHelper.GetSendingModes(GlobalsHelper.VerifyOrderTerms(form.photoManager.DevelopExpend))[0];
                Guid orderId = form.orderManager.AddNewOrder(form.photoManager, mode, new ConsigneeInfo { Consignee = "张三", Address = "天河路1号", Phone = "020-12345678" });

                // 上传在后台线程，全部成功并创建订单后才删除照片的工作目录
                for (int i = 0; i < 300 && Directory.Exists(workDir); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.False(Directory.Exists(workDir));
                string uploads = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads",
                    GlobalsHelper.Customer.CustomerId.ToString("N"), orderId.ToString("N"));
                Assert.Equal(2, Directory.GetFiles(uploads).Length);
                Assert.Equal(balance - 2.80m, GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance);

                string orderDir = Path.Combine(Application.StartupPath, "Orders", form.photoManager.ClientOrderName);
                Assert.True(File.Exists(Path.Combine(orderDir, "6寸--2", "[1]a.png")));
                Assert.True(File.Exists(Path.Combine(orderDir, "5寸--1", "[2]b.bmp")));
                Assert.Equal("光面;无边;", File.ReadAllText(Path.Combine(orderDir, "order.txt")));

                Application.DoEvents();
                Assert.Equal(100, form.orderManager.UploadedOrderItemPercentProgress);
                ListViewItem row = Find<ListView>(form, "lvOrders").Items.Cast<ListViewItem>().Single();
                Assert.Equal("完成上传", row.SubItems[1].Text);
                Assert.Equal("100%", row.SubItems[2].Text);
                Directory.Delete(orderDir, true);
            }
        }
    }
}
