/*
 * Represents one photo in an order: its files, print count, cancel flag and scaling. It also
 * carries a photo spec id, which PhotoManager uses to get the spec's name and develop price
 * through GlobalsHelper. New items start with the default spec, which is read once when the type
 * is first used.
 */
using System;
using System.IO;
using jalvivik.client.Manager;
using jalvivik.client.Model;
using jalvivik.client.Utils;

namespace jalvivik.client.Model
{
    [Serializable]
    public class PhotoItem
    {
        /// <summary>
        /// Read once, when the type is initialised, and shared by every item.
        /// </summary>
        static PhotoSpec defaultPhotoSpec = GlobalsHelper.GetDefaultPhotoSpec();
        private PhotoItem()
        {
            this.PhotoSpecId = defaultPhotoSpec.PhotoSpecId;
        }

        public PhotoItem(PhotoManager photoManager)
            : this()
        {
            PhotoManager = photoManager;
        }

        public PhotoManager PhotoManager { get; set; }

        public string DisplayName { get; set; }

        public FileInfo SourceFileInfo { get; set; }

        public FileInfo FileInfo { get; set; }

        public int Sequence { get; set; }

        public int DevelopCount { get; set; }

        public bool Canceled { get; set; }

        public bool FullShot { get; set; }

        public PhotoScaleInfo ScaleInfo { get; set; }

        /// <summary>
        /// Looked up on each read, and a spec id of 0 throws. PhotoSpecName reads through here, so
        /// it throws in that case too.
        /// </summary>
        public PhotoSpec CurPhotoSpec
        {
            get
            {
                if (PhotoSpecId == 0)
                {
                    throw new ArgumentOutOfRangeException("PhotoSpceId");
                }
                return GlobalsHelper.GetPhotoSpec(PhotoSpecId);
            }
        }

        /// <summary>
        /// 照片规格编号
        /// </summary>
        public int PhotoSpecId { get; set; }

        /// <summary>
        /// 照片规格名
        /// </summary>
        public string PhotoSpecName
        {
            get
            {
                return CurPhotoSpec.DisplayName;
            }
        }

        /// <summary>
        /// 冲印单价
        /// </summary>
        public decimal DevelopPrice
        {
            get
            {
                // Makes the same zero check as CurPhotoSpec, but throws ArgumentNullException.
                // PhotoManager's totals read this property for every confirmed item.
                if (PhotoSpecId == 0)
                {
                    throw new ArgumentNullException("photoSpecId");
                }
                return GlobalsHelper.GetDevelopPrice(PhotoSpecId);
            }
        }
    }
}
