/*
 * Code-behind for the login page. The button handler rejects an empty trimmed account, checks the
 * credentials through HisLogin.Login and on success redirects to the outpatient doctor entrance.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Web
{
    /// <summary>
    /// 登录：账号、密码与账号表核对，成功后进入门诊医生站
    /// </summary>
    public partial class Login : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.SetHeaderNoCache();
        }

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            string account = txtAccount.Text.Trim();
            if (account == "")
            {
                lblMsg.Text = "请输入账号！";
                return;
            }
            // The session is cleared before the credential check, so a failed login also drops any
            // earlier session.
            Session.Clear();
            if (!HisControl.HisLogin.Login(account, txtPassword.Text))
            {
                lblMsg.Text = "账号或密码错误！";
                return;
            }
            Response.Redirect("~/oDoct/oDoct_Entrance.aspx");
        }
    }
}
