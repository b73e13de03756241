using System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 存储主机：Type 1 为本地，0 为外部；照片上传到 UploadUrl。
    /// </summary>
    [Serializable]
    public class StorageHost
    {
        public Guid StorageHostId { get; set; }

        public int Type { get; set; }

        public string UploadUrl { get; set; }
    }
}
