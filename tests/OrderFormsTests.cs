/*
 * Exercises the order dialogs against the shared server. CheckoutForm offers only the sending
 * modes the photo total qualifies for and shows the balance and total. RemitForm registers a
 * remittance that raises the balance. ChargeForm's amount ends up in the online charge page URL.
 * MiniForm's checkbox is stored in user settings. Forms are shown non-modally so the test can
 * click buttons directly and read DialogResult afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using jalvivik.client.Manager;
using jalvivik.client.Model;
using jalvivik.client.Properties;
using jalvivik.client.Utils;
using Xunit;

namespace jalvivik.client.Tests
{
    [Collection("ClientService")]
    public class OrderFormsTests
    {
        private readonly ClientServiceFixture fixture;

        public OrderFormsTests(ClientServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Checkout_offers_what_the_total_reaches_and_a_remittance_raises_its_balance()
        {
            // These photos have no files; only their counts and canceled flags matter here.
            PhotoManager photos = new PhotoManager();
            foreach (int count in new[] { 10, 5, 20 })
            {
                photos.AddItem(new PhotoItem(photos) { DevelopCount = count });
            }
            // 不印的照片不计入总额：12.00 够得上平邮(满10)，够不上快递(满20)
            photos.Items[2].Canceled = true;

            // Kept outside the first dialog so the last checkout can compare against it.
            decimal balance;
            using (CheckoutForm checkout = Open(new CheckoutForm(photos)))
            {
                ComboBox modes = Find<ComboBox>(checkout, "cmbSendingMode");
                Assert.Equal(new[] { "门市自取", "平邮" }, modes.Items.Cast<SendingMode>().Select(mode => mode.Name));
                balance = GlobalsHelper.GetCustomerTerm(GlobalsHelper.VerifyOrderTerms(0m)).Balance;
                Assert.Equal(balance.ToString("F2"), Find<Label>(checkout, "lblBalance").Text);

                modes.SelectedIndex = 1;
                // 17.00 = the photo total of 12.00 + 5.00 for this sending mode.
                Assert.Equal("17.00", Find<Label>(checkout, "lblTotal").Text);
                Find<Button>(checkout, "btnYes").PerformClick();
                Assert.Equal(DialogResult.OK, checkout.DialogResult);
                Assert.Equal("平邮", checkout.SendingMode.Name);
                // The consignee address defaults to the address the fixture registered.
                Assert.Equal("广州市天河路1号", checkout.ConsigneeInfo.Address);
            }

            using (RemitForm remit = Open(new RemitForm()))
            {
                // 金额为 0 时服务拒绝：提示后窗口留着，余额不变
                List<string> captions = new List<string>();
                // The refusal appears as a message box while PerformClick runs, so the timer has
                // to answer it.
                using (MainFormTests.AnswerMessageBoxes(captions))
                {
                    Find<Button>(remit, "btnYes").PerformClick();
                }
                Assert.Equal(new[] { "汇款登记" }, captions);
                Assert.Equal(DialogResult.None, remit.DialogResult);
                Assert.True(remit.Visible);

                Find<NumericUpDown>(remit, "nudAmount").Value = 100m;
                Find<TextBox>(remit, "txtMemo").Text = "工行转账";
                Find<Button>(remit, "btnYes").PerformClick();
                // An accepted amount closes the dialog with OK.
                Assert.Equal(DialogResult.OK, remit.DialogResult);
            }

            using (CheckoutForm checkout = Open(new CheckoutForm(photos)))
            {
                // A new checkout reads the balance from the server again, so the remittance must
                // already be counted.
                Assert.Equal((balance + 100m).ToString("F2"), Find<Label>(checkout, "lblBalance").Text);
            }
        }

        [Fact]
        public void Account_pages_and_online_charge_name_the_signed_in_customer()
        {
            using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            {
                // Every page type is downloaded, and each page must name the fixture's customer,
                // which shows the URL identifies the signed-in customer.
                foreach (CustomerSrvWebPageUrlType type in Enum.GetValues(typeof(CustomerSrvWebPageUrlType)))
                {
                    Assert.Contains(fixture.LoginName, client.DownloadString(GlobalsHelper.GetCustomerSrvWebPageUrl(type, null)));
                }

                decimal amount;
                using (ChargeForm charge = Open(new ChargeForm()))
                {
                    Find<NumericUpDown>(charge, "nudAmount").Value = 50m;
                    Find<Button>(charge, "btnYes").PerformClick();
                    Assert.Equal(DialogResult.OK, charge.DialogResult);
                    amount = charge.Amount;
                }
                Uri url = GlobalsHelper.GetDevMgtWebPageUrl(DevMgtWebPageUrlType.OnlineCharge, new NameValueCollection { { "amount", amount.ToString() } });
                // The URL is the configured host plus "payment/?action=req&val=", then the amount,
                // a comma and the current sign.
                Assert.Equal(ConfigHelper.GetConfig("DevMgtWebPage.Host") + "payment/?action=req&val=50," + GlobalsHelper.Sign, url.ToString());
                string page = client.DownloadString(url);
                Assert.Contains(fixture.LoginName, page);
                // The page shows the amount with two decimals.
                Assert.Contains("50.00", page);
            }
        }

        [Fact]
        public void MiniForm_not_next_show_is_saved_for_the_next_start()
        {
            try
            {
                using (MiniForm mini = Open(new MiniForm()))
                {
                    Find<CheckBox>(mini, "chkNotNextShow").Checked = true;
                }
                // Reload reads the saved settings again, so a true value proves that closing the
                // form saved it, not just set it in memory.
                Settings.Default.Reload();
                Assert.True(Settings.Default.MiniFormNotNextShow);
            }
            finally
            {
                // Reset and saved so later tests and runs start with the box unchecked.
                Settings.Default.MiniFormNotNextShow = false;
                Settings.Default.Save();
            }
        }

        private static T Open<T>(T form) where T : Form
        {
            // Show instead of ShowDialog, so the call returns and the test can operate the form.
            form.Show();
            return form;
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested containers; [0] throws if no control has that name.
            return (T)form.Controls.Find(name, true)[0];
        }
    }
}
