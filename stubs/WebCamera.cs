// Stand-in for the maker's webcam wrapper (jalvivik.shared.utils.camera): no camera device here,
// so it draws generated frames (a moving disc and the time) into the given window.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace jalvivik.shared.utils.camera
{
    /// <summary>
    /// Draws a new generated frame every 100 ms into the control behind the given window handle
    /// once StartWebCam runs, and keeps the latest frame so Capture can copy it. CloseWebcam stops
    /// the timer.
    /// </summary>
    public class WebCamera
    {
        readonly IntPtr handle;
        readonly int width, height;
        readonly Timer timer = new Timer();
        Bitmap frame;
        int tick;

        public WebCamera(IntPtr handle, int width, int height)
        {
            this.handle = handle;
            this.width = width;
            this.height = height;
            timer.Interval = 100;
            timer.Tick += (sender, e) => NextFrame();
        }

        public void StartWebCam()
        {
            NextFrame();
            timer.Start();
        }

        /// <summary>
        /// A copy of the frame now on screen.
        /// </summary>
        public Bitmap Capture()
        {
            return new Bitmap(frame);
        }

        public void CloseWebcam()
        {
            timer.Stop();
        }

        void NextFrame()
        {
            Bitmap next = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(next))
            {
                g.Clear(Color.FromArgb(40, 60, 90));
                int x = (tick * 7) % Math.Max(1, width - 60);
                g.FillEllipse(Brushes.Orange, x, height / 2 - 30, 60, 60);
                g.DrawString(DateTime.Now.ToString("HH:mm:ss.f"), SystemFonts.DefaultFont, Brushes.White, 8, 8);
            }
            tick++;
            Bitmap old = frame;
            frame = next;
            if (old != null)
            {
                old.Dispose();
            }
            Control target = Control.FromHandle(handle);
            if (target != null)
            {
                using (Graphics g = target.CreateGraphics())
                {
                    g.DrawImage(frame, 0, 0);
                }
            }
        }
    }
}
