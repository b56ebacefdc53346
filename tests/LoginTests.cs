/*
 * Checks the login form through Site's HTTP client. A correct account is redirected to the
 * entrance and can then fetch a protected page. A wrong password or an empty account stays on the
 * login page with a message, and later requests are redirected to Login.aspx.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    public class LoginTests
    {
        [Fact]
        public async Task RightAccountLogsInAndReachesTheEntrance()
        {
            var site = new Site();
            var page = await site.Login();
            // A successful login answers with a 302 redirect rather than a page.
            Assert.Equal(HttpStatusCode.Found, page.Status);
            Assert.EndsWith("/oDoct/oDoct_Entrance.aspx", page.Location);
            // 账号表存的是密码的散列，不是密码
            Assert.DoesNotContain(Site.Password, Site.Sql("select Password from G_B_Account where AccountID='doctor'").Rows[0][0].ToString());

            var shell = await site.Get("/oDoct/oDoct_PrePay_Deduct.aspx");
            Assert.Equal(HttpStatusCode.OK, shell.Status);
            Assert.Contains("门诊扣款作废", shell.Html);
        }

        [Theory]
        [InlineData("doctor", "wrong", "账号或密码错误！")]
        [InlineData("", "doctor123", "请输入账号！")]
        public async Task WrongOrEmptyAccountIsRefusedAndPagesSendToLogin(string account, string password, string message)
        {
            var site = new Site();
            var page = await site.Login(account, password);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains(message, page.Html);

            // 没有登录会话的页面请求被送回登录页
            var shell = await site.Get("/oDoct/oDoct_PrePay_Deduct.aspx");
            // No session was created, so the protected page redirects instead of rendering.
            Assert.Equal(HttpStatusCode.Found, shell.Status);
            Assert.EndsWith("/Login.aspx", shell.Location);
        }
    }
}
