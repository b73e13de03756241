namespace jalvivik.client.Model
{
    /// <summary>
    /// Upload State<br />
    /// 上传状态
    /// </summary>
    public enum UploadState
    {
        /// <summary>
        /// Wait start.<br />
        /// 等待上传。
        /// </summary>
        WaitStart = 0,

        /// <summary>
        /// Running.<br />
        /// 正在上传。
        /// </summary>
        Running = 1,

        /// <summary>
        /// Paned.<br />
        /// 上传挂起中。
        /// </summary>
        Pending = 2,

        /// <summary>
        /// Error.<br />
        /// 上传出错。
        /// </summary>
        Error = 4,

        /// <summary>
        /// Finished.<br />
        /// 完成上传。
        /// </summary>
        Finished = 8,
    }

    /// <summary>
    /// 相片质量
    /// </summary>
    public enum PhotoQuality
    {
        /// <summary>
        /// 好
        /// </summary>
        Good = 1,

        /// <summary>
        /// 中
        /// </summary>
        Middle = 2,

        /// <summary>
        /// 差
        /// </summary>
        Low = 3,
    }

    /// <summary>
    /// 订单类型
    /// </summary>
    public enum OrderType
    {
        /// <summary>
        /// 普通冲洗
        /// </summary>
        BaseDevelop = 1,

        /// <summary>
        /// 相册
        /// </summary>
        Album = 4,

        /// <summary>
        /// 其它特快产品
        /// </summary>
        SpecProduct = 8,
    }
}
