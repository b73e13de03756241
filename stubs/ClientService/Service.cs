using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;

namespace ClientServiceStub
{
    /// <summary>
    /// 服务的各个调用。固定数据(地区门市、规格价格、存储主机、配送方式、公告)读自 data/*.xml；
    /// 客户、签名、汇款、订单和已到达的照片是内存中的状态。只由 Program 的处理线程调用，不加锁。
    /// </summary>
    internal static class Service
    {
        // 表结构 "表名:列 类型,..."，不写类型的列为 String
        private static readonly string[] Schemas =
        {
            "Province:ProvinceCode,ProvinceName",
            "State:StateCode,StateName,ProvinceCode",
            "County:CountyCode,CountyName,StateCode",
            "DevelopStore:DevelopStoreId Guid,Code,DevelopStoreName,CountyCode,Branched Int32,ClientTitle,Phone",
            "PhotoSpec:PhotoSpecId Int32,DisplayName",
            "DevelopPrice:PhotoSpecId Int32,Price Decimal",
            "CustomerRank:CustomerRankId Guid,RankName,DeferPayCredit Int32",
            "StorageHost:StorageHostId Guid,Name,Type Int32,UploadUrl",
            "SendingMode:SendingModeId Guid,Name,Payment Decimal,SelfTake Int32,LowExpenditureOnce Decimal,Description",
            "Notice:DevelopStoreId Guid,Title,Url,Expired DateTime",
            "NewCustomer:DevelopStoreId Guid,LoginName,Name,Password,Gender Int32,Phone,Mobile,Email,QQ,MSN,Address",
            "Customer:CustomerId Guid,DevelopStoreId Guid,CustomerRankId Guid,Code,CardNo,LoginName,Name,Password,Gender Int32,"
                + "Address,Phone,Mobile,Email,QQ,MSN,DeferPayCredit Int32,RegDate DateTime,RankName",
            "Remit:CustomerId Guid,Amount Decimal,TransferDate DateTime,Memo",
            "Consignee:Consignee,Address,Phone",
            "CustomerTerm:Balance Decimal,DeferPayCredit Int32",
            "Order:OrderId Guid,CustomerId Guid,Code,OrderType Int32,Name,State Int32,GotState Int32,SendingModeId Guid,ReqMemo,CrtTime DateTime",
            "OrderItem:OrderItemId Guid,OrderId Guid,Sequence Int32,FileName,Size Int64,CurDevelopPrice Decimal,DevelopCount Int32,"
                + "UDate,SID,PhotoSpecId Int32,PhotoSpecName,StorageHostId Guid,Memo,LocalPath",
            "OrderFund:OrderFundId Guid,OrderId Guid,OrderBaseAmount Decimal,BaseAmountType Int32,DevelopAmount Decimal,"
                + "SendingAmount Decimal,DiscountAmount Decimal,TotalAmount Decimal,State Int32,Memo",
            "SendingOrder:SendingOrderId Guid,OrderId Guid,Consignee,Address,Phone",
        };

        private static readonly string[] OrderTables = { "Order", "OrderItem", "OrderFund", "SendingOrder" };

        private static DataSet fixedSet;
        private static DataSet state;
        private static readonly Dictionary<string, Guid> signs = new Dictionary<string, Guid>();
        private static readonly HashSet<string> arrived = new HashSet<string>();

        /// <summary>
        /// 读入固定数据；其中相对的 UploadUrl 和公告 Url 以本服务的地址 baseUrl 补全。
        /// </summary>
        public static void Load(string dataDir, string baseUrl)
        {
            fixedSet = NewSet("Province", "State", "County", "DevelopStore", "PhotoSpec", "DevelopPrice",
                "CustomerRank", "StorageHost", "SendingMode", "Notice");
            foreach (string file in Directory.GetFiles(dataDir, "*.xml"))
            {
                fixedSet.ReadXml(file, XmlReadMode.IgnoreSchema);
            }
            foreach (DataRow row in Rows(fixedSet, "StorageHost"))
            {
                row["UploadUrl"] = baseUrl + row["UploadUrl"];
            }
            foreach (DataRow row in Rows(fixedSet, "Notice"))
            {
                row["Url"] = baseUrl + row["Url"];
            }
            fixedSet.AcceptChanges();
            state = NewSet(new[] { "Customer", "Remit" }.Concat(OrderTables).ToArray());
        }

        /// <summary>
        /// 执行一个调用，结果为 DataSet 或 string。签名无效时抛出 UnauthorizedAccessException。
        /// </summary>
        public static object Call(string method, NameValueCollection form)
        {
            switch (method)
            {
                case "Login":
                    return Login(form["loginName"], form["password"]);
                case "GetCustomerRegInfoSet":
                    return GetCustomerRegInfoSet(form["devStoreCode"]);
                case "RegCustomer":
                    return RegCustomer(ReadSet(form["set"]));
                case "GetNotices":
                    return GetNotices(new Guid(form["developStoreId"]));
            }
            DataRow customer = CustomerBySign(form["sign"]);
            if (customer == null)
            {
                throw new UnauthorizedAccessException("签名无效，请重新登录");
            }
            switch (method)
            {
                case "GetStartUpInfoSet":
                    return GetStartUpInfoSet(customer);
                case "VerifyOrderTerms":
                    return VerifyOrderTerms(customer, decimal.Parse(form["expend"], CultureInfo.InvariantCulture));
                case "GetOrderInfoSetSchema":
                    return NewSet(OrderTables);
                case "CreateOrder":
                    return CreateOrder(customer, ReadSet(form["set"]));
                case "AddRemitRecord":
                    return AddRemitRecord(customer, decimal.Parse(form["amount"], CultureInfo.InvariantCulture),
                        DateTime.Parse(form["transferDate"], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind), form["memo"]);
            }
            throw new KeyNotFoundException(method);
        }

        public static DataRow CustomerBySign(string sign)
        {
            Guid customerId;
            if (sign == null || !signs.TryGetValue(sign, out customerId))
            {
                return null;
            }
            return Find(state, "Customer", "CustomerId", customerId);
        }

        /// <summary>
        /// 记下一张已到达的照片(客户、订单、sid)，CreateOrder 据此检查订单的照片是否传齐。
        /// </summary>
        public static void FileArrived(Guid customerId, Guid orderId, string sid)
        {
            arrived.Add(customerId.ToString("N") + "/" + orderId.ToString("N") + "/" + sid);
        }

        private static string Login(string loginName, string password)
        {
            DataRow customer = Find(state, "Customer", "LoginName", loginName);
            if (customer == null || password == null || !password.Equals(customer["Password"]))
            {
                return string.Empty;
            }
            string sign = Guid.NewGuid().ToString("N");
            signs.Add(sign, (Guid)customer["CustomerId"]);
            return sign;
        }

        private static DataSet GetCustomerRegInfoSet(string devStoreCode)
        {
            DataSet set = NewSet("Province", "State", "County", "DevelopStore", "NewCustomer");
            // 给了门市编码时只留这家门市，以及它所在的区县、城市和省份
            bool all = string.IsNullOrEmpty(devStoreCode);
            // Each CopyRows returns the parent codes of the rows it kept, and these feed the next
            // level up: store to county, county to state, state to province.
            HashSet<object> counties = CopyRows(set, "DevelopStore", row => all || devStoreCode.Equals(row["Code"]), "CountyCode");
            HashSet<object> states = CopyRows(set, "County", row => all || counties.Contains(row["CountyCode"]), "StateCode");
            HashSet<object> provinces = CopyRows(set, "State", row => all || states.Contains(row["StateCode"]), "ProvinceCode");
            CopyRows(set, "Province", row => all || provinces.Contains(row["ProvinceCode"]), null);
            return set;
        }

        private static string RegCustomer(DataSet set)
        {
            DataTable table = set.Tables["NewCustomer"];
            if (table == null || table.Rows.Count != 1)
            {
                return "注册信息不完整";
            }
            DataRow reg = table.Rows[0];
            string loginName = Convert.ToString(reg["LoginName"]).Trim();
            if (loginName.Length == 0 || Find(state, "Customer", "LoginName", loginName) != null)
            {
                return "登录名已被使用";
            }
            if (Find(fixedSet, "DevelopStore", "DevelopStoreId", reg["DevelopStoreId"]) == null)
            {
                return "所选门市不存在";
            }
            DataTable customers = state.Tables["Customer"];
            // Every new customer gets the rank and credit of the first CustomerRank row.
            DataRow rank = fixedSet.Tables["CustomerRank"].Rows[0];
            DataRow row = customers.NewRow();
            foreach (DataColumn column in table.Columns)
            {
                if (customers.Columns.Contains(column.ColumnName))
                {
                    row[column.ColumnName] = reg[column];
                }
            }
            row["LoginName"] = loginName;
            row["CustomerId"] = Guid.NewGuid();
            // Codes count from the customers so far, so the first customer gets C10001 and the
            // third gets C10003.
            row["Code"] = "C" + (10001 + customers.Rows.Count);
            row["CardNo"] = string.Empty;
            row["RegDate"] = DateTime.Now;
            row["CustomerRankId"] = rank["CustomerRankId"];
            row["RankName"] = rank["RankName"];
            row["DeferPayCredit"] = rank["DeferPayCredit"];
            customers.Rows.Add(row);
            return string.Empty;
        }

        private static DataSet GetStartUpInfoSet(DataRow customer)
        {
            DataSet set = NewSet("PhotoSpec", "DevelopPrice", "StorageHost", "DevelopStore", "Customer");
            foreach (string name in new[] { "PhotoSpec", "DevelopPrice", "StorageHost", "DevelopStore" })
            {
                CopyRows(set, name, row => true, null);
            }
            set.Tables["Customer"].ImportRow(customer);
            return set;
        }

        private static DataSet VerifyOrderTerms(DataRow customer, decimal expend)
        {
            DataSet set = NewSet("SendingMode", "Consignee", "CustomerTerm");
            CopyRows(set, "SendingMode", row => (decimal)row["LowExpenditureOnce"] <= expend, null);
            set.Tables["Consignee"].Rows.Add(customer["Name"], customer["Address"], customer["Phone"]);

            // 余额 = 汇款合计 - 已提交订单的 TotalAmount 合计
            object id = customer["CustomerId"];
            decimal remitted = Rows(state, "Remit").Where(row => id.Equals(row["CustomerId"])).Sum(row => (decimal)row["Amount"]);
            HashSet<object> orders = new HashSet<object>(Rows(state, "Order").Where(row => id.Equals(row["CustomerId"])).Select(row => row["OrderId"]));
            // Remittances of 100 and 50 and one order totalling 30 give a balance of 120. A null
            // TotalAmount counts as 0.
            decimal spent = Rows(state, "OrderFund").Where(row => orders.Contains(row["OrderId"])).Sum(row => row["TotalAmount"] as decimal? ?? 0m);
            set.Tables["CustomerTerm"].Rows.Add(remitted - spent, customer["DeferPayCredit"]);
            return set;
        }

        private static string CreateOrder(DataRow customer, DataSet set)
        {
            DataTable orders = set.Tables["Order"];
            DataTable items = set.Tables["OrderItem"];
            if (orders == null || orders.Rows.Count == 0 || items == null)
            {
                return "订单信息不完整";
            }
            Guid customerId = (Guid)customer["CustomerId"];
            foreach (DataRow order in orders.Rows)
            {
                if (!customerId.Equals(order["CustomerId"]))
                {
                    return "订单不属于当前客户";
                }
                if (Find(state, "Order", "OrderId", order["OrderId"]) != null)
                {
                    return "订单已提交过";
                }
            }
            foreach (DataRow item in items.Rows)
            {
                Guid orderId = item["OrderId"] as Guid? ?? Guid.Empty;
                // Every item must match an upload keyed by customer, order and SID. An item
                // without a Guid OrderId is looked up under Guid.Empty.
                if (!arrived.Contains(customerId.ToString("N") + "/" + orderId.ToString("N") + "/" + item["SID"]))
                {
                    return "照片尚未上传完成：" + item["FileName"];
                }
            }
            foreach (string name in OrderTables.Where(name => set.Tables[name] != null))
            {
                foreach (DataRow row in set.Tables[name].Rows)
                {
                    state.Tables[name].ImportRow(row);
                }
            }
            return string.Empty;
        }

        private static string AddRemitRecord(DataRow customer, decimal amount, DateTime transferDate, string memo)
        {
            if (amount <= 0)
            {
                return "汇款金额必须大于0";
            }
            state.Tables["Remit"].Rows.Add(customer["CustomerId"], amount, transferDate, memo);
            return string.Empty;
        }

        private static DataSet GetNotices(Guid developStoreId)
        {
            DataSet set = NewSet("Notice");
            CopyRows(set, "Notice", row => developStoreId.Equals(row["DevelopStoreId"]) && (DateTime)row["Expired"] > DateTime.Now, null);
            return set;
        }

        private static DataSet ReadSet(string xml)
        {
            DataSet set = new DataSet();
            set.ReadXml(new StringReader(xml), XmlReadMode.ReadSchema);
            return set;
        }

        private static DataSet NewSet(params string[] tables)
        {
            DataSet set = new DataSet("ClientService");
            foreach (string name in tables)
            {
                string schema = Schemas.First(s => s.StartsWith(name + ":", StringComparison.Ordinal));
                DataTable table = set.Tables.Add(name);
                foreach (string column in schema.Substring(name.Length + 1).Split(','))
                {
                    string[] parts = column.Split(' ');
                    // Type names are resolved as System.<name>, so "Amount Decimal" gives a
                    // System.Decimal column and "Code" gives a string column.
                    table.Columns.Add(parts[0], parts.Length > 1 ? Type.GetType("System." + parts[1]) : typeof(string));
                }
            }
            return set;
        }

        private static IEnumerable<DataRow> Rows(DataSet set, string table)
        {
            return set.Tables[table].Rows.Cast<DataRow>();
        }

        private static DataRow Find(DataSet set, string table, string column, object value)
        {
            return Rows(set, table).FirstOrDefault(row => row[column].Equals(value));
        }

        /// <summary>
        /// 把固定数据表中满足 keep 的行复制到 set 的同名表，返回这些行的 parentColumn 值。
        /// </summary>
        private static HashSet<object> CopyRows(DataSet set, string table, Func<DataRow, bool> keep, string parentColumn)
        {
            HashSet<object> parents = new HashSet<object>();
            foreach (DataRow row in Rows(fixedSet, table).Where(keep))
            {
                set.Tables[table].ImportRow(row);
                parents.Add(parentColumn == null ? null : row[parentColumn]);
            }
            return parents;
        }
    }
}
