/*
 * One xUnit collection fixture starts ClientServiceStub.Program at the configured service host,
 * registers a customer with a random login name, and logs in. The login's sign goes into
 * GlobalsHelper.Sign, so every class marked [Collection("ClientService")] shares one server and
 * one signed-in customer. xUnit builds the fixture once per collection and runs that collection's
 * tests one after another, so they all see the same static GlobalsHelper state. The tests here
 * check the start-up info and the registration lookup lists against what the server returns.
 */
using System;
using System.Data;
using System.Linq;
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

        /// <summary>
        /// The name is "t" plus 12 hex digits, 13 characters in all, so a rerun never hits a login
        /// that an earlier run registered.
        /// </summary>
        public readonly string LoginName = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);

        public readonly string BaseUrl;

        public ClientServiceFixture()
        {
            BaseUrl = new Uri(ConfigHelper.GetConfig("ClientService.Url")).GetLeftPart(UriPartial.Authority) + "/";
            ClientServiceStub.Program.Start(BaseUrl);
            // An empty string means the registration succeeded; any message fails the fixture and
            // therefore every test in the collection. Login must come after it, because it needs
            // the account.
            Assert.Equal(string.Empty, Register(LoginName));
            GlobalsHelper.Sign = ClientServiceHelper.Login(LoginName, Password);
        }

        /// <summary>
        /// Fills one row of the new-customer table that GlobalsHelper supplies, using the first
        /// store in county GD0101, and submits it. It returns the server's message, which is empty
        /// on success.
        /// </summary>
        public string Register(string loginName)
        {
            DataTable table = GlobalsHelper.GetCustomerRegInfoTable(CustomerRegInfo.NewCustomer);
            DataRow row = table.NewRow();
            // Index [0] throws if the server lists no store for this county.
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

    /// <summary>
    /// Binds the fixture to the name "ClientService"; classes that use that name receive the same
    /// fixture instance.
    /// </summary>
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
            // One price per row of the spec table, in the table's row order, looked up by
            // PhotoSpecId.
            decimal[] prices = GlobalsHelper.GetPhotoSpecTable().Rows.Cast<DataRow>()
                .Select(row => GlobalsHelper.GetDevelopPrice((int)row["PhotoSpecId"])).ToArray();
            Assert.Equal(new[] { 0.80m, 1.00m, 2.00m, 5.50m }, prices);
            Assert.Single(GlobalsHelper.LocalStorageHosts);
            Assert.Equal(fixture.BaseUrl + "upload/ext/", GlobalsHelper.GetSuitableStorageHost().UploadUrl);
        }

        [Fact]
        public void Registration_lists_narrow_by_province_state_and_county()
        {
            Assert.Equal(new[] { "GD", "ZJ" }, Codes(GlobalsHelper.GetCustomerRegProvinces(), "ProvinceCode"));
            Assert.Equal(new[] { "GD01", "GD02" }, Codes(GlobalsHelper.GetCustomerRegStates("GD"), "StateCode"));
            Assert.Equal(new[] { "GD0101", "GD0102" }, Codes(GlobalsHelper.GetCustomerRegCounties("GD01"), "CountyCode"));
            Assert.Equal(new[] { "S001", "S002" }, Codes(GlobalsHelper.GetCustomerRegStores("GD0101"), "Code"));
        }

        /// <summary>
        /// Reads one string column from each row, in the view's order; a null or non-string cell
        /// throws on the cast.
        /// </summary>
        private static string[] Codes(DataView view, string column)
        {
            return view.Cast<DataRowView>().Select(row => (string)row[column]).ToArray();
        }
    }
}
