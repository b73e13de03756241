/*
 * A process-wide, lazily filled cache of data that the client gets from a web service through
 * ClientServiceHelper, plus thin wrappers for other service calls and builders for web page URLs.
 * Startup data arrives once as a DataSet whose tables are named after StartUpInfo members. Typed
 * properties such as MainDevelopStore, DevelopStores, Customer and the storage host lists convert
 * those tables on first use and keep the results in static fields. Registration lookups come from
 * a second DataSet chosen by the DevStoreCode setting. Order-term helpers work on the DataSet that
 * VerifyOrderTerms returns instead of caching it. Sign must be set before anything that sends it
 * is used.
 */
using System;
using System.Collections.Generic;
using System.Data;
using jalvivik.client.Model;
using jalvivik.shared.ws;
using jalvivik.shared.utils;
using System.Configuration;
using System.Collections.Specialized;

namespace jalvivik.client.Utils
{
    public static class GlobalsHelper
    {
        /// <summary>
        /// Null means the set has not been fetched yet. The StartUpInfoSet setter can replace it,
        /// but the caches derived from it below are not reset when that happens.
        /// </summary>
        private static DataSet _startUpInfoSet = null;

        /// <summary>
        /// Fetched on the first read of CustomerRegInfoSet and kept after that.
        /// </summary>
        private static DataSet _customerRegInfoSet = null;

        private static DevelopStore _MainDevelopStore = null;
        private static DevelopStore[] _DevelopStores = null;

        private static Customer _Customer = null;

        /// <summary>
        /// Holds every storage host. The local and external lists are filtered from it by Type and
        /// cached on their own.
        /// </summary>
        private static List<StorageHost> _StorageHosts = null;
        private static List<StorageHost> _LocalStorageHosts = null;
        private static List<StorageHost> _ExternalStorageHosts = null;

        /// <summary>
        /// Starts out as an empty list, so the first GetNotices call always fetches from the
        /// service.
        /// </summary>
        private static List<Notice> _Notices = new List<Notice>();

        #region AppInfo
        /// <summary>
        /// Sent with most service calls and placed in the generated web page URLs. It has to be set
        /// before StartUpInfoSet or any URL builder is used.
        /// </summary>
        public static string Sign { get; set; }

        #endregion

        #region Start up information

        public static DataSet StartUpInfoSet
        {
            get
            {
                // If the service returns null, the field stays null and the next read calls the
                // service again.
                if (_startUpInfoSet == null)
                {
                    _startUpInfoSet = ClientServiceHelper.GetStartUpInfoSet(Sign);

                }
                return _startUpInfoSet;
            }
            set
            {
                _startUpInfoSet = value;
            }
        }


        /// <summary>
        /// 
        /// Customer register information data set
        /// </summary>
        public static DataSet CustomerRegInfoSet
        {
            get
            {
                if (_customerRegInfoSet == null)
                {
                    // When DevStoreCode is not configured, an empty string is sent to the service.
                    string DevStoreCode = ConfigHelper.GetConfig("DevStoreCode", string.Empty);
                    _customerRegInfoSet = ClientServiceHelper.GetCustomerRegInfoSet(DevStoreCode);
                }
                return _customerRegInfoSet;
            }
        }



		/// <summary>
		/// Looks a table up by the enum member's name; for example StartUpInfo.DevelopStore reads
		/// the table named "DevelopStore". A missing table gives null, and a null set throws
		/// NullReferenceException.
		/// </summary>
		public static DataTable GetStartUpInfoTable(DataSet startUpInfoSet, StartUpInfo info)
		{
			string tableName = info.ToString();
			DataTable table = startUpInfoSet.Tables[tableName];

			return table;
		}

		/// <summary>
		/// 开发门市(主门市)
		/// </summary>
		public static DevelopStore MainDevelopStore
		{
			get
			{
				if (_MainDevelopStore == null)
				{
					DataTable table = GetStartUpInfoTable(StartUpInfoSet, StartUpInfo.DevelopStore);
					if (table != null)
					{
						// The main store is the single row with Branched = 0. If no row matches,
						// or more than one does, nothing is cached, the property returns null and
						// the next read tries again.
						DataRow[] rows = table.Select("Branched = 0");
						if (rows.Length == 1)
						{
							_MainDevelopStore = CollectionHelper.CreateItem<DevelopStore>(rows[0]);
						}
					}
				}
				return _MainDevelopStore;
			}
		}

        public static string GetClientTitle()
        {
            string clientTitle = string.Empty;

            // A configured title takes priority; it is trimmed and cut to its first 25 characters.
            // Otherwise the main store's title is used, and this throws if no main store was
            // found.
            string configValue = ConfigHelper.GetConfig("ClientTitle", String.Empty).Trim();
            if (String.IsNullOrEmpty(configValue))
            {
                clientTitle = MainDevelopStore.ClientTitle;
            }
            else
            {
                if (configValue.Length > 25)
                {
                    configValue = configValue.Substring(0, 25);
                }
                clientTitle = configValue;
            }
            return clientTitle;
        }


		/// <summary>
		/// 开发门市
		/// </summary>
		public static DevelopStore[] DevelopStores
		{
			get
			{
				if (_DevelopStores == null)
				{
					DataTable table = GetStartUpInfoTable(StartUpInfoSet, StartUpInfo.DevelopStore);
					// A missing or empty table leaves the cache null, so the property returns null
					// and tries again on the next read.
					if (table != null && table.Rows.Count > 0)
					{
						IList<DevelopStore> list = CollectionHelper.ConvertTo<DevelopStore>(table);
						_DevelopStores = new List<DevelopStore>(list).ToArray();
					}
				}
				return _DevelopStores;
			}
		}

		/// <summary>
		/// 客户
		/// </summary>
		public static Customer Customer
		{
			get
			{
				if (_Customer == null)
				{
					DataTable table = GetStartUpInfoTable(StartUpInfoSet, StartUpInfo.Customer);
					// A customer is built only from a table with exactly one row; any other row
					// count returns null.
					if (table != null && table.Rows.Count == 1)
					{
						_Customer = CollectionHelper.CreateItem<Customer>(table, 0);
					}
				}
				return _Customer;
			}
		}

		/// <summary>
		/// 存储主机
		/// </summary>
		public static List<StorageHost> StorageHosts
		{
			get
			{
				if (_StorageHosts == null)
				{
					DataTable table = GetStartUpInfoTable(StartUpInfoSet, StartUpInfo.StorageHost);
					// The list is cached once built, even when it is empty.
					_StorageHosts = new List<StorageHost>(CollectionHelper.ConvertTo<StorageHost>(table));
				}
				return _StorageHosts;
			}
		}

		/// <summary>
		/// 本地主机
		/// </summary>
		public static List<StorageHost> LocalStorageHosts
		{
			get
			{
				if (_LocalStorageHosts == null)
				{
					// Type 1 marks a local host; the external list below uses Type 0, so a host
					// with any other Type appears in neither list.
					_LocalStorageHosts = StorageHosts.FindAll(
						delegate(StorageHost host)
						{
							return host.Type == 1;
						}
						);
				}
				return _LocalStorageHosts;
			}
		}

		/// <summary>
		/// 外部存储主机
		/// </summary>
		public static List<StorageHost> ExternalStorageHosts
		{
			get
			{
				if (_ExternalStorageHosts == null)
				{
					_ExternalStorageHosts = StorageHosts.FindAll(
						delegate(StorageHost host)
						{
							return host.Type == 0;
						}
						);
				}
				return _ExternalStorageHosts;
			}
		}

		public static StorageHost GetSuitableStorageHost()
		{
            // LocalStorage defaults to false, so external hosts are used unless the setting turns
            // local storage on.
            bool isLocal = ConfigHelper.GetConfigBool("LocalStorage", false);
			Random random = new Random();
			// Random.Next(count) returns an index from 0 to count-1; for example 3 hosts give
			// index 0, 1 or 2. An empty list makes Next(0) return 0, and the indexer then throws
			// ArgumentOutOfRangeException.
			StorageHost host = isLocal ? LocalStorageHosts[random.Next(LocalStorageHosts.Count)] : ExternalStorageHosts[random.Next(ExternalStorageHosts.Count)];

			return host;
		}

		/// <summary>
		/// 获取洗印价格表(DataTable)
		/// </summary>
		public static DataTable GetPhotoSpecTable()
		{
			return GetStartUpInfoTable(StartUpInfoSet, StartUpInfo.PhotoSpec);
		}

		/// <summary>
		/// 获取默认洗印规格
		/// </summary>
		public static PhotoSpec GetDefaultPhotoSpec()
		{
			DataTable table = GetPhotoSpecTable();
			// The first row of the photo spec table is taken as the default spec.
			return CollectionHelper.CreateItem<PhotoSpec>(table, 0);
		}

		/// <summary>
		/// 获取指定ID的洗印规格
		/// </summary>
		public static PhotoSpec GetPhotoSpec(int photoSpecId)
		{
			DataTable table = GetPhotoSpecTable();

			// The id is appended as a number to the filter. Exactly one row must match, or an
			// ArgumentException naming the id is thrown.
			DataRow[] rows = table.Select("PhotoSpecId = " + photoSpecId);
			if (rows.Length == 1)
			{
				return CollectionHelper.CreateItem<PhotoSpec>(rows[0]);
			}

			throw new ArgumentException("photoSpecId:" + photoSpecId);
		}

		/// <summary>
		///  获取冲印价格表
		/// </summary>
		public static DataTable GetDevelopPriceTable()
		{
			return GetStartUpInfoTable(StartUpInfoSet, StartUpInfo.DevelopPrice);
		}

        /// <summary>
        /// 
        /// Get develop price by photo spec id.
        /// </summary>
        /// <param name="photoSpecId">photo spec id</param>
		public static decimal GetDevelopPrice(int photoSpecId)
		{
			DataTable table = GetDevelopPriceTable();

			// Price is converted from the single matching row. No match or several matches throw
			// ArgumentOutOfRangeException.
			DataRow[] rows = table.Select("PhotoSpecId = " + photoSpecId);
			if (rows.Length == 1)
			{
				return Convert.ToDecimal(rows[0]["Price"]);
			}

			throw new ArgumentOutOfRangeException("photoSpecId");
		}

		/// <summary>
		/// 获取指定消费数额的订单条件
		/// </summary>
        /// <param name="expend">消费总数额</param>
		public static DataSet VerifyOrderTerms(decimal expend)
		{
			//调用WebService获取
			DataSet orderTermsDataSet = ClientServiceHelper.VerifyOrderTerms(Sign, expend);
			// This set is the input that GetSendingModes, GetSendingMode, GetConsigneeTable and
			// GetCustomerTerm expect.
			return orderTermsDataSet;
		}


		/// <summary>
		/// 获取配送模式表
		/// </summary>
		public static DataTable GetSendingModeTable(DataSet orderTermsDataSet)
		{
			// A null set, a set with no tables and a set without a SendingMode table all throw
			// ArgumentException. The consignee and customer-term helpers below check their own
			// tables the same way.
			if (orderTermsDataSet == null || orderTermsDataSet.Tables.Count == 0)
			{
				throw new ArgumentException("orderTermsDataSet");
			}

			DataTable table = orderTermsDataSet.Tables[OrderTerm.SendingMode.ToString()];

			if (table == null)
			{
				throw new ArgumentException("orderTermsDataSet");
			}

			return table;
		}

		/// <summary>
		/// 获取当前服务器上的所有配送模式
		/// </summary>
		public static SendingMode[] GetSendingModes(DataSet orderTermsDataSet)
		{
			DataTable table = GetSendingModeTable(orderTermsDataSet);
			IList<SendingMode> list = CollectionHelper.ConvertTo<SendingMode>(table);

			// The converted list is copied into a new array for the caller.
			return new List<SendingMode>(list).ToArray();
		}
		/// <summary>
		/// 获取配送模式
		/// </summary>
		public static SendingMode GetSendingMode(DataSet orderTermsDataSet, int sendingModeId)
		{
			DataTable table = GetSendingModeTable(orderTermsDataSet);

			// Exactly one row must match the id, or ArgumentOutOfRangeException is thrown.
			DataRow[] rows = table.Select("SendingModeId = " + sendingModeId);
			if (rows.Length == 1)
			{
				return CollectionHelper.CreateItem<SendingMode>(rows[0]);
			}

			throw new ArgumentOutOfRangeException("sendingModeId");
		}

		/// <summary>
		/// 获取收货人配置表
		/// </summary>
		public static DataTable GetConsigneeTable(DataSet orderTermsDataSet)
		{
			if (orderTermsDataSet == null || orderTermsDataSet.Tables.Count == 0)
			{
				throw new ArgumentException("orderTermsDataSet");
			}

			DataTable table = orderTermsDataSet.Tables[OrderTerm.Consignee.ToString()];
			if (table == null)
			{
				throw new ArgumentException("orderTermsDataSet");
			}

			return table;
		}

		/// <summary>
		/// 获取客户的账户资金(预存款)
		/// </summary>
		public static CustomerTerm GetCustomerTerm(DataSet orderTermsDataSet)
		{
			if (orderTermsDataSet == null || orderTermsDataSet.Tables.Count == 0)
			{
				throw new ArgumentException("orderTermsDataSet");
			}

			DataTable table = orderTermsDataSet.Tables[OrderTerm.CustomerTerm.ToString()];
			if (table == null)
			{
				throw new ArgumentException("orderTermsDataSet");
			}
			
			//必须，对应表里面必须只有一行数据
			CustomerTerm ct = CollectionHelper.CreateItem<CustomerTerm>(table, 0);
			return ct;
		}

		/// <summary>
		/// 获取新建订单时需要用到的DataSet的结构
		/// </summary>
		public static DataSet GetOrderInfoSetSchema()
		{
			//调用Web Service
			DataSet schemaDataSet = ClientServiceHelper.GetOrderInfoSetSchema(Sign);
			return schemaDataSet;
		}

		public static string CreateOrder(DataSet orderInfoSet)
		{
			return ClientServiceHelper.CreateOrder(Sign, orderInfoSet);
		}

		/// <summary>
		/// 填写并提交汇款单参数表
		/// </summary>
        public static void AddRemitRecord(decimal amount, DateTime transferDate, string memo)
		{
			ClientServiceHelper.AddRemitRecord(Sign, amount, transferDate, memo);
		}

		/// <summary>
		/// 
		/// Get customer register information table
		/// </summary>
		/// <param name="regInfo">registration information type</param>
        public static DataTable GetCustomerRegInfoTable(CustomerRegInfo regInfo)
        {
            // Reading CustomerRegInfoSet may call the service. The table is copied so callers can
            // filter or edit it without changing the cached set. A table name that is missing from
            // the set makes Copy throw NullReferenceException.
            if (CustomerRegInfoSet != null)
            {
                DataTable table = CustomerRegInfoSet.Tables[regInfo.ToString()];
                return table.Copy();
            }
            else
            {
                throw new ArgumentNullException("CustomerRegInfoSet");
            }
        }

        /// <summary>
        /// 
        /// Get customer register provinces table
        /// </summary>
        public static DataView GetCustomerRegProvinces()
        {
            return new DataView(GetCustomerRegInfoTable(CustomerRegInfo.Province));
        }

        /// <summary>
        /// 
        /// Get customer register states table
        /// </summary>
        /// <param name="provinceCode">province code</param>
        public static DataView GetCustomerRegStates(string provinceCode)
        {
            DataTable table = GetCustomerRegInfoTable(CustomerRegInfo.State);
            // Filters rows on ProvinceCode and sorts them by StateCode. Only rows in the Unchanged
            // state appear in the view. The county and store views below follow the same pattern,
            // one level down.
            return new DataView(table, string.Format("ProvinceCode = '{0}'", provinceCode), "StateCode", DataViewRowState.Unchanged);
        }

        /// <summary>
        /// 
        /// Get customer register counties table
        /// </summary>
        /// <param name="stateCode">state code</param>
        public static DataView GetCustomerRegCounties(string stateCode)
        {
            DataTable table = GetCustomerRegInfoTable(CustomerRegInfo.County);
            return new DataView(table, string.Format("StateCode = '{0}'", stateCode), "CountyCode", DataViewRowState.Unchanged);
        }

        /// <summary>
        /// 
        /// Get customer register develop stores table
        /// </summary>
        /// <param name="countyCode">county code</param>
        public static DataView GetCustomerRegStores(string countyCode)
        {
            DataTable table = GetCustomerRegInfoTable(CustomerRegInfo.DevelopStore);
            return new DataView(table, string.Format("CountyCode = '{0}'", countyCode), "", DataViewRowState.Unchanged);
        }


        /// <summary>
        /// 
        /// Send new customer register information.
        /// </summary>
        /// <param name="NewCustomer">new customer table</param>
        public static string RegCustomer(DataTable NewCustomer)
        {
            DataSet NewCustomerDataSet = new DataSet();

            // The caller's table is copied under the name NewCustomer into a new DataSet, because
            // the service call takes a whole set.
            DataTable newTable = DataHelper.CopyDataTable(NewCustomer, "NewCustomer");

            NewCustomerDataSet.Tables.Add(newTable);

            return ClientServiceHelper.RegCustomer(NewCustomerDataSet);
        }

        /// <summary>
        /// Reads a base URL from appSettings and normalizes it: backslashes become forward slashes
        /// and a trailing slash is added if missing, so "a\b" becomes "a/b/". An empty key, or a
        /// missing or empty setting, throws ArgumentOutOfRangeException.
        /// </summary>
        private static string GetSafeWebPageHost(string appConfigKey)
        {
            if (string.IsNullOrEmpty(appConfigKey))
            {
                throw new ArgumentOutOfRangeException("appConfigKey");
            }

            string host = ConfigurationManager.AppSettings[appConfigKey];
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentOutOfRangeException("appConfigKey:" + appConfigKey);
            }

            host = host.Replace("\\", "/");
            host = host.EndsWith("/") ? host : host + "/";

            return host;
        }

        /// <summary>
        /// 
        /// Get develop manage web page url.
        /// </summary>
        /// <param name="urlType">develop manage web page url type</param>
        /// <param name="params">url parameters</param>
        public static Uri GetDevMgtWebPageUrl(DevMgtWebPageUrlType urlType, NameValueCollection @params)
        {
            string url = string.Empty;
            string host = GetSafeWebPageHost("DevMgtWebPage.Host");
            switch (urlType)
            {
                case DevMgtWebPageUrlType.OnlineCharge:
                    {
                        if (string.IsNullOrEmpty(@params["amount"]))
                        {
                            throw new ArgumentNullException("urlType:" + urlType + ", need a \"amount\" parameter.");
                        }

                        // Builds host + "payment/?action=req&val=" followed by the amount, a comma
                        // and Sign; for example an amount of 50 gives "val=50," followed by the
                        // Sign.
                        url = string.Format("{0}payment/?action={1}&val={2},{3}",
                            host, "req", @params["amount"], Sign);
                    } 
                    break;

                default:
                    break;
            }

            // An unhandled type leaves url empty, and both an empty url and one built on a host
            // that is not absolute fail here with ApplicationException.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                throw new ApplicationException("not well formed uri string:" + url);
            }

            return new Uri(url);
        }

        /// <summary>
        /// 
        /// Get customer service web page url.
        /// </summary>
        /// <param name="urlType">customer service web page url type</param>
        /// <param name="params">url parameters</param>
        public static Uri GetCustomerSrvWebPageUrl(CustomerSrvWebPageUrlType urlType, NameValueCollection @params)
        {
            string url = string.Empty;

            string host = GetSafeWebPageHost("CustomerSrvWebPage.Host");

            // Most types go through login.aspx with the Sign and a returnurl that points to the
            // target page; MyOnlineAlbums goes straight to PhotoGallery with the Sign.
            switch (urlType)
            {
                case CustomerSrvWebPageUrlType.DevPrice:
                    {
                        url = string.Format("{0}login.aspx?sign={1}&returnurl=~/MgtDevelopPrice.aspx", host, Sign);
                    } 
                    break;

                case CustomerSrvWebPageUrlType.MyOrders:
                    {
                        url = string.Format("{0}login.aspx?sign={1}&returnurl=~/MgtOrders.aspx", host, Sign);
                    }
                    break;

                case CustomerSrvWebPageUrlType.ConsumeRecords:
                    {
                        url = string.Format("{0}login.aspx?sign={1}&returnurl=~/MgtDisbursementHis.aspx", host, Sign);
                    }
                    break;

                case CustomerSrvWebPageUrlType.AccountChange:
                    {
                        url = string.Format("{0}login.aspx?sign={1}&returnurl=~/MgtDepositHis.aspx", host, Sign);
                    }
                    break;

                case CustomerSrvWebPageUrlType.MyOnlineAlbums:
                    {
                        url = string.Format("{0}PhotoGallery/?sign={1}", host, Sign);
                    }
                    break;

                case CustomerSrvWebPageUrlType.MyProfile:
                    {
                        url = string.Format("{0}login.aspx?sign={1}&returnurl=~/mgtcustomer.aspx", host, Sign);
                    }
                    break;
                default:
                    break;
            }

            // As in GetDevMgtWebPageUrl, an empty or relative url throws ApplicationException
            // instead of returning.
            if (!Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                throw new ApplicationException("not well formed uri string:" + url);
            }

            return new Uri(url);
        }

		/// <summary>
		///  获取公告
		/// </summary>
		/// <param name="bForce">是否强制重新获取</param>
		public static Notice[] GetNotices(bool bForce)
		{
            // Fetches when the cache is empty or bForce is set. If the service returns no notices,
            // the cache stays empty and every later call fetches again.
            if (_Notices == null || _Notices.Count == 0 || bForce)
            {
                if (_Notices == null)
                {
                    _Notices = new List<Notice>();
                }

                if (_Notices.Count > 0)
                {
                    _Notices.Clear();
                }

                // Needs MainDevelopStore, so a missing main store throws here. The list is already
                // cleared by this point, so a failed call leaves it empty.
                DataTable table = ClientServiceHelper.GetNotices(MainDevelopStore.DevelopStoreId);
                foreach (DataRow row in table.Rows)
                {
                    Notice notice = CollectionHelper.CreateItem<Notice>(row);
                    _Notices.Add(notice);
                }
            }

			// Returns a new array, so callers cannot change the cached list.
			return _Notices.ToArray();
		}
        #endregion

    }
}
