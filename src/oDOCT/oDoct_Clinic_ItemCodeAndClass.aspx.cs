/*
 * Lists clinic items for the logged-in hospital in GridViewDrug and lets the user pick one. The
 * list can be narrowed to the class passed as OrderClass in the query string. Page_Load and the
 * paging handler both rebind through GridViewBindInfo, and hidQueryString keeps the class across
 * postbacks. Double-clicking a row reloads that item by ClinicNo, copies its name, code, class and
 * number into hidden fields, and registers a call to the client CloseWin function.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using HisControl;

namespace Web.oDOCT
{
    public partial class oDoct_Clinic_ItemCodeAndClass : System.Web.UI.Page
    {
        /// <summary>
        /// Counter for client-side row ids. It starts at 0 on each request because the page object
        /// is created per request, and each bound data row takes the next value.
        /// </summary>
        int rowIndex;
        string hospitalID = "";
        DataSet ds;
        DataTable dt;

        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();

            // When the session has no hospital, the alert script is written but processing
            // continues. hospitalID then stays empty, and any binding below filters on
            // HospitalID=''.
            if (Session["HospitalID"] == null)
            {
                Response.Write("<script>alert('你长时间没有登录，请重新登录！');top.close();</script>");
            }
            else
            {
                hospitalID = Session["HospitalID"].ToString();
            }


            // There is no IsPostBack check, so the grid is rebound on every request that carries
            // OrderClass, postbacks included.
            if (Request.QueryString["OrderClass"] != null)
            {
                hidQueryString.Value = Request.QueryString["OrderClass"];
                GridViewBindInfo(Request.QueryString["OrderClass"], hospitalID);
            }

            if (Request.QueryString["EntranceFlag"] != null)
            {
                // Any value of EntranceFlag sets the hidden flag to "2".
                h_EntranceFlag.Value = "2";
            }
        }

        protected void GridViewDrug_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GridViewDrug.PageIndex = e.NewPageIndex;
            GridViewBindInfo(hidQueryString.Value, hospitalID);
        }

        protected void GridViewDrug_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName.ToString() == "DoubleClick")
            {
                // CommandArgument holds the row index within the current page, and DataKeys is
                // indexed the same way. The grid's data keys must include ClinicNo.
                string ClinicNo = GridViewDrug.DataKeys[Convert.ToInt32(e.CommandArgument)]["ClinicNo"].ToString();
                string sYZ = hidYZ.Value;
                System.Collections.ArrayList al = new System.Collections.ArrayList();
                al.Add("ClinicNo='" + ClinicNo + "'");
                al.Add("HospitalID='" + hospitalID + "'");
                ds = BLL.oDoct.oDoct_Templet_Admin.GetData_ItemCodeAndClass(al);
                dt = ds.Tables[0];
                // If no row matches, the hidden fields keep their previous values, yet CloseWin is
                // still registered below.
                if (dt != null && dt.Rows.Count > 0)
                {
                    hidItemName.Value = dt.Rows[0]["ClinicName"].ToString();
                    hidItemCode.Value = dt.Rows[0]["ClinicCode"].ToString();
                    hidItemClass.Value = dt.Rows[0]["ClinicClass"].ToString();
                    hidNo.Value = dt.Rows[0]["ClinicNo"].ToString();
                }
                this.Page.RegisterStartupScript("js", "<script>CloseWin();</script>");
            }
        }

        protected void GridViewDrug_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Header and footer rows are skipped. With three data rows the ids are 0, 1 and 2,
                // and ClickRowCss receives the same number.
                e.Row.Attributes.Add("id", rowIndex.ToString());
                e.Row.Attributes.Add("onClick", "ClickRowCss(" + rowIndex.ToString() + ");");
                rowIndex++;
            }
        }


        private void GridViewBindInfo(string orderClass, string hospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + hospitalID + "'");
            if (orderClass != "项目类")//医嘱页类别中的“项目类”不限类别
                al.Add("ClinicClass='" + DAL.DataOper.SqlText(orderClass) + "'");
            ds = BLL.oDoct.oDoct_Templet_Admin.GetData_ItemCodeAndClass(al);
            GridViewDrug.DataSource = ds.Tables[0].DefaultView;
            GridViewDrug.DataBind();
            GridViewDrug.Visible = true;
        }


    }
}
