using System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 冲印门市，由 CollectionHelper 从启动信息的 DevelopStore 表填充。
    /// </summary>
    [Serializable]
    public class DevelopStore
    {
        public Guid DevelopStoreId { get; set; }

        public string ClientTitle { get; set; }
    }
}
