/*
 * Code-behind for a page that does no server-side work on load; what it shows comes from its
 * markup and its single form control.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_Consultation_Child 的摘要说明
    /// </summary>
    public partial class oDoct_Consultation_Child : System.Web.UI.Page
    {

        /// <summary>
        /// Left empty, so each request, first load or postback, only renders the markup.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
