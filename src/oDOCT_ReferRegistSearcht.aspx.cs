/*
 * Builds a search over transfer records. Each filled-in search field adds one WHERE fragment,
 * scoped to the session hospital. The fragments are turned into SQL by DBSelect.GetSqlByCondition
 * over oDoct_Transfer joined with worker, department and visit tables. The resulting SQL string is
 * stored in Session["sql"]; this page binds nothing itself.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BLL.oDoct;
using BLL;
using HisControl;
namespace Web.oDOCT
{
    /// <summary>
    /// 功能：转诊转出查询
    /// 创建时间：2010-03-16
    /// </summary>
    public partial class oDoct_ReferRegistSearcht : System.Web.UI.Page
    {
        /// <summary>
        /// Set from the session on every load, and used unquoted as the hospital filter. Page_Load
        /// throws if HospitalID is not in the session.
        /// </summary>
        public string strHospitalID = "";//医院ID
        protected void Page_Load(object sender, EventArgs e)
        {
            strHospitalID = Session["HospitalID"].ToString().Trim();
        }


        /// <summary>
        /// Fields are tested before trimming. A field holding only spaces therefore still adds a
        /// fragment with an empty value, and for LIKE that becomes '%%'. Example: ReceiveHospital
        /// A'B gives ReceiveHospital like '%A''B%'.
        /// </summary>
        protected void btn_Fresh_Click(object sender, EventArgs e)
        {
            ArrayList arl_Condition = new ArrayList();         
                    arl_Condition.Add("a.HospitalID='" + strHospitalID + "'");

                    if (txt_VisitNo.Text != "")
                    {
                        arl_Condition.Add("a.VisitNo='" + SqlQuote(txt_VisitNo.Text.Trim()) + "'");
                    }
                    if (txt_ReceiveHospital.Text != "")
                    {
                        arl_Condition.Add("ReceiveHospital like '%" + SqlQuote(txt_ReceiveHospital.Text.Trim()) + "%'");
                    }
                    if (txt_RegistDept.Text != "")
                    {
                        // Whether to filter is decided by the txt_RegistDept box, but the value
                        // compared is taken from txt_RegistDeptID. RegistDoctor below follows the
                        // same pattern.
                        arl_Condition.Add("RegistDept='" + SqlQuote(txt_RegistDeptID.Text.Trim()) + "'");
                    }
                    if (txt_RegistDoctor.Text != "")
                    {
                        arl_Condition.Add("RegistDoctor='" + SqlQuote(txt_RegistDoctorID.Text.Trim()) + "'");
                    }
                    if (txt_TransferAim.Text != "")
                    {
                        arl_Condition.Add("TransferAim like '%" + SqlQuote(txt_TransferAim.Text.Trim()) + "%'");
                    }
                    if (txt_TransferHospital.Text != "")
                    {
                        arl_Condition.Add("TransferHospital like '%" + SqlQuote(txt_TransferHospital.Text.Trim()) + "%'");
                    }
                    if (txt_DiagDesc.Text != "")
                    {
                        arl_Condition.Add("DiagDesc like '%" + SqlQuote(txt_DiagDesc.Text.Trim()) + "%'");
                    }
                    if (drop_ReceiveFlag.SelectedValue != "")
                    {
                        arl_Condition.Add("ReceiveFlag='" + SqlQuote(drop_ReceiveFlag.SelectedValue) + "'");
                    }
                    if (txt_TransferDate1.Text != "")
                    {
                        // The date bounds use strict > and <, so records exactly at either
                        // endpoint are excluded.
                        arl_Condition.Add("TransferDate>'" + SqlQuote(txt_TransferDate1.Text.Trim()) + "'");
                    }
                    if (txt_TransferDate2.Text != "")
                    {
                        arl_Condition.Add("TransferDate<'" + SqlQuote(txt_TransferDate2.Text.Trim()) + "'");
                    }
                    if (ReceiveDate1.Text != "")
                    {
                        arl_Condition.Add("ReceiveDate>'" + SqlQuote(ReceiveDate1.Text.Trim()) + "'");
                    }
                    if (ReceiveDate2.Text != "")
                    {
                        arl_Condition.Add("ReceiveDate<'" + SqlQuote(ReceiveDate2.Text.Trim()) + "'");
                    }

            // The SQL is kept in the session under the key sql for later use instead of being
            // bound here.
            Session["sql"] = Get_SQL(arl_Condition);
        }
        #region 设置绑定数据源查询sql
        public string Get_SQL(ArrayList al)
        {
            // Left joins keep transfer rows even when no matching doctor, department or visit row
            // exists; the joined columns are then null.
            string[] tableStr = new string[] { "oDoct_Transfer a left join G_B_worker b on b.hospitalID=a.hospitalID and b.workerID=a.RegistDoctor left join G_B_Dept c on a.HospitalID=c.HospitalID and a.RegistDept=c.DeptID left join regist_visit d on a.HospitalID=d.HospitalID and a.VisitNo=d.VisitNo" };
            // ReceiveFlag 1 and 0 are turned into labels. A CASE with no ELSE yields NULL for any
            // other value.
            string[] colStr = new string[] { "a.VisitNo", "TransferHospital", "TransferDoctor", "TransferAim", "TransferDate", "DiagDesc", "RegistDept", "ReceiveHospital", "RegistDoctor", "ReceiveDate", "case ReceiveFlag when 1 then '已接收' when 0 then '未接收'end  as  ReceiveFlag", "b.name as doctor", "c.DeptName as DeptName", "d.PatientName as PatientName" };
            return BLL.DBSelect.GetSqlByCondition(tableStr, colStr, al);
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Null passes through unchanged. Otherwise each single quote is doubled so user text
            // stays inside its SQL literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
