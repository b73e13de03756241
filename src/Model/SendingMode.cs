using System;

namespace jalvivik.client.Model
{
    /// <summary>
    /// 配送方式
    /// </summary>
    [Serializable]
    public class SendingMode
    {
        /// <summary>
        /// ID
        /// </summary>
        public Guid SendingModeId {get;set;}
        /// <summary>
        /// 名称
        /// </summary>
        public string Name {get;set;}
        /// <summary>
        /// 支付费用
        /// </summary>
        public decimal Payment {get;set;}
        /// <summary>
        /// 是否店内自取
        /// </summary>
        public int SelfTake {get;set;}
        /// <summary>
        /// low expenditure once
        /// </summary>
        public decimal LowExpenditureOnce {get;set;}
        /// <summary>
        /// 支付条件
        /// </summary>
        public string Description {get;set;}
    }
}
