/*
 * Page code-behind whose load handler is empty, so the page serves only its markup and reads no
 * session, query string or database data.
 */
using System;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using BLL.oDoct;
using DAL;
using AjaxPro;
using BLL.Admin;

namespace Web.oDOCT
{
    public partial class oDoct_DiagIndex : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

    }
}
