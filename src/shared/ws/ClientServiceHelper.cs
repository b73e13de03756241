/*
 * Wraps each service call as a form POST. The public methods pass name/value pairs to PostSet or
 * PostText, and both go through Post, which builds the form, resolves the URL from configuration
 * and returns the raw response bytes. PostSet parses those bytes as XML with an inline schema, and
 * PostText decodes them as UTF-8. Numbers and dates are written in the invariant culture, so the
 * server parses them the same way whatever the client's locale.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using jalvivik.client.Utils;

namespace jalvivik.shared.ws
{
    /// <summary>
    /// 冲印服务的调用：每个调用是一个 POST(表单参数)到 ClientService.Url + 方法名。
    /// DataSet 以带架构的 XML 往返，返回的 DataSet 已 AcceptChanges；字符串结果为纯文本，空表示成功。
    /// 签名无效或服务出错时抛出 WebException。
    /// </summary>
    public static class ClientServiceHelper
    {
        /// <summary>
        /// 登录，返回签名；登录名或密码不对时返回空串。
        /// </summary>
        public static string Login(string loginName, string password)
        {
            return PostText("Login", "loginName", loginName, "password", password);
        }

        public static DataSet GetStartUpInfoSet(string sign)
        {
            return PostSet("GetStartUpInfoSet", "sign", sign);
        }

        /// <summary>
        /// 注册用的省份、城市、区县、门市表和空的 NewCustomer 表；devStoreCode 非空时只有该门市。
        /// </summary>
        public static DataSet GetCustomerRegInfoSet(string devStoreCode)
        {
            return PostSet("GetCustomerRegInfoSet", "devStoreCode", devStoreCode);
        }

        /// <summary>
        /// 返回错误信息，空串表示注册成功。
        /// </summary>
        public static string RegCustomer(DataSet newCustomerSet)
        {
            return PostText("RegCustomer", "set", ToXml(newCustomerSet));
        }

        public static DataSet VerifyOrderTerms(string sign, decimal expend)
        {
            return PostSet("VerifyOrderTerms", "sign", sign, "expend", expend.ToString(CultureInfo.InvariantCulture));
        }

        public static DataSet GetOrderInfoSetSchema(string sign)
        {
            return PostSet("GetOrderInfoSetSchema", "sign", sign);
        }

        /// <summary>
        /// 返回错误信息，空串表示订单已提交。
        /// </summary>
        public static string CreateOrder(string sign, DataSet orderInfoSet)
        {
            return PostText("CreateOrder", "sign", sign, "set", ToXml(orderInfoSet));
        }

        /// <summary>
        /// 服务拒绝时抛出 ApplicationException，消息为其错误信息。
        /// </summary>
        public static void AddRemitRecord(string sign, decimal amount, DateTime transferDate, string memo)
        {
            // The round-trip "o" format keeps the DateTime's Kind and full precision, so the other
            // end can parse it back exactly.
            string error = PostText("AddRemitRecord", "sign", sign, "amount", amount.ToString(CultureInfo.InvariantCulture),
                "transferDate", transferDate.ToString("o", CultureInfo.InvariantCulture), "memo", memo);
            // Only a non-empty reply counts as a refusal here. HTTP failures have already surfaced
            // as WebException from Post.
            if (!string.IsNullOrEmpty(error))
            {
                throw new ApplicationException(error);
            }
        }

        /// <summary>
        /// 该门市未过期的公告(Title、Url、Expired)。
        /// </summary>
        public static DataTable GetNotices(Guid developStoreId)
        {
            // Indexing Tables by name gives null when the reply has no Notice table.
            return PostSet("GetNotices", "developStoreId", developStoreId.ToString()).Tables["Notice"];
        }

        private static string ToXml(DataSet set)
        {
            StringWriter writer = new StringWriter(CultureInfo.InvariantCulture);
            // WriteSchema embeds the schema so the receiver can rebuild typed columns, such as
            // Guid and Decimal, instead of reading every value as text.
            set.WriteXml(writer, XmlWriteMode.WriteSchema);
            return writer.ToString();
        }

        private static DataSet PostSet(string method, params string[] nameValues)
        {
            DataSet set = new DataSet();
            // The whole reply is held in memory before parsing, and ReadSchema applies the schema
            // carried inside it.
            set.ReadXml(new MemoryStream(Post(method, nameValues)), XmlReadMode.ReadSchema);
            // ReadXml leaves the loaded rows in the Added state. AcceptChanges marks them
            // Unchanged, so a caller's later edits show up as changes against what the server
            // sent.
            set.AcceptChanges();
            return set;
        }

        private static string PostText(string method, params string[] nameValues)
        {
            return Encoding.UTF8.GetString(Post(method, nameValues));
        }

        private static byte[] Post(string method, string[] nameValues)
        {
            NameValueCollection values = new NameValueCollection();
            // nameValues is read in pairs with the name at each even index, so ("sign", s,
            // "expend", "12.5") gives sign=s and expend=12.5. Callers must pass an even count,
            // because an odd count makes i + 1 run past the end.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                // A null value is sent as an empty field rather than left out.
                values.Add(nameValues[i], nameValues[i + 1] ?? string.Empty);
            }
            string url = ConfigHelper.GetConfig("ClientService.Url", string.Empty);
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                // 没有地址时 WebClient 会把它当作本地文件路径
                throw new ApplicationException("ClientService.Url is not configured");
            }
            // A base ending in /ClientService/ and the method Login give .../ClientService/Login.
            // TrimEnd stops a trailing slash in the configuration from doubling.
            url = url.TrimEnd('/') + "/" + method;
            using (WebClient client = new WebClient())
            {
                // UploadValues sends the pairs URL-encoded as a form body and returns the response
                // body. A non-success status raises WebException.
                return client.UploadValues(url, "POST", values);
            }
        }
    }
}
