/*
 * On every request Page_Load adds the page title and calls HisLogin.ChkSession and
 * SetHeaderNoCache; the code-behind has no other server-side logic.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace oDOCT
{
    public partial class oDoct_PrePay_Deduct : System.Web.UI.Page
    {
        string HospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            TitleTool1.Add("门诊扣款作废", "");
            HisControl.HisLogin.ChkSession("");//Session检查
            HisControl.HisLogin.SetHeaderNoCache();
        }
    }
}
