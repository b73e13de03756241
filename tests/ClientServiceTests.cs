using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using jalvivik.client.Model;
using jalvivik.client.Utils;
using jalvivik.shared.ws;
using Xunit;

namespace jalvivik.client.Tests
{
    // 在本进程中启动服务替身(地址取自 ClientService.Url)，注册一个客户并登录；用服务的测试类都加 [Collection("ClientService")]
    public class ClientServiceFixture
    {
        public const string Password = "secret1";

        public readonly string LoginName = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public readonly string BaseUrl;

        public ClientServiceFixture()
        {
            BaseUrl = new Uri(ConfigHelper.GetConfig("ClientService.Url")).GetLeftPart(UriPartial.Authority) + "/";
            ClientServiceStub.Program.Start(BaseUrl);
            Assert.Equal(string.Empty, Register(LoginName));
            GlobalsHelper.Sign = ClientServiceHelper.Login(LoginName, Password);
        }

        public string Register(string loginName)
        {
            DataTable table = GlobalsHelper.GetCustomerRegInfoTable(CustomerRegInfo.NewCustomer);
            DataRow row = table.NewRow();
            row["DevelopStoreId"] = GlobalsHelper.GetCustomerRegStores("GD0101")[0]["DevelopStoreId"];
            row["LoginName"] = loginName;
            row["Name"] = "张三";
            row["Password"] = Password;
            row["Gender"] = 0;
            row["Phone"] = "020-12345678";
            row["Address"] = "广州市天河路1号";
            table.Rows.Add(row);
            return GlobalsHelper.RegCustomer(table);
        }
    }

    [CollectionDefinition("ClientService")]
    public class ClientServiceCollection : ICollectionFixture<ClientServiceFixture>
    {
    }

    [Collection("ClientService")]
    public class ClientServiceTests
    {
        private readonly ClientServiceFixture fixture;

        public ClientServiceTests(ClientServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void GlobalsHelper_gives_the_customers_start_up_info()
        {
            Assert.Equal(fixture.LoginName, GlobalsHelper.Customer.LoginName);
            Assert.Equal("普通会员", GlobalsHelper.Customer.RankName);
            Assert.Equal("乐印冲印在线客户端", GlobalsHelper.GetClientTitle());
            Assert.Equal(5, GlobalsHelper.DevelopStores.Length);
            Assert.Equal("5寸", GlobalsHelper.GetDefaultPhotoSpec().DisplayName);
            decimal[] prices = GlobalsHelper.GetPhotoSpecTable().Rows.Cast<DataRow>()
                .Select(row => GlobalsHelper.GetDevelopPrice((int)row["PhotoSpecId"])).ToArray();
            Assert.Equal(new[] { 0.80m, 1.00m, 2.00m, 5.50m }, prices);
            Assert.Single(GlobalsHelper.LocalStorageHosts);
            Assert.Equal(fixture.BaseUrl + "upload/ext/", GlobalsHelper.GetSuitableStorageHost().UploadUrl);
        }

        [Fact]
        public void Notices_leave_out_the_expired_one()
        {
            Notice notice = Assert.Single(GlobalsHelper.GetNotices(true));
            Assert.Equal("新年冲印八折", notice.Title);
            Assert.Equal(fixture.BaseUrl + "notice/1.html", notice.Url);
        }

        [Fact]
        public void Login_is_refused_for_a_wrong_password()
        {
            Assert.Equal(string.Empty, ClientServiceHelper.Login(fixture.LoginName, "wrong1"));
            string sign = ClientServiceHelper.Login(fixture.LoginName, ClientServiceFixture.Password);
            Assert.NotEmpty(sign);
            Assert.NotEqual(GlobalsHelper.Sign, sign);
        }

        [Fact]
        public void RegCustomer_refuses_a_taken_login_name()
        {
            Assert.Equal("登录名已被使用", fixture.Register(fixture.LoginName));
        }

        [Fact]
        public void Registration_lists_narrow_by_province_state_and_county()
        {
            Assert.Equal(new[] { "GD", "ZJ" }, Codes(GlobalsHelper.GetCustomerRegProvinces(), "ProvinceCode"));
            Assert.Equal(new[] { "GD01", "GD02" }, Codes(GlobalsHelper.GetCustomerRegStates("GD"), "StateCode"));
            Assert.Equal(new[] { "GD0101", "GD0102" }, Codes(GlobalsHelper.GetCustomerRegCounties("GD01"), "CountyCode"));
            Assert.Equal(new[] { "S001", "S002" }, Codes(GlobalsHelper.GetCustomerRegStores("GD0101"), "Code"));
        }

        [Fact]
        public void A_store_code_narrows_the_registration_set()
        {
            DataSet set = ClientServiceHelper.GetCustomerRegInfoSet("S004");
            Assert.Equal(new[] { "GD" }, Codes(set.Tables["Province"].DefaultView, "ProvinceCode"));
            Assert.Equal(new[] { "GD02" }, Codes(set.Tables["State"].DefaultView, "StateCode"));
            Assert.Equal(new[] { "GD0201" }, Codes(set.Tables["County"].DefaultView, "CountyCode"));
            Assert.Equal(new[] { "S004" }, Codes(set.Tables["DevelopStore"].DefaultView, "Code"));
        }

        [Fact]
        public void VerifyOrderTerms_offers_the_modes_the_expend_reaches()
        {
            DataSet terms = GlobalsHelper.VerifyOrderTerms(15m);
            Assert.Equal(new[] { "门市自取", "平邮" }, GlobalsHelper.GetSendingModes(terms).Select(mode => mode.Name));
            DataRow consignee = GlobalsHelper.GetConsigneeTable(terms).Rows[0];
            Assert.Equal("张三", consignee["Consignee"]);
            Assert.Equal("广州市天河路1号", consignee["Address"]);
        }

        [Fact]
        public void Order_needs_its_files_and_balance_is_remittances_less_orders()
        {
            decimal before = GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance;
            GlobalsHelper.AddRemitRecord(100m, DateTime.Today, "银行转账");

            DataSet order = GlobalsHelper.GetOrderInfoSetSchema();
            Guid orderId = Guid.NewGuid();
            string sid = "s-" + Guid.NewGuid().ToString("N");
            AddRow(order, "Order", "OrderId", orderId, "CustomerId", GlobalsHelper.Customer.CustomerId);
            AddRow(order, "OrderItem", "OrderItemId", Guid.NewGuid(), "OrderId", orderId, "SID", sid, "FileName", "a.jpg");
            AddRow(order, "OrderFund", "OrderFundId", Guid.NewGuid(), "OrderId", orderId, "TotalAmount", 12.5m);
            Assert.Equal("照片尚未上传完成：a.jpg", GlobalsHelper.CreateOrder(order));

            // 内容里的换行和 "--" 不能截断文件
            byte[] photo = Encoding.ASCII.GetBytes("JPEG\r\n--x\r\n\r\nend");
            Assert.Throws<WebException>(() => Upload(orderId, sid, "not-a-sign", photo));
            Upload(orderId, sid, GlobalsHelper.Sign, photo);
            string saved = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "uploads",
                GlobalsHelper.Customer.CustomerId.ToString("N"), orderId.ToString("N"), sid + ".jpg");
            Assert.Equal(photo, File.ReadAllBytes(saved));

            Assert.Equal(string.Empty, GlobalsHelper.CreateOrder(order));
            Assert.Equal(before + 100m - 12.5m, GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance);
        }

        private static string[] Codes(DataView view, string column)
        {
            return view.Cast<DataRowView>().Select(row => (string)row[column]).ToArray();
        }

        private static void AddRow(DataSet set, string table, params object[] nameValues)
        {
            DataRow row = set.Tables[table].NewRow();
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                row[(string)nameValues[i]] = nameValues[i + 1];
            }
            set.Tables[table].Rows.Add(row);
        }

        // 照片连同 OrderItem 的参数以 multipart/form-data 上传
        private static void Upload(Guid orderId, string sid, string sign, byte[] photo)
        {
            string boundary = "----" + Guid.NewGuid().ToString("N");
            string[] fields = { "oid", orderId.ToString("N"), "cid", GlobalsHelper.Customer.CustomerId.ToString("N"),
                "sid", sid, "sign", sign, "udate", "240520", "NeatUpload_PostBackID", "1" };
            StringBuilder head = new StringBuilder();
            for (int i = 0; i < fields.Length; i += 2)
            {
                head.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", boundary, fields[i], fields[i + 1]);
            }
            head.AppendFormat("--{0}\r\nContent-Disposition: form-data; name=\"file\"; filename=\"a.jpg\"\r\nContent-Type: image/jpeg\r\n\r\n", boundary);
            byte[] body = Encoding.UTF8.GetBytes(head.ToString()).Concat(photo)
                .Concat(Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n")).ToArray();
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "multipart/form-data; boundary=" + boundary;
                client.UploadData(GlobalsHelper.GetSuitableStorageHost().UploadUrl, "POST", body);
            }
        }
    }
}
