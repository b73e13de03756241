using System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 对照片进行缩放的信息
    /// </summary>
    [Serializable]
    public class PhotoScaleInfo
    {
        /// <summary>
        /// True exactly when ScaleValue has a value. A value of 1 still counts as scaling, and null
        /// means no scaling.
        /// </summary>
        public bool Scale {
            get {
                if (ScaleValue.HasValue) {
                    return true;
                }
				return false;
            }
        }

        /// <summary>
        /// 缩放系数，大于1代表放大，小于1代表缩小
        /// </summary>
        public double? ScaleValue { get; set; }

        /// <summary>
        /// 剪切起点的x值
        /// </summary>
        public int CutX { get; set; }

        /// <summary>
        /// 剪切起点的y值
        /// </summary>
        public int CutY { get; set; }
        /// <summary>
        /// 剪切后的宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 剪切后的高度
        /// </summary>
        public int Height { get; set; }
    }
}
