/*
 * Lets a logged-in user find diagnosis templates by exact template name and by scope (personal,
 * department or hospital-wide), list them in a grid, delete one together with its detail rows, or
 * load one template's detail items as HTML table rows. Hospital, worker and department IDs come
 * from the session on every request and are copied into hidden fields for client script. Each
 * search builds a list of SQL predicate strings and hands it to the business layer, which returns
 * the rows for the grid. The first, non-postback load selects the personal scope, runs the search
 * and registers a FillTab script call with the query-string data.
 */
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using HisControl;

using AjaxPro;
using BLL.oDoct;

namespace Web.ClinicBase
{
    public partial class ClinicBase_DiagMaintenance : System.Web.UI.Page
    {
        /// <summary>
        /// Hospital ID from the session; every filter built on this page includes it.
        /// </summary>
        private string sesHID = "";
        /// <summary>
        /// Collects HTML table rows for the detail items of the template being edited; it is public
        /// so the page can read it, and it stays empty unless an EditData command binds details on
        /// this request.
        /// </summary>
        public string templetDetailRow = "";
        private string Doctor = "";
        private string Dept = "";
        /// <summary>
        /// Stays empty when the query string lacks it; it is passed to FillTab only on the first
        /// load.
        /// </summary>
        private string all_tabData = "";
         
        protected void Page_Load(object sender, EventArgs e)
        {
            ////验证是否登录
            HisLogin.ChkSession("");
            //设置页面不缓存
            HisLogin.SetHeaderNoCache ();

            TitleTool1.Add("诊断模板维护", "window.location.href='#';");

            // These are read after the login check; a missing session key would make ToString
            // throw here.
            sesHID = Session["HospitalID"].ToString();
            Doctor = Session["WorkerID"].ToString();
            Dept = Session["DeptID"].ToString();

            if (Request.QueryString["all_tabData"] != null)
            {
                all_tabData = Request.QueryString["all_tabData"].ToString();
            }
            if (Request.QueryString["Flag"] != null)
            {
                hidFlag.Value = Request.QueryString["Flag"].ToString();
            }
            // The hidden fields are refreshed on every request, postbacks included, so client
            // script always sees the current session values.
            hidHospitalID.Value = sesHID;
            hidDept.Value = Dept;
            hidDoctor.Value = Doctor;

            if (!IsPostBack)
            {
                // Personal scope is the default, so the first search lists only the current
                // doctor's templates.
                rbtnPer.Checked = true;                
                //查询模板信息
                GetSelCondition();
                //加载模板名称
                this.Page.RegisterStartupScript("js", "<script>FillTab('" + HttpUtility.JavaScriptStringEncode(all_tabData) + "')</script>");                
            }
        }

        
        #region 获得查询条件并查询
        //获得查询条件
        protected void GetSelCondition()
        {
            // Each entry is one complete SQL predicate string, passed to the business layer as it
            // stands.
            ArrayList AL = new ArrayList();

            #region 模板查询条件
            string TempletText = txtTempletText.Text;            
            if (TempletText != "")
            {
                // Quotes are doubled so a name such as O'Neil stays a literal; the subquery
                // matches templates whose name equals the text exactly.
                AL.Add("tem.TempletNo in (select TempletNo from oDoct_Diag_Templet where TempletText='" + TempletText.Replace("'", "''") + "')");
            }
            // Each checked scope adds its own predicates; the checks are independent of each
            // other.
            if (rbtnPer.Checked == true)
            {
                AL.Add("tem.Doctor='" + Doctor + "'");                
                AL.Add("tem.HospitalID='" + sesHID + "'");
            }
            if (rbtnDept.Checked == true)
            {
                AL.Add("tem.Dept='" + Dept + "'");               
                AL.Add("tem.HospitalID='" + sesHID + "'");
            }
            if (rbtnAll.Checked == true)
            {
                // The hospital-wide scope means templates with an empty Dept and an empty Doctor.
                AL.Add("tem.Dept=''");
                AL.Add("tem.Doctor=''");                
                AL.Add("tem.HospitalID='" + sesHID + "'");
            }
            // Only templates that have at least one detail row are listed.
            AL.Add("tem.TempletNo in (select TempletNo from oDoct_Diag_Templet_Detail)");
            #endregion

            Bind_oDoct_Diag_Templet(AL);
        }

        /// <summary>
        /// 模板
        /// </summary>
        /// <param name="AL"></param>
        protected void Bind_oDoct_Diag_Templet(ArrayList AL)
        {
            DataTable Dt = BLL.oDoct.oDoct_Diag_Templet_Main.oDoct_Diag_Templet_GetAllInfo(AL);
            if (Dt != null && Dt.Rows.Count > 0)
            {
                gvInfo.DataSource = Dt;
                gvInfo.DataBind();
            }
            else
            {
                // A null or empty result binds null, so the grid clears instead of keeping the
                // rows from the previous search.
                gvInfo.DataSource = null;
                gvInfo.DataBind();
            }
        }
        #endregion

        #region gvInfo事件
        protected void gvInfo_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            // Both commands carry the template number in CommandArgument.
            string templetNo = e.CommandArgument.ToString();
            //模板病历点编辑
            if (e.CommandName == "EditData")
            {
                // The hidden field lets client script know which template is being edited after
                // the postback.
                hidTempletNo.Value = e.CommandArgument.ToString();
                //模板病历点编辑
                Bind_oDoct_Diag_Templet_Detail(templetNo);
            }
            if (e.CommandName == "DelData")
            {
                #region 删除模板
                // The template header rows and the detail rows are deleted by template number in
                // two separate calls, header first.
                string tableName = "oDoct_Diag_Templet";
                string[] values = new string[1] { " TempletNo ='" + templetNo + "'" };
                BLL.oDoct.oDoct_Diag_Templet_Main.oDoct_Diag_Templet_Delete(tableName, values);
                string detailTableName = "oDoct_Diag_Templet_Detail";
                string[] detailValues = new string[1] { " TempletNo ='" + templetNo + "'" };
                BLL.oDoct.oDoct_Diag_Templet_Main.oDoct_Diag_Templet_Delete(detailTableName, detailValues);
                #endregion

                //重新加载
                GetSelCondition();
            }
        }

        //模板病历点视图并加载工具栏下面的点
        protected void Bind_oDoct_Diag_Templet_Detail(string TempletNo)
        {
            ArrayList AL = new ArrayList();
            // Detail rows are limited to this template and the current hospital.
            AL.Add("tem_detail.TempletNo='" + TempletNo + "'");
            AL.Add("tem_detail.HospitalID ='" + sesHID + "'");
            DataTable Dt = BLL.oDoct.oDoct_Diag_Templet_Main.oDoct_Diag_Templet_Detail_GetInfo(AL);
            if (Dt != null && Dt.Rows.Count > 0)
            {
                // The template name, department and doctor are taken from the first detail row
                // only.
                txtTempletText.Text = Dt.Rows[0]["TempletText"].ToString();
                string dept = Dt.Rows[0]["Dept"].ToString();
                string doct = Dt.Rows[0]["Doctor"].ToString();
                #region 判断查询条件
                // Dept set with no doctor selects department scope, both set selects personal
                // scope, and neither set selects hospital-wide scope; a doctor without a
                // department matches none of these, so the radios stay unchanged.
                if (dept != "" && doct == "")
                {
                    rbtnAll.Checked = false;
                    rbtnPer.Checked = false;
                    rbtnDept.Checked = true;
                }
                if (dept != "" && doct != "")
                {
                    rbtnDept.Checked = false;
                    rbtnAll.Checked = false;
                    rbtnPer.Checked = true;
                }
                if (dept == "" && doct == "")
                {
                    rbtnDept.Checked = false;
                    rbtnPer.Checked = false;
                    rbtnAll.Checked = true;
                }
                #endregion
                // Each detail item becomes one table row appended to templetDetailRow: number,
                // text, code, edit icon, delete icon.
                for (int i = 0; i < Dt.Rows.Count; i++)
                {
                    string DiagNo = Dt.Rows[i]["DiagNo"].ToString();
                    string DiagCode = Dt.Rows[i]["DiagCode"].ToString();
                    string DiagText = Dt.Rows[i]["DiagText"].ToString();

                    string EditBtn = "<img src='../Image/Gridbutton/dot_6.gif' style='cursor:hand' onclick='Edit();'/>";
                    // The click walks img to label to td to tr, so delRow receives the index of
                    // the table row that holds the icon.
                    string DelBtn = "<img src='../Image/Gridbutton/delete.gif' style='cursor:hand' onclick='delRow(event.srcElement.parentElement.parentElement.parentElement.rowIndex); '/>";

                    // DiagText and DiagCode are HTML-encoded before they are written out; DiagNo
                    // is written as it is.
                    templetDetailRow += "<tr align='center'>" + "<td>" + "" + DiagNo + "</td>" + "<td>" + HttpUtility.HtmlEncode(DiagText) + "</td>" + "<td>" + HttpUtility.HtmlEncode(DiagCode) + "</td>" +
                        "<td><label dir='ltr'>" + EditBtn + "</label></td>" + "<td><label dir='ltr2'>" + DelBtn + "</label></td></tr>";
                }
            }
        }
        #endregion

        #region 查询事件
        protected void btnsSearches_Click(object sender, EventArgs e)
        {
            // Runs the search again with the current text box and scope radios.
            GetSelCondition();
        }        
        #endregion

        #region GridView中翻页触发的事件

        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index is set before the search is run again, so the rebind shows the
            // requested page.
            gvInfo.PageIndex = e.NewPageIndex;
            GetSelCondition();
        }
        #endregion
    }
}
