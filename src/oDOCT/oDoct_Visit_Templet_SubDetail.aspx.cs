/*
 * Lists the detail rows of one visit template in a paged grid. On first load the template number
 * arrives URL-encoded in DeTemplentNo and is decoded into hidTempletNO. On each paging postback
 * that hidden field supplies the number again, and GridViewDataBind filters by hospital and
 * template number.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using HisControl;

namespace Web.oDOCT
{
    public partial class oDoct_Visit_Templet_SubDetail : System.Web.UI.Page
    {
        private string sesHID = "";
        private DataSet ds;
        private DataTable dt;
        ArrayList Arr = new ArrayList();
        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");

            HisLogin.SetHeaderNoCache();

            // With no hospital ID in the session the client is alerted and the top window is
            // closed; sesHID then stays empty.
            if (Session["HospitalID"] == null)
            {
                Response.Write("<script>alert('你长时间没有登录，请重新登录！');top.close();</script>");
            }
            else
            {
                sesHID = Session["HospitalID"].ToString();
            }


            if (!IsPostBack)
            {
                if (Request.QueryString["DeTemplentNo"] != null)
                {
                    this.hidTempletNO.Value = Server.UrlDecode(Request.QueryString["DeTemplentNo"]);
                    GridViewDataBind();

                }
            }

        }
        

        private DataSet GetData_Detail_ForTempletName(ArrayList AL)
        {
            return BLL.oDoct.oDoct_Templet_Admin.GetData_FromDetail_ForTemplet(AL);
        }
        protected void TempletGridView_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index is set before rebinding so DataBind shows that page.
            this.TempletGridView.PageIndex = e.NewPageIndex;
            GridViewDataBind();
        }

        protected void GridViewDataBind()
        {
            Arr.Add("HospitalID='" + sesHID + "'");
            // The template number came from the query string, so it goes through SqlText before
            // entering the clause.
            Arr.Add("TempletNo='" + SqlText(this.hidTempletNO.Value) + "'");
            ds = this.GetData_Detail_ForTempletName(Arr);
            this.TempletGridView.DataSource = ds.Tables[0].DefaultView;
            this.TempletGridView.DataBind();
            this.TempletGridView.Visible = true;
        }

        //SQL 字符串转义
        private static string SqlText(string value)
        {
            // Doubles single quotes for a quoted SQL literal; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }


    }
}
