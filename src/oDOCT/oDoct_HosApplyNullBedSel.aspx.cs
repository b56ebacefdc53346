/*
 * Shows real beds for hospital-admission bed selection in a paged grid, filtered by department, by
 * ward or not at all. On every request, postbacks included, Page_Load reloads the hospital from
 * the session and the Dept and WardCode filters from the query string into fields, then binds the
 * grid. These fields are refilled before postback events run, so the paging handler can reuse them
 * to rebind with the same filter. Each bind method asks oDoct_Pat_Apply_Bed_Main for a table and
 * binds it, or binds nothing when the table is null or empty.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using BLL.oDoct;
using System.Data.SqlClient;
using YYControls;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_HosApplyNullBedSel 的摘要说明
    /// </summary>
    public partial class oDoct_HosApplyNullBedSel : System.Web.UI.Page
    {
        #region 全局参数

        /// <summary>
        /// Per-request filter state. A new page object starts these as empty strings, so only
        /// Page_Load's reads carry values into later event handlers.
        /// </summary>
        private string sesHID = "";
        private string Dept = "";
        private string WardCode = "";

        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession();  //护士站通过session验证是否登陆
            HisControl.HisLogin.SetHeaderNoCache();             //设置页面不缓存

            if (Session["HospitalID"] == null)
            {
                // Only an alert script is written; the method goes on and binds with an empty
                // hospital ID.
                Response.Write("<script>alert('你长时间没有登录，请重新登录！')</script>");
            }
            else
            {
                sesHID = Session["HospitalID"].ToString();
            }
            //已知科室编号，绑定病区实床
            if (Request.QueryString["Dept"] != null)
            {
                Dept = Request.QueryString["Dept"].ToString();
            }
            //已知病区编号，绑定病区实床
            if (Request.QueryString["WardCode"] != null)
            {
                WardCode = Request.QueryString["WardCode"].ToString();
            }
            //已知科室编号，绑定病区实床
            if (Dept != "")
            {
                // If both Dept and WardCode are supplied, both binds run, and the grid keeps the
                // ward-based result because it is bound second.
                Bind_Bed_GetInfoByDept(Dept, sesHID);
            }
            //已知病区编号，绑定病区实床
            if (WardCode != "")
            {

                Bind_Bed_GetInfoByWardCode(WardCode, sesHID);
            }
            if (Dept == "" && WardCode == "")//如果未知，绑定所有科室编号，绑定病区实床
            {
                Bind_Bed_GetInfoAll(sesHID);
            }
        }



        /// <summary>
        /// 根据科室编号，绑定病区实床
        /// </summary>
        /// <param name="Dept"></param>
        /// <param name="sesHID"></param>
        protected void Bind_Bed_GetInfoByDept(string Dept, string sesHID)
        {
            System.Data.DataTable dt = oDoct_Pat_Apply_Bed_Main.Bed_List_TotalByDept(Dept, sesHID);
            // A null or zero-row table leads to binding a null source, which clears rows left from
            // an earlier bind.
            if (dt != null && dt.Rows.Count > 0)
            {
                this.gvInfo.DataSource = dt;
                this.gvInfo.DataBind();
            }
            else
            {
                this.gvInfo.DataSource = null;
                this.gvInfo.DataBind();
            }
        }



        /// <summary>
        /// 根据病区编号，绑定病区实床
        /// </summary>
        /// <param name="WardCode"></param>
        /// <param name="sesHID"></param>
        protected void Bind_Bed_GetInfoByWardCode(string WardCode, string sesHID)
        {
            System.Data.DataTable dt = oDoct_Pat_Apply_Bed_Main.Bed_List_TotalByWardCode(WardCode, sesHID);
            if (dt != null && dt.Rows.Count > 0)
            {
                this.gvInfo.DataSource = dt;
                this.gvInfo.DataBind();
            }
            else
            {
                this.gvInfo.DataSource = null;
                this.gvInfo.DataBind();
            }
        }



        /// <summary>
        /// 绑定所有病区实床信息
        /// </summary>
        /// <param name="sesHID"></param>
        protected void Bind_Bed_GetInfoAll(string sesHID)
        {
            System.Data.DataTable dt = oDoct_Pat_Apply_Bed_Main.Bed_List_TotalAll(sesHID);
            if (dt != null && dt.Rows.Count > 0)
            {
                this.gvInfo.DataSource = dt;
                this.gvInfo.DataBind();
            }
            else
            {
                this.gvInfo.DataSource = null;
                this.gvInfo.DataBind();
            }
        }


        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index is set before rebinding so the bind below renders the requested page;
            // Page_Load has already bound the grid once during this postback.
            this.gvInfo.PageIndex = e.NewPageIndex;
            //已知科室编号，绑定病区实床
            if (Dept != "")
            {
                Bind_Bed_GetInfoByDept(Dept, sesHID);
            }
            //已知病区编号，绑定病区实床
            if (WardCode != "")
            {

                Bind_Bed_GetInfoByWardCode(WardCode, sesHID);
            }
            if (Dept == "" && WardCode == "")//如果未知，绑定所有科室编号，绑定病区实床
            {
                Bind_Bed_GetInfoAll(sesHID);
            }
        }
    }
}
