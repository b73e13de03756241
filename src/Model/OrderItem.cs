/*
 * Links one photo to an upload. The item gets its own Guid, starts in WaitStart state and has
 * empty form fields. The path it uploads is always read live from the photo's file.
 */
using System;
using System.Collections.Specialized;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 订单中的一张照片：上传时以 RequestParameters 为表单字段，把 FilePath 的文件发往订单的 UploadUrl。
    /// </summary>
    public class OrderItem
    {
        public OrderItem(OrderContext order, PhotoItem photoItem)
        {
            this.PhotoItem = photoItem;
            this.OrderItemId = Guid.NewGuid();
            // Each new item starts as WaitStart with an empty RequestParameters collection for the
            // caller to fill.
            this.UpdateState = UploadState.WaitStart;
            this.RequestParameters = new NameValueCollection();
        }

        public Guid OrderItemId { get; private set; }

        public PhotoItem PhotoItem { get; private set; }

        public UploadState UpdateState { get; set; }

        public NameValueCollection RequestParameters { get; private set; }

        /// <summary>
        /// 照片转换后的 JPEG 文件
        /// </summary>
        public string FilePath
        {
            get { return PhotoItem.FileInfo.FullName; }
        }
    }
}
