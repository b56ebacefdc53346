/*
 * Shows inpatient bed applications in a paged grid, optionally narrowed to an applying department
 * and a ward taken from the query string. Page_Load builds the conditions and binds on every
 * request, including postbacks. The paging handler rebuilds the same conditions and binds again at
 * the new page index.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using YYControls;
using HisControl;

namespace Web.oDOCT
{
    public partial class oDoct_HosApplyBedSel : System.Web.UI.Page
    {
        /// <summary>
        /// 申请科室
        /// </summary>
        private string Dept = "";
        /// <summary>
        /// 病区Code
        /// </summary>
        private string WardCode = "";
        private string sesHID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
           
            // Session HospitalID must exist; it is quoted into a condition on the a alias that is
            // always added.
            sesHID = Session["HospitalID"].ToString();
            ArrayList al = new ArrayList();
            #region 判断是否为空，若是，ArrayList为空，若不是,ArrayList相关字段赋值
            if (Request.QueryString["Dept"] != null)
            {
                Dept = Request.QueryString["Dept"].ToString();
            }
            if (Request.QueryString["WardCode"] != null)
            {
                WardCode = Request.QueryString["WardCode"].ToString();
            }
            // A missing or empty value adds no filter; single quotes in the value are doubled.
            if (Dept != "")
            {
                al.Add("ApplyDept='" + Dept.Replace("'", "''") + "'");
            }
            if (WardCode != "")
            {
                al.Add("WardCode='" + WardCode.Replace("'", "''") + "'");
            }
            #endregion
            al.Add("a.HospitalID ='" + sesHID + "'");
            BindPat_Apply_Bed_GetInfo(al);
        }
        /// <summary>
        /// 绑定入院床位申请主表
        /// <param name="al">查询条件集合</param>
        /// </summary>
        protected void BindPat_Apply_Bed_GetInfo(ArrayList al)
        {
            DataTable dt = BLL.oDoct.oDoct_Pat_Apply_Bed_Main.Pat_Apply_Bed_GetInfo(al);
            // A null or empty result binds null, so the grid shows its empty state and no rows
            // from an earlier binding.
            if (dt != null && dt.Rows.Count > 0)
            {
                gvInfo.DataSource = dt;
                gvInfo.DataBind();
            }
            else
            {
                gvInfo.DataSource = null;
                gvInfo.DataBind();
            }
        }

        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Dept and WardCode were set by Page_Load earlier in the same request, so this
            // rebuilds the same conditions.
            gvInfo.PageIndex = e.NewPageIndex;
            ArrayList al = new ArrayList();
            if (Dept != "")
            {
                al.Add("ApplyDept='" + Dept.Replace("'", "''") + "'");
            }
            if (WardCode != "")
            {
                al.Add("WardCode='" + WardCode.Replace("'", "''") + "'");
            }
            al.Add("a.HospitalID ='" + sesHID + "'");

            BindPat_Apply_Bed_GetInfo(al);
        }


    }
}
