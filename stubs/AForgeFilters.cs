// Stand-in for AForge.NET's rotation filters (AForge.Imaging.Filters): the same filter names,
// drawn with System.Drawing. A positive angle turns the picture counter-clockwise.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace AForge.Imaging.Filters
{
    public interface IFilter
    {
        /// <summary>
        /// Returns a new bitmap; the source is left as it was.
        /// </summary>
        Bitmap Apply(Bitmap image);
    }

    public abstract class FilterRotate : IFilter
    {
        readonly double angle;

        protected FilterRotate(double angle)
        {
            this.angle = angle;
            this.FillColor = Color.Black;
        }

        /// <summary>
        /// Colour of the area the turned picture leaves uncovered.
        /// </summary>
        public Color FillColor { get; set; }

        /// <summary>
        /// True keeps the source size (corners are cut); false grows to hold the whole picture.
        /// </summary>
        public bool KeepSize { get; set; }

        protected abstract InterpolationMode Interpolation { get; }

        public Bitmap Apply(Bitmap image)
        {
            double radians = angle * Math.PI / 180;
            double cos = Math.Abs(Math.Cos(radians)), sin = Math.Abs(Math.Sin(radians));
            int width = image.Width, height = image.Height;
            if (!KeepSize)
            {
                width = (int)Math.Round(image.Width * cos + image.Height * sin);
                height = (int)Math.Round(image.Width * sin + image.Height * cos);
            }
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.Clear(FillColor);
                g.InterpolationMode = Interpolation;
                g.TranslateTransform(width / 2f, height / 2f);
                // Graphics turns clockwise for a positive angle, since y runs downwards.
                g.RotateTransform((float)-angle);
                g.DrawImage(image, -image.Width / 2f, -image.Height / 2f, image.Width, image.Height);
            }
            return result;
        }
    }

    public class RotateNearestNeighbor : FilterRotate
    {
        public RotateNearestNeighbor(double angle) : base(angle) { }

        protected override InterpolationMode Interpolation
        {
            get { return InterpolationMode.NearestNeighbor; }
        }
    }

    public class RotateBilinear : FilterRotate
    {
        public RotateBilinear(double angle) : base(angle) { }

        protected override InterpolationMode Interpolation
        {
            get { return InterpolationMode.Bilinear; }
        }
    }

    public class RotateBicubic : FilterRotate
    {
        public RotateBicubic(double angle) : base(angle) { }

        protected override InterpolationMode Interpolation
        {
            get { return InterpolationMode.Bicubic; }
        }
    }
}
