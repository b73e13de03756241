/*
 * Opens MainForm against the shared server and checks what it shows and how it handles photos:
 * adding pictures as JPEG work copies with thumbnails, pricing the subtotal, rotating, camera
 * capture, and placing and uploading an order. Pictures are generated in a per-instance temporary
 * folder. Modal dialogs (RotateForm, CameraForm, message boxes) are handled by WinForms timers
 * started before the blocking call, because that call returns only after the dialog closes.
 * WhenShown acts once and stops, while AnswerMessageBoxes keeps answering until it is disposed.
 * Some checks reach protected or private members through reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using jalvivik.client.Model;
using jalvivik.client.Utils;
using cp.shared.utils;
using Xunit;

namespace jalvivik.client.Tests
{
    [Collection("ClientService")]
    public class MainFormTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "cpmain-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Each picture is 400×300, sky blue, with a red 60×60 square in the top-left corner so a
        /// rotation can be seen. The format follows the extension, and any other extension is saved
        /// as JPEG.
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
                    bitmap.Save(path, name.EndsWith(".png") ? ImageFormat.Png : name.EndsWith(".bmp") ? ImageFormat.Bmp : ImageFormat.Jpeg);
                }
                return path;
            }).ToArray();
        }

        static MainForm Open()
        {
            MainForm form = new MainForm(null);
            form.Show();
            // Processes the messages queued by Show before the test reads any control.
            Application.DoEvents();
            return form;
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            // Unlike the other Find helpers, Single() also fails when two controls share the name.
            return (T)form.Controls.Find(name, true).Single();
        }

        static void Pick(MainForm form, params int[] indexes)
        {
            ListView photos = Find<ListView>(form, "lvPhotos");
            photos.SelectedItems.Clear();
            foreach (int index in indexes)
            {
                photos.Items[index].Selected = true;
            }
        }

        // 模态对话框出现后在它的消息循环里操作它
        static void WhenShown<T>(Action<T> act) where T : Form
        {
            // Polls every 200 ms and stops before acting, so act runs only once even if the dialog
            // stays open while act runs.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault();
                // The Visible check waits until ShowDialog has actually displayed the dialog, not
                // just created it.
                if (dialog != null && dialog.Visible)
                {
                    timer.Stop();
                    act(dialog);
                }
            };
            timer.Start();
        }

        // 计时器按“确定”关掉消息框，并记下它们的标题
        internal static Timer AnswerMessageBoxes(List<string> captions)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                // Only forms whose type is nested in MessageBox count as message boxes. ToArray
                // takes a snapshot because answering a box closes it and changes OpenForms;
                // captions are kept in the order the boxes were answered.
                foreach (Form message in Application.OpenForms.Cast<Form>().Where(f => f.GetType().DeclaringType == typeof(MessageBox)).ToArray())
                {
                    captions.Add(message.Text);
                    message.DialogResult = DialogResult.OK;
                }
            };
            timer.Start();
            return timer;
        }

        static Size SizeOf(string file)
        {
            // Reading the bytes first keeps the file from staying locked by the Image. The format
            // check makes every inspected file, including ".thumb" files, prove it is a real JPEG.
            using (Image image = Image.FromStream(new MemoryStream(File.ReadAllBytes(file))))
            {
                Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                return image.Size;
            }
        }

        [Fact]
        public void Main_window_shows_the_shop_the_customer_and_unexpired_notices()
        {
            using (MainForm form = Open())
            {
                Assert.Equal("乐印冲印在线客户端", Find<Label>(form, "lblTitle").Text);
                Assert.Equal("欢迎您，张三（普通会员）", Find<Label>(form, "lblCustomer").Text);
                // Only one notice title is expected, so any other notices from the server must be
                // filtered out.
                Assert.Equal(new[] { "新年冲印八折" }, Find<ListBox>(form, "lstNotices").Items.Cast<Notice>().Select(notice => notice.Title));
            }
        }

        [Fact]
        public void A_second_start_brings_the_window_back()
        {
            using (MainForm form = Open())
            {
                Assert.Equal(Program.ApplicationName, form.Text);
                form.WindowState = FormWindowState.Minimized;
                form.Hide();
                // WndProc is protected, so reflection calls it directly with the message a second
                // instance would send. The hidden, minimized form must come back visible and in
                // the Normal state.
                typeof(MainForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { Message.Create(form.Handle, WinHelper.WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero) });
                Assert.True(form.Visible);
                Assert.Equal(FormWindowState.Normal, form.WindowState);
            }
        }

        [Fact]
        public void Added_png_bmp_and_jpeg_become_jpeg_photos_with_thumbnails()
        {
            using (MainForm form = Open())
            {
                string[] files = MakePictures("a.png", "b.bmp", "c.jpg");
                // 不是图片的文件只被略过，并提示一次
                string notes = Path.Combine(dir, "notes.jpg");
                File.WriteAllText(notes, "not a picture");
                List<string> captions = new List<string>();
                using (AnswerMessageBoxes(captions))
                {
                    // The text file sits between real pictures; it must be skipped with a single
                    // message while the others are still added in order.
                    form.AddPhotoFiles(new[] { files[0], notes, files[1], files[2] });
                }

                Assert.Equal(new[] { "添加照片" }, captions);
                Assert.Equal(new[] { "a.png", "b.bmp", "c.jpg" }, form.photoManager.Items.Select(item => item.DisplayName));
                foreach (PhotoItem item in form.photoManager.Items)
                {
                    // Each work copy sits under StartupPath\Work, in a subfolder that
                    // ImageHelper.GetTempPath derives from the source file's full path.
                    Assert.Equal(Path.Combine(Application.StartupPath, "Work", ImageHelper.GetTempPath(item.SourceFileInfo.FullName)), item.FileInfo.DirectoryName);
                    Assert.Equal(new Size(400, 300), SizeOf(item.FileInfo.FullName));
                    // The thumbnail keeps the 4:3 ratio at a height of 201: 400×201/300 = 268.
                    Assert.Equal(new Size(268, 201), SizeOf(item.FileInfo.FullName + ".thumb"));
                    Assert.Equal(1, item.DevelopCount);
                    Assert.Equal(GlobalsHelper.GetDefaultPhotoSpec().PhotoSpecId, item.PhotoSpecId);
                }
                // One thumbnail image per photo in the list view.
                Assert.Equal(3, Find<ListView>(form, "lvPhotos").LargeImageList.Images.Count);

                // 写不出 JPEG 时报错，不交回一个没写成的文件
                string blocked = Path.Combine(dir, "blocked");
                // A directory already occupies the output name "a.png.jpg" (source name plus
                // ".jpg"), so writing there must raise IOException.
                Directory.CreateDirectory(Path.Combine(blocked, "a.png.jpg"));
                Assert.Throws<IOException>(() => ImageHelper.ConvertToJpeg(files[0], blocked));

                // 转换后原位图即被释放：反复转换同一张 32 位 PNG，内存不随次数增长
                string big = Path.Combine(dir, "big.png");
                using (Bitmap bitmap = new Bitmap(2000, 1500))
                {
                    bitmap.Save(big, ImageFormat.Png);
                }
                // The first conversion runs outside the measurement so one-time allocations aren't
                // counted. A 2000×1500 bitmap at 4 bytes per pixel is about 11.4 MiB, so keeping
                // each of 10 copies would pass the 60 MiB limit.
                ImageHelper.ConvertToJpeg(big, dir);
                long before = Process.GetCurrentProcess().WorkingSet64;
                for (int i = 0; i < 10; i++)
                {
                    ImageHelper.ConvertToJpeg(big, dir);
                }
                Assert.True(Process.GetCurrentProcess().WorkingSet64 - before < 60 * 1048576);
            }
        }

        [Fact]
        public void Spec_count_and_not_printed_change_the_subtotal_at_the_servers_prices()
        {
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(MakePictures("a.png", "b.bmp", "c.jpg"));
                Pick(form, 0);
                // Photo 0 gets spec id 2 with a count of 3, photo 1 is marked not printed, and
                // photo 2 keeps the defaults.
                Find<ComboBox>(form, "cmbSpec").SelectedValue = 2;
                Find<NumericUpDown>(form, "nudCount").Value = 3;
                Pick(form, 1);
                Find<CheckBox>(form, "chkCanceled").Checked = true;
                Pick(form, 2, 0); // 多选只显示第一张的设置，不改其他几张
                // 6寸 1.00×3，5寸 0.80×1，不印的不计
                Assert.Equal(new[] { "6寸|3|3.00", "5寸|1|0.80", "总计：|4|3.80" }, Find<ListView>(form, "lvSubtotal").Items.Cast<ListViewItem>()
                    .Select(row => string.Join("|", row.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text))));
            }
        }

        [Fact]
        public void Rotating_left_by_90_turns_the_jpeg_and_its_thumbnail()
        {
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(MakePictures("a.png"));
                Pick(form, 0);
                // Armed before the call, because RotateSelectedPhotos blocks in RotateForm's modal
                // loop.
                WhenShown<RotateForm>(rotate =>
                {
                    rotate.Controls["txtAngle"].Text = "90";
                    ((CheckBox)rotate.Controls["chkKeepSize"]).Checked = false;
                    ((Button)rotate.Controls["btnYes"]).PerformClick();
                });
                form.RotateSelectedPhotos(RotateDirection.Left);

                string jpeg = form.photoManager.Items[0].FileInfo.FullName;
                // Turning by 90° swaps the size to 300×400. The thumbnail keeps a height of 201,
                // so its width is 300×201/400 = 150.75, which gives 150.
                Assert.Equal(new Size(300, 400), SizeOf(jpeg));
                Assert.Equal(new Size(150, 201), SizeOf(jpeg + ".thumb"));
                // 逆时针转 90°：左上角的红块到了左下角
                using (Bitmap bitmap = new Bitmap(new MemoryStream(File.ReadAllBytes(jpeg))))
                {
                    // Loose red thresholds allow for JPEG error. The corner that was red at
                    // (20,20) must now be pale, and the bottom-left corner must be red.
                    Assert.True(bitmap.GetPixel(20, 380).R > 200 && bitmap.GetPixel(20, 20).R < 160);
                }
            }
        }

        [Fact]
        public void A_camera_capture_is_added_as_a_photo()
        {
            using (MainForm form = Open())
            {
                WhenShown<CameraForm>(camera => ((Button)camera.Controls["btnCapture"]).PerformClick());
                // Blocks until the timer's capture click lets CameraForm close.
                form.CapturePhoto();

                PhotoItem photo = Assert.Single(form.photoManager.Items);
                Assert.StartsWith("拍照", photo.DisplayName);
                SizeOf(photo.FileInfo.FullName);
                SizeOf(photo.FileInfo.FullName + ".thumb");

                // 不拍照就关掉窗体，摄像头也随之关闭
                CameraForm closed = null;
                WhenShown<CameraForm>(camera => { closed = camera; camera.Close(); });
                form.CapturePhoto();
                // Reads CameraForm's private wc field, then that object's private timer. A stopped
                // timer after closing without a capture is taken as the camera being off.
                object webcam = typeof(CameraForm).GetField("wc", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(closed);
                Assert.False(((Timer)webcam.GetType().GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(webcam)).Enabled);
                Assert.Single(form.photoManager.Items);
            }
        }

        [Fact]
        public void A_new_order_is_laid_out_uploaded_and_created_on_the_server()
        {
            using (MainForm form = Open())
            {
                form.AddPhotoFiles(MakePictures("a.png", "b.bmp", "c.jpg"));
                form.photoManager.Items[0].PhotoSpecId = 2;
                form.photoManager.Items[0].DevelopCount = 2;
                form.photoManager.Items[2].Canceled = true;
                form.photoManager.ClientOrderName = "order-" + Guid.NewGuid().ToString("N");
                form.photoManager.DevRequestLines = new[] { "光面", "无边" };
                string workDir = form.photoManager.Items[0].FileInfo.DirectoryName;
                // The balance is read before ordering so the charge can be measured afterwards.
                decimal balance = GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance;

                // Uses the first sending mode offered for this order's DevelopExpend.
                SendingMode mode = GlobalsHelper.GetSendingModes(GlobalsHelper.VerifyOrderTerms(form.photoManager.DevelopExpend))[0];
                Guid orderId = form.orderManager.AddNewOrder(form.photoManager, mode, new ConsigneeInfo());

                // Uploading runs in the background. The test waits up to 300×100 ms = 30 s for the
                // work folder to disappear and takes that as the end of the upload.
                for (int i = 0; i < 300 && Directory.Exists(workDir); i++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.False(Directory.Exists(workDir));
                // Only 2 files reach the server's uploads/{customer}/{order} folder because the
                // canceled third photo isn't sent.
                Assert.Equal(2, Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads",
                    GlobalsHelper.Customer.CustomerId.ToString("N"), orderId.ToString("N"))).Length);
                // 2.80 = 2×1.00 for the 6寸 photo + 1×0.80 for the 5寸 photo; the canceled photo
                // costs nothing, and the chosen mode adds no charge.
                Assert.Equal(balance - 2.80m, GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance);

                string orderDir = Path.Combine(Application.StartupPath, "Orders", form.photoManager.ClientOrderName);
                // The local order folder has one subfolder per spec and count, named
                // "spec--count", and each file name is prefixed with its [sequence]. order.txt
                // joins the requirement lines with a trailing ";" after each.
                Assert.True(File.Exists(Path.Combine(orderDir, "6寸--2", "[1]a.png")));
                Assert.True(File.Exists(Path.Combine(orderDir, "5寸--1", "[2]b.bmp")));
                Assert.Equal("光面;无边;", File.ReadAllText(Path.Combine(orderDir, "order.txt")));

                // Lets queued progress updates reach the order list before it is read.
                Application.DoEvents();
                Assert.Equal(100, form.orderManager.UploadedOrderItemPercentProgress);
                ListViewItem row = Find<ListView>(form, "lvOrders").Items[0];
                Assert.Equal("完成上传 100%", row.SubItems[1].Text + " " + row.SubItems[2].Text);
            }
        }
    }
}
