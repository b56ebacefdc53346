/*
 * Drives the outpatient log query page and builds the XML record list used for printing. On first
 * load it sets the date range to yesterday through today and fills the department and doctor
 * lists. Users in the ODOCT subsystem get only their own department and name. Other users get
 * every clinic department plus a whole-hospital entry. On every request, postbacks included, it
 * looks up the print template path and rebuilds the XML from the current filters through
 * GetoDoct_LogInfo; the query button builds it once more. GetDoctor is an AjaxPro method that
 * lists the doctors of a department chosen in the browser.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;
using System.Data.SqlClient;
using System.Collections;
using AjaxPro;
using BLL.oDoct;

namespace Web.oDOCT
{
    public partial class oDoct_VisitSymptom_Print : System.Web.UI.Page
    {
        /// <summary>
        /// Set only on first load. On postbacks it stays empty, while hid_HospitalID keeps the
        /// value for the client.
        /// </summary>
        public string HospitalID = "";
        /// <summary>
        /// Public so the page markup can read it. GetoDoct_LogInfo fills it.
        /// </summary>
        public string xmloDoct_LogInfo = "";
        public string strPrtMPath = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            TitleTool1.Add("门诊日志查询打印", "");
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_VisitSymptom_Print));
            HisControl.HisLogin.ChkSession("");//登录验证
            HisControl.HisLogin.SetHeaderNoCache();//设置CacheControl="no-cache
            if (!IsPostBack)
            {
                HospitalID = Session["HospitalID"].ToString();
                hid_HospitalID.Value = HospitalID;

                //1、为页面上的一些条件赋初值
                this.Txt_StartDate.Text = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                // If the page is opened on the 10th of a month, the start box shows the 9th and
                // the stop box shows the 10th.
                this.Txt_StopDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
                // SubSysID is upper-cased before comparing. ODOCT users get a single department
                // and doctor entry and no blank "all" option.
                if (Session["SubSysID"].ToString().ToUpper() == "ODOCT")
                {
                    ddl_Dept.Items.Clear();
                    ddl_Dept.Items.Insert(0, new ListItem(Session["DeptName"].ToString(), Session["DeptID"].ToString()));
                    ddl_Doctor.Items.Clear();
                    ddl_Doctor.Items.Insert(0, new ListItem(Session["WorkerName"].ToString(), Session["WorkerID"].ToString()));

                }
                else
                {
                    ddl_Dept.Items.Clear();
                    InitDept(HospitalID);
                }

            }
            strPrtMPath = BLL.PrintModel.PrintModel.GetPrtMPath("35", "", Session["HospitalID"].ToString());
            // Runs after the controls are set, so on first load the XML already reflects the
            // default dates and lists.
            xmloDoct_LogInfo = this.GetoDoct_LogInfo();

        }
        private void InitDept(string HospitalID)
        {
            DataTable dt = oDoct_Main.GetClinicDept(HospitalID);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                ddl_Dept.Items.Add(new ListItem(dt.Rows[i]["DeptName"].ToString(), dt.Rows[i]["DeptID"].ToString()));
            }
            // The whole-hospital item has an empty value, which GetoDoct_LogInfo treats as no
            // department filter.
            ddl_Dept.Items.Insert(0, new ListItem("全院", ""));
        }
        /// <summary>
        /// Selects people serving the given department in the session hospital with job 'ys', and
        /// returns the first table of the result.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public DataTable GetDoctor(string strDeptID, string strHospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("DeptIDServe='" + (strDeptID ?? "").Replace("'", "''") + "'");
            al.Add("HospitalID='" + Session["HospitalID"].ToString().Replace("'", "''") + "'");
            al.Add("job='ys'");
            DataSet ds = BLL.Admin.Person.GetPersonInfo(al);
            return ds.Tables[0];
        }
        protected void btn_Query_Click(object sender, EventArgs e)
        {
            // On this postback Page_Load has already built the XML, and this builds it again from
            // the same control values.
            xmloDoct_LogInfo = this.GetoDoct_LogInfo();
        }
        public string GetoDoct_LogInfo()
        {
            ArrayList al = new ArrayList();
            // Each filter is added only when its input is non-empty. The dates are widened to
            // whole days, so a stop date D becomes "D 23:59:59".
            if (Txt_StartDate.Text.Trim() != "")
            {
                al.Add("Regist_Visit.VisitDate>='" + this.Txt_StartDate.Text.Trim().Replace("'", "''") + " 00:00:00'");
            }
            if (Txt_StopDate.Text.Trim() != "")
            {
                al.Add("Regist_Visit.VisitDate<='" + this.Txt_StopDate.Text.Trim().Replace("'", "''") + " 23:59:59'");
            }
            al.Add(" Regist_Visit.HospitalID='" + Session["HospitalID"].ToString().Replace("'", "''") + "'");
            if (ddl_Dept.SelectedValue != "")
            {
                al.Add(" Regist_Visit.Dept='" + ddl_Dept.SelectedValue.Replace("'", "''") + "'");
            }
            if (ddl_Doctor.SelectedValue != "")
            {
                al.Add(" Regist_Visit.Doctor='" + ddl_Doctor.SelectedValue.Replace("'", "''") + "'");
            }
            // When the box is unchecked, only visits with a row in oDoct_VisitSymptom for this
            // hospital are kept, matched on visit number concatenated with hospital ID.
            if (!cb_HaveAll.Checked)
            {
                al.Add(" Regist_Visit.VisitNo +Regist_Visit.HospitalID in " +
                        "(select VisitNo+HospitalID from oDoct_VisitSymptom where HospitalID='"
                        + Session["HospitalID"].ToString().Replace("'", "''") + "' )");
            }

            DataTable dtGetoDoct_LogInfo = BLL.oDoct.oDoct_Main.GetVisitSymptomInfo(al);

            StringBuilder bsStringBuilder = new StringBuilder();
            bsStringBuilder.Append("<Root>");
            if (dtGetoDoct_LogInfo.Rows.Count > 0)
            {
                for (int i = 0; i < dtGetoDoct_LogInfo.Rows.Count; i++)
                {
                    DataRow dr = dtGetoDoct_LogInfo.Rows[i];
                    // Each record gets its own numbered element, such as 记录0 and 记录1. The escaped
                    // C# string writes a literal backslash-r-backslash-n text and padding after
                    // each tag, not a real line break.
                    bsStringBuilder.Append("<记录" + i.ToString() + ">                \\r\\n");
                    bsStringBuilder.Append("<医院名称>" + dr["医院名称"].ToString() + "</医院名称>                \\r\\n");
                    bsStringBuilder.Append("<就诊日期>" + dr["就诊日期"].ToString() + "</就诊日期>                \\r\\n");
                    bsStringBuilder.Append("<患者姓名>" + dr["患者姓名"].ToString() + "</患者姓名>                \\r\\n");
                    bsStringBuilder.Append("<性别>" + dr["性别"].ToString() + "</性别>                \\r\\n");
                    bsStringBuilder.Append("<年龄>" + dr["年龄"].ToString() + "</年龄>                \\r\\n");
                    bsStringBuilder.Append("<职业>" + dr["职业"].ToString() + "</职业>                \\r\\n");
                    bsStringBuilder.Append("<国籍>" + dr["国籍"].ToString() + "</国籍>                \\r\\n");
                    bsStringBuilder.Append("<现住址>" + dr["现住址"].ToString() + "</现住址>                \\r\\n");
                    bsStringBuilder.Append("<联系电话>" + dr["联系电话"].ToString() + "</联系电话>                \\r\\n");
                    // Free-text fields are wrapped in CDATA so markup characters in them do not
                    // break the XML. The other fields are written as they are.
                    bsStringBuilder.Append("<症状><![CDATA[" + dr["症状"].ToString() + "]]></症状>                \\r\\n");
                    bsStringBuilder.Append("<描述><![CDATA[" + dr["描述"].ToString() + "]]></描述>                \\r\\n");
                    bsStringBuilder.Append("<症状和描述><![CDATA[" + dr["症状和描述"].ToString() + "]]></症状和描述>                \\r\\n");
                    bsStringBuilder.Append("<诊断><![CDATA[" + dr["诊断"].ToString() + "]]></诊断>                \\r\\n");
                    bsStringBuilder.Append("<初复诊>" + dr["初复诊"].ToString() + "</初复诊>                \\r\\n");
                    // Each "br/" in the measures text is replaced with the same literal \r\n text
                    // used between tags.
                    bsStringBuilder.Append("<处理措施><![CDATA[" + dr["处理措施"].ToString().Replace("br/", "\\r\\n") + "]]></处理措施>                \\r\\n");
                    bsStringBuilder.Append("</记录" + i.ToString() + ">                \\r\\n");
                }
            }
            else
            {
                // With no rows, one empty record is written, so the output keeps the same element
                // structure.
                bsStringBuilder.Append("<记录0>                \\r\\n");
                bsStringBuilder.Append("<医院名称></医院名称>                \\r\\n");
                bsStringBuilder.Append("<就诊日期></就诊日期>                \\r\\n");
                bsStringBuilder.Append("<患者姓名></患者姓名>                \\r\\n");
                bsStringBuilder.Append("<性别></性别>                \\r\\n");
                bsStringBuilder.Append("<年龄></年龄>                \\r\\n");
                bsStringBuilder.Append("<职业></职业>                \\r\\n");
                bsStringBuilder.Append("<国籍></国籍>                \\r\\n");
                bsStringBuilder.Append("<现住址></现住址>                \\r\\n");
                bsStringBuilder.Append("<联系电话></联系电话>                \\r\\n");
                bsStringBuilder.Append("<症状></症状>                \\r\\n");
                bsStringBuilder.Append("<描述></描述>                \\r\\n");
                bsStringBuilder.Append("<症状和描述></症状和描述>                \\r\\n");
                bsStringBuilder.Append("<诊断></诊断>                \\r\\n");
                bsStringBuilder.Append("<初复诊></初复诊>                \\r\\n");
                bsStringBuilder.Append("<处理措施></处理措施>                \\r\\n");
                bsStringBuilder.Append("</记录0>                \\r\\n");
            }
            bsStringBuilder.Append("</Root>");
            return bsStringBuilder.ToString();
        }
    }
}
