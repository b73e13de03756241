namespace jalvivik.client.Utils
{
    /// <summary>
    /// 
    /// Customer service web page url type.
    /// </summary>
    public enum CustomerSrvWebPageUrlType
    {
        /// <summary>
        /// 开发价格
        /// </summary>
        DevPrice,

        /// <summary>
        /// 我的订单
        /// </summary>
        MyOrders,

        /// <summary>
        /// 消费记录
        /// </summary>
        ConsumeRecords,

        /// <summary>
        /// 变更记录
        /// </summary>
        AccountChange,

        /// <summary>
        /// 在线相簿
        /// </summary>
        MyOnlineAlbums,

        /// <summary>
        /// 我的信息
        /// </summary>
        MyProfile
    }

    /// <summary>
    /// 
    /// Develop manage web page url type.
    /// </summary>
    public enum DevMgtWebPageUrlType
    {
        /// <summary>
        /// 网银充值。
        /// </summary>
        OnlineCharge
    }
    
    /// <summary>
    /// 客户注册信息类型
    /// </summary>
    public enum CustomerRegInfo
    {
        /// <summary>
        /// 省
        /// </summary>
        Province,

        /// <summary>
        /// 州
        /// </summary>
        State,

        /// <summary>
        /// 县
        /// </summary>
        County,

        /// <summary>
        /// 开发门市
        /// </summary>
        DevelopStore,

        /// <summary>
        /// 新客户
        /// </summary>
        NewCustomer
    }

    /// <summary>
    /// 起动信息类型
    /// </summary>
    public enum StartUpInfo
    {
        /// <summary>
        /// 洗印规格
        /// </summary>
        PhotoSpec,

		/// <summary>
		/// 冲印价格
		/// </summary>
		DevelopPrice,

		/// <summary>
		/// 相簿规格
		/// </summary>
		AlbumSpec,
        
        /// <summary>
        /// 相簿价格
        /// </summary>
        AlbumPrice,

		/// <summary>
		/// 存储主机
		/// </summary>
        StorageHost,

		/// <summary>
		/// 开发门市
		/// </summary>
        DevelopStore,

		/// <summary>
		/// 客户
		/// </summary>
        Customer,

		/// <summary>
		/// 会员等级
		/// </summary>
		CustomerRank
    }

    /// <summary>
    /// 订单条件类型
    /// </summary>
    public enum OrderTerm
    {
        /// <summary>
        /// 配送模式
        /// </summary>
        SendingMode,
        
        /// <summary>
        /// 收货人
        /// </summary>
        Consignee,

        /// <summary>
        /// 客户存款期初余额
        /// </summary>
        CustomerTerm
    }

    /// <summary>
    /// 订单信息类型
    /// </summary>
    public enum OrderInfo
    {
        /// <summary>
        /// 订单
        /// </summary>
        Order,

        /// <summary>
        /// 订单项
        /// </summary>
        OrderItem,

        /// <summary>
        /// 相簿信息
        /// </summary>
        OrderAlbum,

        /// <summary>
        /// 订单款项
        /// </summary>
        OrderFund,

        /// <summary>
        /// 配送单
        /// </summary>
        SendingOrder
    }
}
