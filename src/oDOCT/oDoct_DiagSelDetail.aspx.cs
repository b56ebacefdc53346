/*
 * Shows the detail rows of one diagnosis template in a paged grid. Page_Load checks the login
 * session, takes the hospital ID from the session and the template number from the query string,
 * and binds the grid only on first load. Paging sets the new page index and then runs the same
 * bind again. Both filter values live in fields that Page_Load fills on every request, so any bind
 * has to run after Page_Load.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using YYControls;
using BLL.oDoct;
using HisControl;
using BLL;


namespace Web.oDOCT
{
    public partial class oDoct_DiagSelDetail : System.Web.UI.Page
    {
        /// <summary>
        /// Hospital ID from the session, filled on every request before any bind.
        /// </summary>
        private string sesHID = "";
        public string TempletNo = "";

        protected void BindTemplet_Detail()
        {
            ArrayList lstAr = new ArrayList();

            // Doubling single quotes keeps the template number inside its SQL string literal.
            lstAr.Add("tem_detail.TempletNo = '" + TempletNo.Replace("'", "''") + "'");
            lstAr.Add("tem_detail.HospitalID='" + sesHID + "'");

            DataTable dt = oDoct_Diag_Templet_Main.oDoct_Diag_Templet_Detail_GetInfo(lstAr);
            if (dt != null && dt.Rows.Count > 0)
            {
                this.gvInfo.DataSource = dt;
                this.gvInfo.DataBind();
                
            }
            else
            {
                // An empty or null result is bound as null, so the grid shows no rows.
                this.gvInfo.DataSource = null;
                this.gvInfo.DataBind();
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
            sesHID = this.Session["HospitalID"].ToString();
            if (Request.QueryString["TempletNo"] != null)
            {
                TempletNo = Request.QueryString["TempletNo"].ToString();
            }
            if (!IsPostBack)
            {
                this.BindTemplet_Detail();
            }
        }
        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            this.gvInfo.PageIndex = e.NewPageIndex;
            this.BindTemplet_Detail();
        }
    }
}
