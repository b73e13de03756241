/*
 * Drives LoginForm end to end while a WinForms timer acts as the user in the modal windows that
 * appear. On each tick it fills in and submits RegForm once, and answers any other window with OK
 * while counting it. A click that opens a modal dialog blocks the test until that dialog closes,
 * so the timer ticks do all the work inside dialogs. A second class checks ValidHelper's accept
 * and reject rules on sample strings and needs no server.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using jalvivik.client.Utils;
using jalvivik.shared.utils;
using Xunit;

namespace jalvivik.client.Tests
{
    [Collection("ClientService")]
    public class LoginTests
    {
        /// <summary>
        /// 注册 → RegForm 提交 → 登录框取回登录名和密码；错误密码弹出提示并留下；正确密码设签名并关闭。
        /// 消息框由计时器按“确定”关掉并计数；签名最后还原为夹具客户的。
        /// </summary>
        [Fact]
        public void LoginForm_registers_through_RegForm_refuses_a_wrong_password_and_logs_in()
        {
            // The "r" prefix keeps this name apart from the fixture's "t" names.
            string loginName = "r" + Guid.NewGuid().ToString("N").Substring(0, 12);
            // Saved so that finally can put back the fixture customer's sign for the other tests
            // in the collection.
            string fixtureSign = GlobalsHelper.Sign;
            int messages = 0;
            bool submitted = false;
            LoginForm login = new LoginForm();
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += delegate
            {
                Form[] open = Application.OpenForms.Cast<Form>().ToArray();
                // Any open form that is neither LoginForm nor RegForm counts as a message. It is
                // answered before RegForm is touched, so a message shown over RegForm is closed
                // first.
                Form message = open.FirstOrDefault(f => !(f is LoginForm) && !(f is RegForm));
                RegForm reg = open.OfType<RegForm>().FirstOrDefault();
                if (message != null)
                {
                    messages++;
                    message.DialogResult = DialogResult.OK;
                }
                else if (reg != null && !submitted)
                {
                    // Set before the fields are filled, so ticks that fire while the submit's
                    // message is up never fill or submit a second time.
                    submitted = true;
                    Find<TextBox>(reg, "txtLoginName").Text = loginName;
                    Find<TextBox>(reg, "txtUsername").Text = "李四";
                    Find<TextBox>(reg, "txtPassword").Text = "abc123";
                    Find<TextBox>(reg, "txtConfirmPassword").Text = "abc123";
                    Find<TextBox>(reg, "txtMobile").Text = "13800000000";
                    Find<TextBox>(reg, "txtAddress").Text = "广州市越秀路2号";
                    // Queues the click to run after this tick handler returns instead of running
                    // it inside the handler.
                    reg.BeginInvoke(new Action(Find<Button>(reg, "btnSubmit").PerformClick));
                }
            };
            try
            {
                login.Show();
                timer.Start();
                // Returns only after RegForm closes. By then exactly one message must have been
                // answered, and the login form holds the new name and password.
                Find<Button>(login, "btnReg").PerformClick();
                Assert.Equal(1, messages);
                Assert.Equal(loginName, Find<TextBox>(login, "txtLoginName").Text);
                Assert.Equal("abc123", Find<TextBox>(login, "txtPassword").Text);

                // Clearing the sign lets the wrong-password step prove that a failed login leaves
                // it unset.
                GlobalsHelper.Sign = null;
                Find<TextBox>(login, "txtPassword").Text = "wrong1";
                Find<Button>(login, "btnLogin").PerformClick();
                Assert.Equal(2, messages);
                Assert.Null(GlobalsHelper.Sign);
                Assert.False(login.IsDisposed);

                Find<TextBox>(login, "txtPassword").Text = "abc123";
                // With the right password the sign is set and the form closes; a shown, non-modal
                // form is disposed when it closes.
                Find<Button>(login, "btnLogin").PerformClick();
                Assert.False(string.IsNullOrEmpty(GlobalsHelper.Sign));
                Assert.True(login.IsDisposed);
            }
            finally
            {
                timer.Dispose();
                login.Dispose();
                GlobalsHelper.Sign = fixtureSign;
            }
        }

        /// <summary>
        /// Searches nested containers; [0] throws if no control has that name.
        /// </summary>
        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }
    }

    public class ValidHelperTests
    {
        [Fact]
        public void ValidHelper_keeps_the_rules_RegForm_states()
        {
            // Login names allow Latin letters, digits and CJK characters, but reject a space, an
            // underscore or an empty string.
            Assert.True(ValidHelper.IsWellLoginName("zhang3") && ValidHelper.IsWellLoginName("张三"));
            Assert.False(ValidHelper.IsWellLoginName("zhang 3") || ValidHelper.IsWellLoginName("a_b") || ValidHelper.IsWellLoginName(""));
            Assert.True(ValidHelper.IsWellPassword("ab12!#"));
            // Passwords reject a space and CJK characters.
            Assert.False(ValidHelper.IsWellPassword("ab 123") || ValidHelper.IsWellPassword("密码123456"));
            Assert.True(ValidHelper.IsEmail("someone@mail.example"));
            Assert.False(ValidHelper.IsEmail("someone@mail") || ValidHelper.IsEmail("someone.mail.example"));
            // QQ numbers are accepted at 11 digits and rejected at 12 or when they contain a
            // letter.
            Assert.True(ValidHelper.IsQQ("12345678901"));
            Assert.False(ValidHelper.IsQQ("123456789012") || ValidHelper.IsQQ("12a45"));
            // A phone number may carry an area code and an extension joined by hyphens; a space
            // separator or a 3-digit number is rejected.
            Assert.True(ValidHelper.IsPhone("010-12345678-123") && ValidHelper.IsPhone("12345678"));
            Assert.False(ValidHelper.IsPhone("010 12345678") || ValidHelper.IsPhone("010-123"));
            // A mobile number must be 11 digits; 10 and 12 digits both fail.
            Assert.True(ValidHelper.IsMobile("13800000000"));
            Assert.False(ValidHelper.IsMobile("1380000000") || ValidHelper.IsMobile("138000000001"));
        }
    }
}
