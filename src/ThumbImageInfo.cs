/*
 * Builds a JPEG thumbnail from an image file as soon as it is constructed. The constructor scales
 * the source to fit within 268 by 201 pixels while keeping its aspect ratio. It records the width
 * ratio in ScaleNumber and saves the result at quality 100 to the thumbnail path. All work happens
 * in the constructor, so FileName and ScaleNumber are set once and stay fixed.
 */
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using jalvivik.client.Utils;

namespace jalvivik.client
{
    internal class ThumbImageInfo
    {
        public string FileName { get; private set; }
        public double ScaleNumber { get; private set; }

        public ThumbImageInfo(string oriFileName, string thumbImageFilename)
        {
            this.FileName = thumbImageFilename;
            // The scaled bitmap is the only image that outlives ScaleBitmap; the source image is
            // released inside that method.
            using (Bitmap bitmap = ScaleBitmap(oriFileName, 268, 201))
            {
                SaveImage(bitmap, FileName);

                bitmap.Dispose();
            }
        }

        private Bitmap ScaleBitmap(string fileName, int w, int h)
        {
            // GDI+ keeps the source file locked until img is disposed further down.
            Image img = Image.FromFile(fileName, false);
            //图片原始宽高
            int width = img.Width;
            int height = img.Height;
            //原始宽高比
            double aspectWh = (double)width / height;
            int tw = 0, th = 0;
            if (width >= height)
            {
                //以宽为准
                tw = w;
                // A 4000x3000 source gives aspectWh 1.333, so tw = 268 and th = (int)(268 / 1.333)
                // = 201.
                th = (int)(tw / aspectWh);
                // A wide but nearly square source can still come out too tall; for example
                // 1000x1000 gives th = 268, which is capped to 201, and tw becomes 201.
                if (th > h)
                {
                    th = h;
                    tw = (int)(th * aspectWh);
                }
            }
            else
            {
                //以高为准
                th = h;
                // A 3000x4000 source gives th = 201 and tw = (int)(201 * 0.75) = 150.
                tw = (int)(th * aspectWh);
                if (tw > w)
                {
                    th = (int)(tw / aspectWh);
                }
            }

            // Ratio of thumbnail width to original width; for example 268 / 4000 = 0.067.
            ScaleNumber = (double)tw / width; //待会需要ScaleBitmap比例
            Bitmap bm = new Bitmap(tw, th);
            Graphics grc = Graphics.FromImage(bm);
            grc.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;
            grc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            //设置背景透明
            grc.Clear(Color.Transparent);

            Rectangle destRect = new Rectangle(0, 0, tw, th);
            Rectangle srcRect = new Rectangle(0, 0, width, height);
            grc.DrawImage(img, destRect, srcRect, GraphicsUnit.Pixel);
            //必须释放资源
            grc.Dispose();
            img.Dispose();

            return bm;
        }

        private void SaveImage(Bitmap bitmap, string fileName)
        {
            //设置参数
            EncoderParameters ep = new EncoderParameters(1);
            // JPEG quality is passed as a long, and 100 is the top of its 0 to 100 scale.
            EncoderParameter ep1 = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 100L);
            ep.Param[0] = ep1;
            ImageCodecInfo myImageCodecInfo = ImageHelper.GetImageCodecInfo(ImageFormat.Jpeg);
            bitmap.Save(fileName, myImageCodecInfo, ep);

            bitmap.Dispose();
        }

    }
}
