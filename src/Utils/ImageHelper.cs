/*
 * Image helpers for the client: turning ImageList images into icons, finding GDI+ encoders,
 * scaling a bitmap to fit a box, saving with a quality setting, hashing a path into a hex key and
 * converting photos to 24-bit JPEG copies. ConvertToJpeg loads a file with FreeImage. A non-JPEG
 * source is re-encoded through FreeImage; a 24-bit JPEG is copied; any other JPEG is re-saved
 * through GDI+ with the encoder from GetImageCodecInfo, which SaveImage also uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using FreeImageAPI;

namespace jalvivik.client.Utils
{
    public class ImageHelper 
    {
        /// <summary>
        /// A null or empty list throws ArgumentException. Each of the count images from index on is
        /// saved to an in-memory GIF, reloaded as a Bitmap and turned into an icon through its
        /// handle. With 10 images and index 4, count can be at most 6; a count of 7 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Icon[] GetLoadingIcons(ImageList imageList, int index, int count)
        {
            if (imageList == null || imageList.Images.Count <= 0)
                throw new ArgumentException("imageList");
            int imageListImageCount = imageList.Images.Count;
            if (index >= imageListImageCount)
                throw new ArgumentOutOfRangeException("index");
            if (imageListImageCount - index < count)
                throw new ArgumentOutOfRangeException("count");

            List<Icon> icons = new List<Icon>();
            for (int i = index; i < (index + count); i++)
            {
                using (MemoryStream imageMs = new MemoryStream())
                {
                    imageList.Images[i].Save(imageMs, ImageFormat.Gif);
                    using (Bitmap bitmap = new Bitmap(imageMs))
                    {
                        Icon icon = Icon.FromHandle(bitmap.GetHicon());
                        icons.Add(icon);
                    }
                    imageMs.Close();
                }
            }
            return icons.ToArray();
        }

        /// <summary>
        /// Returns the first installed encoder whose FormatID equals the format's Guid, or null
        /// when none matches.
        /// </summary>
        public static ImageCodecInfo GetImageCodecInfo(ImageFormat format)
        {
            ImageCodecInfo result = null;
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo encoder in imageEncoders)
            {
                if (encoder.FormatID == format.Guid)
                {
                    result = encoder;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Fits the image inside w by h, keeps its aspect ratio and fills the limiting side.
        /// 4000x3000 into 200x200 gives 200x150. 4000x1000 into 200x40 first gives 200x50, which is
        /// too tall, so it becomes 160x40. The source bitmap is not disposed; the caller owns both
        /// it and the result.
        /// </summary>
        public static Bitmap ScaleBitmap(Bitmap b, int w, int h)
        {
            int ow = b.Width;
            int oh = b.Height;
            double ratio = (double)ow / oh;

            int width = 0;
            int height = 0;

            if (ow >= oh)
            {
                width = w;
                height = (int)(width / ratio);
                if (height > h)
                {
                    height = h;
                    width = (int)(height * ratio);
                }
            }
            else
            {
                height = h;
                width = (int)(height * ratio);
                if (width > w)
                {
                    width = w;
                    height = (int)(width / ratio);
                }
            }
            Bitmap newBitmap = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(newBitmap);
            g.InterpolationMode = InterpolationMode.High;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.Clear(System.Drawing.Color.Transparent);
            g.DrawImage(b,
                new System.Drawing.Rectangle(0, 0, width, height),
                new System.Drawing.Rectangle(0, 0, ow, oh),
                System.Drawing.GraphicsUnit.Pixel);
            g.Dispose();

            return newBitmap;

        }

        /// <summary>
        /// Encodes with the given quality value through the encoder found for imageFormat, then
        /// disposes the passed bitmap, so callers must not use that bitmap after this call.
        /// </summary>
        public static void SaveImage(Bitmap bitmap, string fileName, ImageFormat imageFormat, int quality)
        {
            //保存图片时设置压缩质量  
            EncoderParameters encoderParams = new EncoderParameters();
            EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
            encoderParams.Param[0] = encoderParam;

            //获得包含有关内置图像编码解码器的信息的ImageCodecInfo 对象.  
            ImageCodecInfo imageCodecInfo = GetImageCodecInfo(imageFormat);
            //参数:Save(文件名,硬编码器:描述如何编码特定图像格式的对象,对象访问JPEG图像质量)  
            bitmap.Save(fileName, imageCodecInfo, encoderParams);
            bitmap.Dispose();
        }

        /// <summary>
        /// Returns the lowercase 32-character hex MD5 of the UTF-8 bytes of the file's folder path
        /// when the file exists, or of the given string itself otherwise, so every existing file in
        /// one folder maps to the same value.
        /// </summary>
        public static string GetTempPath(string oriImageFile)
        {
            string thumbnailImagePath;
            FileInfo fileInfo = new FileInfo(oriImageFile);
            if (fileInfo.Exists)
                thumbnailImagePath = fileInfo.DirectoryName;
            else
                thumbnailImagePath = oriImageFile;

            byte[] fileNameByte = System.Text.Encoding.UTF8.GetBytes(thumbnailImagePath);
            MD5 md5 = MD5.Create();
            byte[] fileHash = md5.ComputeHash(fileNameByte);
            string tempPath = BytesToHexString(fileHash);
            return tempPath;
        }

        /// <summary>
        /// Writes two lowercase hex digits per byte; null input gives null.
        /// </summary>
        private static string BytesToHexString(byte[] bytes)
        {
            if (bytes == null) return null;
            System.Text.StringBuilder hex = new System.Text.StringBuilder(bytes.Length * 2);
            for (int i = 0; i < bytes.Length; i++)
                hex.AppendFormat("{0:x2}", bytes[i]);
            return hex.ToString();
        } 

        /// <summary>
        /// Converts each file and overwrites the input array in place with the new paths; the array
        /// returned is that same array.
        /// </summary>
        public static string[] ConvertToJpeg(string[] oriFileNames, string destDir)
        {
            if (oriFileNames == null)
                throw new ArgumentNullException("oriFileNames");
            for (int i = 0; i < oriFileNames.Length; i++)
            {
                oriFileNames[i] = ConvertToJpeg(oriFileNames[i], destDir);
            }
            return oriFileNames;
        }

        /// <summary>
        /// The destination sits in destDir, which is created if missing, and keeps the source file
        /// name with its extension lowercased. FreeImage detects the format, and BMP, PSD, TIFF,
        /// PNG, GIF and unrecognised files get ".jpg" appended, so "a.PNG" becomes "a.png.jpg".
        /// </summary>
        public static string ConvertToJpeg(string oriFileName, string destDir)
        {
            if(!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);
            string destName = string.Empty;
            FileInfo oriFileInfo = new FileInfo(oriFileName);
            string destBaseName = oriFileInfo.Name;
            destBaseName = destBaseName.Substring(0, destBaseName.LastIndexOf(".")) + oriFileInfo.Extension.ToLower();
            destName = Path.Combine(destDir, destBaseName);
            //图片的比特率是8bpp,或没有带调色板,或者其他比特率的图片，以及依赖于硬件的比特率，以及Exif的比特率比常规的比特率大(调色板比特率大于32bpp)
            FREE_IMAGE_FORMAT imageFormat = FREE_IMAGE_FORMAT.FIF_UNKNOWN;
            FIBITMAP dib = FreeImage.LoadEx(oriFileName, ref imageFormat);
            if (dib.IsNull)
            {
                throw new NullReferenceException("dib null, can not open photo:" + oriFileName);
            }

            switch (imageFormat)
            {
                case FREE_IMAGE_FORMAT.FIF_BMP:
                case FREE_IMAGE_FORMAT.FIF_PSD:
                case FREE_IMAGE_FORMAT.FIF_TIFF:
                case FREE_IMAGE_FORMAT.FIF_PNG:
                case FREE_IMAGE_FORMAT.FIF_GIF:
                case FREE_IMAGE_FORMAT.FIF_UNKNOWN:
                    destName = destName + ".jpg";
                    break;
            }

            // bpp keeps the source depth, so the JPEG branch below can still tell whether the file
            // was already 24-bit after any conversion. The source bitmap is unloaded once converted.
            uint bpp = FreeImage.GetBPP(dib);
            if (bpp != 24)
            {
                dib = FreeImage.ConvertColorDepth(dib,FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP, true);
            }

            if (imageFormat != FREE_IMAGE_FORMAT.FIF_JPEG)
            {
                // The final true unloads dib after saving. A format that is neither in the switch
                // nor JPEG is also written as JPEG data, under its lowercased original name.
                if (!FreeImage.SaveEx(ref dib,
                    destName,
                    FREE_IMAGE_FORMAT.FIF_JPEG,
                    FREE_IMAGE_SAVE_FLAGS.JPEG_QUALITYSUPERB,
                    FREE_IMAGE_COLOR_DEPTH.FICD_24_BPP,
                    true))
                {
                    throw new IOException("can not save photo:" + destName);
                }

            }
            else
            {
                // A JPEG source no longer needs the loaded bitmap. A 24-bit file is copied byte
                // for byte, overwriting any existing destination; other depths are re-encoded by
                // GDI+ with a ColorDepth of 24.
                FreeImage.UnloadEx(ref dib);
                if (bpp == 24)
                {
                    File.Copy(oriFileName, destName, true);
                }
                else
                {
                    using (Bitmap bitmap = new Bitmap(oriFileName, false))
                    {
                        EncoderParameters encoderParams = new EncoderParameters(1);
                        EncoderParameter encoderParam = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24);
                        encoderParams.Param[0] = encoderParam;
                        bitmap.Save(destName, GetImageCodecInfo(ImageFormat.Jpeg), encoderParams);
                    }
                }
            }


            return destName;
        }
    }
}
