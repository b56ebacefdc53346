/*
 * Reads the optional SrcFlag query value into a public field, keeping "0" when it is absent. The
 * page does nothing else on load.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace oDOCT
{
    public partial class oDoct_Templete : System.Web.UI.Page
    {
        public string SrcFlag = "0";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["SrcFlag"] != null)
            {
                SrcFlag = Request.QueryString["SrcFlag"].ToString();
            }
        }
    }
}
