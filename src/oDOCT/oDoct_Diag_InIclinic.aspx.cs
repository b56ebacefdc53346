/*
 * Shows and deletes the diagnoses recorded for one visit. Page_Load copies session IDs into hidden
 * fields for client script and takes VisitNo and TempletNo from the query string. On first load it
 * renders the existing diagnoses as HTML table rows into oDoct_DiagRow, then stores the insurance
 * fee type and the visit's fee type in hidden fields. Deletion runs through the AjaxPro method
 * oDoctDiag_Delete, which needs read access to the session for the hospital ID.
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
using BLL.oDoct;
using AjaxPro;
using HisControl;
using DAL;

namespace Web.oDOCT
{
    public partial class WebForm1 : System.Web.UI.Page
    {
        private string sesHID = "";
        public string oDoct_DiagRow = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
        
            string _DeptID = "";
            string _DoctorID = "";
            string _DoctorName = "";
            string _DeptName = "";

            // HospitalID, WorkerID, WorkerName, DeptID and DeptName must be in the session; a
            // missing key makes ToString throw NullReferenceException.
            sesHID = Session["HospitalID"].ToString();
            _DoctorID = Session["WorkerID"].ToString();
            _DoctorName = Session["WorkerName"].ToString();
            _DeptID = Session["DeptID"].ToString();
            _DeptName = Session["DeptName"].ToString();

            hidHospitalID.Value = sesHID;
            hidDoctorID.Value = _DoctorID;
            hidDeptID.Value = _DeptID;

            AjaxPro.Utility.RegisterTypeForAjax(typeof(WebForm1));

            // Query values are copied into hidden fields on every request that carries them, so
            // client script can read them.
            if (Request.QueryString["VisitNo"] != null)
            {
                this.hidVisitNo.Value = Request.QueryString["VisitNo"].ToString();
            }

            if (Request.QueryString["TempletNo"] != null)
            {
                hidTempletNo.Value = Request.QueryString["TempletNo"].ToString();
            }
            txtDept.Text = _DeptName;
            txtDoctor.Text = _DoctorName;
            if (!IsPostBack)
            {
                // Rows are built only when a visit number is present, but SetRegistInfo is still
                // called when the number is empty.
                if (hidVisitNo.Value != "")
                {
                    oDoct_DiagRow = Bind_oDoct_Diag(hidVisitNo.Value, sesHID);
                }
                InsuranceFeeType();

                SetRegistInfo(hidVisitNo.Value, sesHID);
            }
        }

        #region 根据优化客户端设计需求改变原有病历类型判断method

        /// <summary>
        /// 根据VisitNo、HospitalID取就诊信息，设置费用类型（h_FeeType）
        /// </summary>
        /// <param name="VisitNo">就诊号</param>
        /// <param name="HospitalID">医院</param>
        private void SetRegistInfo(string VisitNo, string HospitalID)
        {
            DataTable dt_temp = BLL.oDoct.oDoct_Fee.GetVisitInfo(VisitNo, HospitalID);

            // Exactly one matching visit sets h_FeeType; no match or several matches write an
            // alert script into the response and leave h_FeeType unchanged.
            if (dt_temp.Rows.Count == 1)
            {
                this.h_FeeType.Value = dt_temp.Rows[0]["FeeType"].ToString().Trim();
            }
            else
            {
                Response.Write("<script> alert(\"病人的就诊号错误\") </script>");
            }

        }
        #endregion

        #region 得到已经加入的诊断信息
        /// <summary>
        /// Returns one tr per diagnosis of the visit: visible cells for DiagNo, DiagCode, DiagDesc,
        /// department name and doctor name, then hidden cells with the Dept and Doctor codes, then
        /// edit and delete icons that call Edit() and DelData(). Rows are appended to the
        /// oDoct_DiagRow field and the field is returned, so Page_Load assigning the result back to
        /// that field keeps a single copy.
        /// </summary>
        public string Bind_oDoct_Diag(string VisitNo,string HID)
        {
            
            ArrayList ALcomm = new ArrayList();
            ALcomm.Add("diag.VisitNo='"+SqlText(VisitNo)+"'");
            ALcomm.Add("diag.HospitalID ='" + HID +"'");

            DataTable dt = oDoct_Diag_Main.oDoct_Diag_GetAllInfo(ALcomm);
            if (dt != null && dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string editop = "<img src='../Image/Gridbutton/dot_6.gif' style='cursor:hand' onclick='Edit();'/>";
                    string deleteop = "<img src='../Image/Gridbutton/delete.gif' style='cursor:hand' onclick='DelData()'/>";

                    // Empty values become &nbsp; so no cell renders empty.
                    string DiagNo = dt.Rows[i]["DiagNo"].ToString() == "" ? "&nbsp;" : dt.Rows[i]["DiagNo"].ToString();
                    string DiagCode = dt.Rows[i]["DiagCode"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["DiagCode"].ToString());
                    string DiagDesc = dt.Rows[i]["DiagDesc"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["DiagDesc"].ToString());
                    string DeptName = dt.Rows[i]["DeptName"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["DeptName"].ToString());
                    string DoctorName = dt.Rows[i]["Name"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Name"].ToString());
                    string Dept = dt.Rows[i]["Dept"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Dept"].ToString());
                    string DoctorCode = dt.Rows[i]["Doctor"].ToString() == "" ? "&nbsp;" : HttpUtility.HtmlEncode(dt.Rows[i]["Doctor"].ToString());
                    oDoct_DiagRow += ("<tr align='center'><td>" + DiagNo + "</td><td>" + DiagCode + "</td><td>" + DiagDesc + "</td><td>" + DeptName + "</td><td>" + DoctorName
                        + "</td><td style='display:none'>" + Dept + "</td><td style='display:none'>" + DoctorCode + "</td><td><label dir='ltr'>" + editop + "</label></td><td><label dir='ltr2'>" + deleteop + "</label></td></tr>");

                }
            }
            return oDoct_DiagRow;
        }
        #endregion

        #region 删除已经添加的诊断
        /// <summary>
        /// HttpSessionStateRequirement.Read lets this AjaxPro call read Session["HospitalID"],
        /// which limits each statement to the current hospital.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string oDoctDiag_Delete(string VisitNo,string DiagNo,bool InsurFlag)
        {
            string sqlstr ;//保险病人不能删除诊断,否则用异常诊断判断保险类型

            // With InsurFlag true this batch counts the visit's diagnoses and deletes only when
            // there is more than one; for example, with one diagnosis @iCount is 1 and the batch
            // returns the keep-one message without deleting. Both branches select one row with a
            // result column.
            sqlstr=" declare @iCount int \r\n" +
                               " select @iCount = count(*) from oDoct_Diag where VisitNo='" + SqlText(VisitNo) + "'" + " and HospitalID='" + Session["HospitalID"].ToString() + "'" +
                               "\r\n" +
                               " if(@iCount>1) \r\n" +
                                "begin \r\n" +
                                    "delete oDoct_Diag where VisitNo='" + SqlText(VisitNo) + "' and DiagNo='" + SqlText(DiagNo) + "' and HospitalID='" + Session["HospitalID"].ToString() + "' " +
                                    "\r\n" +
                                    " select '成功' as 'result'\r\n" +
                                "end\r\n" +
                                "else\r\n" +
                                "begin\r\n" +
                                    "select '必须保留一条诊断，如此诊断错误请修改' as 'result'\r\n" +
                                "end\r\n";


            // Without the flag the delete runs with no count check and reports success even when
            // no row matched DiagNo.
            if (InsurFlag == false)
            {
                 sqlstr= "delete oDoct_Diag where VisitNo='" + SqlText(VisitNo) + "' and DiagNo='" + SqlText(DiagNo) + "' and HospitalID='" + Session["HospitalID"].ToString() + "' " +
                 "\r\n" +
                 " select '成功' as 'result'  ";
            }
            DataTable dt = DAL.CBase.myDataTable(sqlstr);
            // The text of the single result row goes back to the client; any other row count
            // returns the failure text.
            if (dt.Rows.Count == 1)
            {
                return dt.Rows[0]["result"].ToString();
            }
            return "删除失败";
        }
        #endregion

        /// <summary>
        /// 通过参数表获取费用类型
        /// </summary>
        public void InsuranceFeeType()
        {
            // The hospital-specific value goes into a hidden field for client script.
            this.hidInsuranceFeeType.Value = oDoct_Operator.GetInsuranceFeeType(Session["HospitalID"].ToString());
        }

        //SQL 字符串转义
        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside a quoted SQL literal; null becomes an empty
            // string.
            return value == null ? "" : value.Replace("'", "''");
        }
    }
}
