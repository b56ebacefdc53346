/*
 * Shows a pick list of composite templates of one class, chosen by the OrderClass query value: 1
 * drug, 2 clinical orders, 3 file index, 9 diagnosis. The page binds that class's templates for
 * the hospital into one of four grids and hides the other three. The class is copied into a hidden
 * field so paging handlers rebind the same grid. When a row is double-clicked, the handler looks
 * up the template by its data key, writes its number and name into hidden fields and registers
 * CloseWin. The fields ds and dt hold the latest lookup, and rowIndex numbers data rows during
 * binding.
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
using BLL.oDoct;

namespace Web.oDOCT
{
    public partial class oDoct_Visit_TempletZCMX : System.Web.UI.Page
    {
        /// <summary>
        /// Stays empty when the session has no hospital ID.
        /// </summary>
        private string sesHID = "";
         protected void Page_Load(object sender, EventArgs e)
        {
            //验证是否登录
            HisLogin.ChkSession("");
            //设置页面不缓存
            HisLogin.SetHeaderNoCache ();

            // If the session has no hospital ID, an alert and a window close are written out, but
            // the request goes on with an empty hospital ID.
            if (Session["HospitalID"] == null)
            {
                Response.Write("<script>alert('你长时间没有登录，请重新登录！');top.close();</script>");
            }
            else
            {
                sesHID = Session["HospitalID"].ToString();
            }

            // The query string stays with the page URL, so the grid is rebound on postbacks too,
            // before any event handler runs.
            if (Request.QueryString["OrderClass"] != null)
            {
                hidZCClassValue.Value = Request.QueryString["OrderClass"];
                GridViewBindInfo(Request.QueryString["OrderClass"], sesHID);
            }
        }

         #region 选套数据
         #region 药品_选套数据

         protected void GridViewDrug_PageIndexChanging(object sender, GridViewPageEventArgs e)
         {
             // The new index is set before rebinding, so the grid shows the requested page.
             GridViewDrug.PageIndex = e.NewPageIndex;
             GridViewBindInfo(hidZCClassValue.Value, sesHID);
         }
         protected void GridViewDrug_RowCommand(object sender, GridViewCommandEventArgs e)
         {
             if (e.CommandName.ToString() == "DoubleClick")
             {
                 // CommandArgument is used as a row index into DataKeys, so the grid's
                 // DataKeyNames must include TempletNo.
                 string templetNo = GridViewDrug.DataKeys[Convert.ToInt32(e.CommandArgument)]["TempletNo"].ToString();                 
                 ArrayList AL = new ArrayList();
                 // The selected template is looked up again by its number within the current
                 // hospital.
                 AL.Add("TempletNo='" + templetNo + "'"); 
                 AL.Add("HospitalID='" + sesHID + "'");
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromDrug(AL);
                 dt = ds.Tables[0];
                 // If the lookup returns no rows, the hidden fields keep their earlier values.
                 if (dt != null && dt.Rows.Count > 0)
                 {
                     hidTSZCTempletNo.Value = dt.Rows[0]["TempletNo"].ToString();
                     hidTSZCTempletName.Value = dt.Rows[0]["TempletName"].ToString();
                 }
                 // CloseWin is registered whether or not a template was found.
                 this.Page.RegisterStartupScript("js", "<script>CloseWin();</script>");                 
             }
         }
         protected void GridViewDrug_RowDataBound(object sender, GridViewRowEventArgs e)
         {
             if (e.Row.RowType == DataControlRowType.DataRow)
             {
                 // Each data row gets the current counter value as its HTML id: 0 for the first
                 // row bound on this request, 1 for the next, and so on.
                 e.Row.Attributes.Add("id", this.rowIndex.ToString());
                 this.rowIndex = this.rowIndex + 1;
             }
         }
         #endregion

         #region 临床医嘱_选套数据
         protected void GridViewClinic_PageIndexChanging(object sender, GridViewPageEventArgs e)
         {
             GridViewClinic.PageIndex = e.NewPageIndex;
             GridViewBindInfo(hidZCClassValue.Value, sesHID);             
         }
         protected void GridViewClinic_RowCommand(object sender, GridViewCommandEventArgs e)
         {
             if (e.CommandName.ToString() == "DoubleClick")
             {
                 // The key is read from the clinical-order grid in the same way as in the drug
                 // grid.
                 string templetNo = GridViewClinic.DataKeys[Convert.ToInt32(e.CommandArgument)]["TempletNo"].ToString();
                 ArrayList AL = new ArrayList();
                 AL.Add("TempletNo='" + templetNo + "'"); 
                 AL.Add("HospitalID='" + sesHID + "'");
                 // The clinical-order source is used for the lookup; the hidden fields are filled
                 // as in the drug handler.
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromClinic(AL);
                 dt = ds.Tables[0];
                 if (dt != null && dt.Rows.Count > 0)
                 {
                     hidTSZCTempletNo.Value = dt.Rows[0]["TempletNo"].ToString();
                     hidTSZCTempletName.Value = dt.Rows[0]["TempletName"].ToString();
                 }
                 this.Page.RegisterStartupScript("js", "<script>CloseWin();</script>");                 
             }
         }
         protected void GridViewClinic_RowDataBound(object sender, GridViewRowEventArgs e)
         {
             if (e.Row.RowType == DataControlRowType.DataRow)
             {
                 e.Row.Attributes.Add("id", this.rowIndex.ToString());
                 this.rowIndex = this.rowIndex + 1;
             }
         }
         #endregion

         #region 医嘱_选套数据
         protected void GridViewFile_PageIndexChanging(object sender, GridViewPageEventArgs e)
         {
             GridViewFile.PageIndex = e.NewPageIndex;
             GridViewBindInfo(hidZCClassValue.Value, sesHID);
         }
         protected void GridViewFile_RowCommand(object sender, GridViewCommandEventArgs e)
         {
             if (e.CommandName.ToString() == "DoubleClick")
             {
                 // The data key is still named TempletNo in this grid.
                 string templetNo = GridViewFile.DataKeys[Convert.ToInt32(e.CommandArgument)]["TempletNo"].ToString();
                 ArrayList AL = new ArrayList();
                 // The file-index source is filtered on SerialNo, so the grid's TempletNo key is
                 // compared with that column.
                 AL.Add("SerialNo='" + templetNo + "'"); 
                 AL.Add("HospitalID='" + sesHID + "'");
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromMRFileIndex(AL);
                 dt = ds.Tables[0];
                 if (dt != null && dt.Rows.Count > 0)
                 {
                     hidTSZCTempletNo.Value = dt.Rows[0]["TempletNo"].ToString();
                     hidTSZCTempletName.Value = dt.Rows[0]["TempletName"].ToString();
                 }
                 this.Page.RegisterStartupScript("js", "<script>CloseWin();</script>");                 
             }
         }
         protected void GridViewFile_RowDataBound(object sender, GridViewRowEventArgs e)
         {
             if (e.Row.RowType == DataControlRowType.DataRow)
             {
                 e.Row.Attributes.Add("id", this.rowIndex.ToString());
                 this.rowIndex = this.rowIndex + 1;
             }
         }
         #endregion

         #region 诊断数据
         protected void GridViewDiag_PageIndexChanging(object sender, GridViewPageEventArgs e)
         {
             GridViewDiag.PageIndex = e.NewPageIndex;
             GridViewBindInfo(hidZCClassValue.Value, sesHID);
         }
         protected void GridViewDiag_RowCommand(object sender, GridViewCommandEventArgs e)
         {
             if (e.CommandName.ToString() == "DoubleClick")
             {
                 // The key comes from the diagnosis grid's DataKeys, with the same index rule as
                 // the other grids.
                 string templetNo = GridViewDiag.DataKeys[Convert.ToInt32(e.CommandArgument)]["TempletNo"].ToString();
                 ArrayList AL = new ArrayList();
                 AL.Add("TempletNo='" + templetNo + "'");
                 AL.Add("HospitalID='" + sesHID + "'");
                 // The lookup goes to the diagnosis template source; the rest of the handling
                 // matches the other grids.
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromDiag(AL);
                 dt = ds.Tables[0];
                 if (dt != null && dt.Rows.Count > 0)
                 {
                     hidTSZCTempletNo.Value = dt.Rows[0]["TempletNo"].ToString();
                     hidTSZCTempletName.Value = dt.Rows[0]["TempletName"].ToString();
                 }
                 this.Page.RegisterStartupScript("js", "<script>CloseWin();</script>");
             }
         }
         protected void GridViewDiag_RowDataBound(object sender, GridViewRowEventArgs e)
         {
             if (e.Row.RowType == DataControlRowType.DataRow)
             {
                 e.Row.Attributes.Add("id", this.rowIndex.ToString());
                 this.rowIndex = this.rowIndex + 1;
             }
         }
         #endregion
         #endregion


         /// <summary>
         /// A new page instance is created for each request, so row ids start at 0 on every
         /// request.
         /// </summary>
         private int rowIndex;
         /// <summary>
         /// Holds the latest result from either a bind or a double-click lookup; it is shared by
         /// all handlers.
         /// </summary>
         private DataSet ds;
         private DataTable dt;

         #region 绑定数据
         /// <summary>
         /// Only classes "1", "2", "3" and "9" bind a grid; any other value binds nothing and
         /// leaves grid visibility as the markup sets it.
         /// </summary>
         private void GridViewBindInfo(string Classid, string sesHid)
         {
             ArrayList AL = new ArrayList();            
             AL.Add("HospitalID='" + sesHID + "'");
             if (Classid == "1")//药品组套
             {
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromDrug(AL);
                 // Binding the table's DefaultView lets the grid page through the full result in
                 // memory.
                 GridViewDrug.DataSource = ds.Tables[0].DefaultView;
                 GridViewDrug.DataBind();

                 // Exactly one grid is made visible for each recognised class, so only the chosen
                 // template class is shown.
                 GridViewDrug.Visible = true;
                 GridViewClinic.Visible = false;
                 GridViewFile.Visible = false;
                 GridViewDiag.Visible = false;                 
             }
             else if (Classid == "2")//临床中心医嘱组套
             {
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromClinic(AL);
                 // Clinical-order templates go into their own grid, which is the only one left
                 // visible.
                 GridViewClinic.DataSource = ds.Tables[0].DefaultView;
                 GridViewClinic.DataBind();

                 GridViewDrug.Visible = false;
                 GridViewClinic.Visible = true;
                 GridViewFile.Visible = false;
                 GridViewDiag.Visible = false;
             }
             else if (Classid == "3")//医嘱组套
             {
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromMRFileIndex(AL);
                 // File-index templates go into the file grid.
                 GridViewFile.DataSource = ds.Tables[0].DefaultView;
                 GridViewFile.DataBind();

                 GridViewDrug.Visible = false;
                 GridViewClinic.Visible = false;
                 GridViewFile.Visible = true;
                 GridViewDiag.Visible = false;
             }
             else if (Classid == "9")//诊断组套
             {
                 AL.Add("HospitalID='" + sesHID + "'");
                 ds = oDoct_Templet_Admin.GetData_ZCTempletMX_FromDiag(AL);
                 // Diagnosis templates go into the diagnosis grid, and the other three grids are
                 // hidden.
                 GridViewDiag.DataSource = ds.Tables[0].DefaultView;
                 GridViewDiag.DataBind();

                 GridViewDrug.Visible = false;
                 GridViewClinic.Visible = false;
                 GridViewFile.Visible = false;
                 GridViewDiag.Visible = true;
             }
         }
         #endregion

    }
}
