/*
 * Lets the logged-in doctor pick diagnosis templates and sends their detail rows back to the
 * opening window through client script. Page_Load reads hospital, worker and department from
 * session on every request and, on first load only, lists the doctor's own templates. The search
 * and paging handlers rebuild a list of SQL condition strings from the three scope checkboxes and
 * hand it to SearchesInfo, which binds gvInfo. btnSelect_Click loads the details of each checked
 * row and joins them into one string passed to closeWin. Values are quoted with SqlText inside
 * conditions and with JsText inside script arguments.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;


namespace Web.oDOCT
{
    public partial class oDoct_DiagSel : System.Web.UI.Page
    {
         /// <summary>
         /// These values are refilled from session on every request, so they are never carried over
         /// between postbacks.
         /// </summary>
         string sesHID = "";
         string DiagCode = "";
         string Dept =  "";
         string Doctor = "";
         /// <summary>
         /// Set only when the query string has a non-empty TempletNo; a non-numeric value makes
         /// Convert.ToInt32 throw a FormatException.
         /// </summary>
         int TempletNo;



       protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // Each session value is read with ToString, so a missing HospitalID, WorkerID or
            // DeptID throws a NullReferenceException here.
            sesHID = Session["HospitalID"].ToString();
            Doctor=Session["WorkerID"].ToString();
            Dept = Session["DeptID"].ToString();
            if (Request.QueryString["DiagCode"] != null)
                DiagCode = Request.QueryString["DiagCode"].ToString();
            if (Request.QueryString["TempletNo"] != null && Request.QueryString["TempletNo"] != "")
                TempletNo = Convert.ToInt32(Request.QueryString["TempletNo"].ToString());

            // Binding only on first load keeps the user's checkbox choices on postback, where the
            // click and paging handlers rebind instead.
            if (!IsPostBack)
            {
                // Ticking the personal scope matches the doctor-only filter that
                // Bind_oDoct_Diag_Templet applies.
                chkPer.Checked = true;
                Bind_oDoct_Diag_Templet();////绑定个人模板
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote, so a'b becomes a''b inside the quoted literal; null stays
            // null and adds nothing when concatenated.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 转义JavaScript字符串中的特殊字符
        /// </summary>
        private static string JsText(string value)
        {
            if (value == null) return "";
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '\'': sb.Append("\\'"); break;
                    case '"': sb.Append("\\\""); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '<': sb.Append("\\u003c"); break;
                    case '>': sb.Append("\\u003e"); break;
                    case '&': sb.Append("\\u0026"); break;
                    default:
                        if (c < ' ' || c == '\u2028' || c == '\u2029')
                            sb.AppendFormat("\\u{0:x4}", (int)c);
                        else
                            sb.Append(c);
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 绑定模板
        /// </summary>
        protected void Bind_oDoct_Diag_Templet()
        {
            // The subquery condition keeps only templates that have at least one row in
            // oDoct_Diag_Templet_Detail.
            ArrayList AL = new ArrayList();
            AL.Add("tem.Doctor='" + SqlText(Doctor) + @"'");
            AL.Add("tem.TempletNo in (select TempletNo from oDoct_Diag_Templet_Detail)");//有模板详细
            AL.Add("tem.HospitalID ='" + SqlText(sesHID) + @"'");
            SearchesInfo(AL);
        }

        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSearches_Click(object sender, EventArgs e)
        {
            // Each ticked scope adds its own conditions, so ticking personal and department adds
            // both a Doctor and a Dept condition. When no box is ticked, only the detail subquery
            // condition is passed.
            ArrayList AL = new ArrayList();
            if (this.chkPer.Checked)
            {
                AL.Add("tem.Doctor = '" + SqlText(Doctor) + @"'");
                AL.Add("tem.HospitalID='" + SqlText(sesHID) + @"'");
            }
            if (this.chkDept.Checked)
            {

                AL.Add("tem.Dept = '" + SqlText(Dept) + @"'");
                AL.Add("tem.HospitalID ='" + SqlText(sesHID) + @"'");
            }
            if (this.chkAll.Checked)
                AL.Add("tem.HospitalID='" + SqlText(sesHID) + @"'");
            AL.Add("tem.TempletNo in (select TempletNo from oDoct_Diag_Templet_Detail)");//有模板详细
            SearchesInfo(AL);
        }

        /// <summary>
        /// 选择并返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnSelect_Click(object sender, EventArgs e)
        {
            string _rtnStr = "";
            string _trueRtnStr = "";
            // Walks the rows currently held by gvInfo, using the row's position to read both its
            // checkbox and its data key.
            for (int i = 0; i < gvInfo.Rows.Count; i++)
            {
                string _DiagNo = "";
                string _DiagCode = "";
                string _DiagText = "";
                string phoneticCode = "";
                string wangCode = "";
                string templetDept ="";
                string templetDoctor ="";
                CheckBox cb = gvInfo.Rows[i].FindControl("chk") as CheckBox;
                if (cb.Checked)
                {
                    // The grid's data key holds the template number used to look up the detail
                    // rows.
                    int templetNo = Convert.ToInt32(gvInfo.DataKeys[i].Value);
                    ArrayList AL = new ArrayList();
                    AL.Add("tem_detail.TempletNo = '" + templetNo + @"'");
                    AL.Add("tem_detail.HospitalID='" + SqlText(sesHID) + @"'");
                    DataTable _dt = BLL.oDoct.oDoct_Diag_Templet_Main.oDoct_Diag_Templet_Detail_GetInfo(AL);
                    if (_dt != null && _dt.Rows.Count > 0)
                    {
                        // Cells 3 and 4 and the labels in cells 5 and 6 are read by position, so
                        // they depend on the grid's column order.
                        phoneticCode = gvInfo.Rows[i].Cells[3].Text.Trim();
                        wangCode = gvInfo.Rows[i].Cells[4].Text.Trim();

                        Label lblDept = gvInfo.Rows[i].Cells[5].FindControl("lblDept") as Label;
                        templetDept = lblDept.Text;
                        Label lblDoctor = gvInfo.Rows[i].Cells[6].FindControl("lblDoctor") as Label;
                        templetDoctor = lblDoctor.Text;
                        for (int j = 0; j < _dt.Rows.Count; j++)
                        {
                            _DiagNo = _dt.Rows[j]["DiagNo"].ToString().Trim();
                            _DiagCode = _dt.Rows[j]["DiagCode"].ToString().Trim();
                            _DiagText = _dt.Rows[j]["DiagText"].ToString().Trim();

                            // Each detail row becomes seven comma-separated fields closed by "|".
                            // Two checked templates with 2 and 1 detail rows therefore give three
                            // segments. Commas inside the text are not escaped.
                            _trueRtnStr = _DiagNo + "," + _DiagCode + "," + _DiagText + "," + phoneticCode + "," + wangCode + ","
                                + templetDept + "," + templetDoctor;

                            _rtnStr = _rtnStr + _trueRtnStr + "|";
                        }
                    }
                }
            }
            // When nothing is checked, closeWin is still called, with an empty string.
            this.Page.RegisterStartupScript("js", "<script>closeWin('" + JsText(_rtnStr) + @"')</script>");
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="AL"></param>
        protected void SearchesInfo(ArrayList AL)
        {
            DataTable dt = BLL.oDoct.oDoct_Diag_Templet_Main.oDoct_Diag_Templet_GetAllInfo(AL);
            if (dt != null && dt.Rows.Count > 0)
            {
                // An empty or null result binds a null source, which clears rows left from an
                // earlier search.
                gvInfo.DataSource = dt;
                gvInfo.DataBind();
            }
            else
            {
                gvInfo.DataSource = null;
                gvInfo.DataBind();
            }
        }

      
       /// <summary>
       /// 打开模板明细
       /// </summary>
       /// <param name="sender"></param>
       /// <param name="e"></param>
        protected void TempletText_Command(object sender, CommandEventArgs e)
        {
            string templetNo = e.CommandArgument.ToString();
            // The command argument is escaped before being placed inside the script call.
            this.Page.RegisterStartupScript("js", "<script>openwin_TempletDetail('" + JsText(templetNo) + @"')</script>");
        }

        /// <summary>
        /// 分页
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Sets the new page index first, then rebuilds the same scope conditions as
            // btnSearches_Click so the next page comes from the same filter. The two methods must
            // be kept in step.
            gvInfo.PageIndex = e.NewPageIndex;
            ArrayList AL = new ArrayList();
            if (this.chkPer.Checked)
            {
                AL.Add("tem.Doctor = '" + SqlText(Doctor) + @"'");
                AL.Add("tem.HospitalID='" + SqlText(sesHID) + @"'");
            }
            if (this.chkDept.Checked)
            {

                AL.Add("tem.Dept = '" + SqlText(Dept) + @"'");
                AL.Add("tem.HospitalID ='" + SqlText(sesHID) + @"'");
            }
            if (this.chkAll.Checked)
                AL.Add("tem.HospitalID='" + SqlText(sesHID) + @"'");
            AL.Add("tem.TempletNo in (select TempletNo from oDoct_Diag_Templet_Detail)");//有模板详细
            SearchesInfo(AL);
        }


     
    }
}
