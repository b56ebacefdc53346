/*
 * Takes a posted patient profile and writes a bed application, an admission record or a deletion.
 * It builds the SQL text here and runs it through oDoct_Pat_Apply_Bed_Main. Each posted value, and
 * each value read back from the database, passes through SqlText before going into a quoted
 * literal. The visit's first diagnosis, looked up within the session's hospital, fills the
 * clinical diagnosis fields. Flag "1" deletes the patient's latest application; otherwise Type "0"
 * inserts into Pat_Apply_Bed and Type "1" into Pat_In_Hospital, with the outcome written back as
 * plain text.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using BLL.oDoct;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_HosApplication 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_HosApplication : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            // A missing field stays null, and concatenating null gives an empty string, so it ends
            // up as '' in the SQL.
            string PatientID = SqlText(context.Request.Form["PatientID"]);
            string Name = SqlText(context.Request.Form["Name"]);
            string Sex = SqlText(context.Request.Form["Sex"]);
            string Birthday = SqlText(context.Request.Form["Birthday"]);
            string Country = SqlText(context.Request.Form["Country"]);
            string Native = SqlText(context.Request.Form["Native"]);
            string Nation = SqlText(context.Request.Form["Nation"]);
            string Marriage = SqlText(context.Request.Form["Marriage"]);
            string CertificateNo = SqlText(context.Request.Form["CertificateNo"]);
            string Occupation = SqlText(context.Request.Form["Occupation"]);
            string BloodType = SqlText(context.Request.Form["BloodType"]);
            string Address = SqlText(context.Request.Form["Address"]);
            string ZipCode = SqlText(context.Request.Form["ZipCode"]);
            string EMail = SqlText(context.Request.Form["EMail"]);
            string MobilePhone = SqlText(context.Request.Form["MobilePhone"]);
            string Linkman = SqlText(context.Request.Form["Linkman"]);
            string LMPhone = SqlText(context.Request.Form["LMPhone"]);
            string VisitNo = SqlText(context.Request.Form["VisitNo"]);
            ArrayList al = new ArrayList();
            al.Add("VisitNo='" + VisitNo + "'");
            al.Add("DiagNo='1'");
            // Session["HospitalID"] must be set, or ToString throws. The read-only session marker
            // on the class is what makes Session available here.
            al.Add("HospitalID='" + SqlText(context.Session["HospitalID"].ToString()) + "'");//医院取登录者的，不取客户端所传
            string ClinicDiag = "";
            string ClinicDiagDesc = "";
            DataTable dt = oDoct_Diag_Main.oDoct_Diag_GetAllInfo(al);
            // With no matching diagnosis, both fields stay empty strings.
            if (dt.Rows.Count > 0)
            {
                // These are re-escaped because the database values are also written into SQL text.
                ClinicDiag = SqlText(dt.Rows[0]["DiagCode"].ToString());
                ClinicDiagDesc = SqlText(dt.Rows[0]["DiagDesc"].ToString());
            }


            string IllnessState = SqlText(context.Request.Form["PatientCondition"]);
            string ApplyDept = SqlText(context.Request.Form["ApplyDept"]);
            string ApplyDoctor = SqlText(context.Request.Form["ApplyDoctor"]);
            string OperateDate = SqlText(context.Request.Form["OperateDate"]);

            string Guarantor = SqlText(context.Request.Form["Guarantor"]);
            string GuarantorOrg = SqlText(context.Request.Form["GuarantorOrg"]);
            string GuarantorPhone = SqlText(context.Request.Form["GuarantorPhone"]);

            // Type and Flag are only compared and never placed in SQL, so they are read as posted.
            string Type = context.Request.Form["Type"];
            string Flag = context.Request.Form["Flag"];

            string HospitalID = SqlText(context.Session["HospitalID"].ToString());//医院取登录者的，不取客户端所传
            string FeeType = SqlText(context.Request.Form["FeeType"]);
            // Any Flag other than "1", including a missing one, takes the insert path. A Type
            // other than "0" or "1" writes nothing and returns an empty response.
            if (Flag != "1")
            {
                if (Type == "0")
                {
                    try
                    {
                        // ApplyNo is '1' when the table is empty. Otherwise, insert...select over
                        // an aggregate yields one row whose ApplyNo is the table-wide maximum plus
                        // 1. With a current maximum of 41 the new row gets 42, whichever hospital
                        // the earlier rows belong to.
                        string insertApplySql = " declare @val int " +
                            "set	@val = (select count(*) from Pat_Apply_Bed) if (@val = 0)" +
                            "begin insert into Pat_Apply_Bed (ApplyNo," +
                            "PatientID,Name,Sex,Birthday,Country,Native,Nation,Marriage," +
                            "CertificateNo,Occupation,BloodType,Address,ZipCode,EMail," +
                            "MobilePhone,Linkman,LMPhone,ClinicDiag,ClinicDiagDesc,IllnessState," +
                            " ApplyDept,ApplyDoctor,OperateDate,HospitalID,FeeType) values (" +
                            " '1','" + PatientID + "','" + Name + "','" + Sex + "','" + Birthday + "','" + Country + "','" + Native + "','" + Nation + "'," +
                            "'" + Marriage + "','" + CertificateNo + "','" + Occupation + "','" + BloodType + "','" + Address + "','" + ZipCode + "','" + EMail + "'," +
                            "'" + MobilePhone + "','" + Linkman + "','" + LMPhone + "','" + ClinicDiag + "', '" + ClinicDiagDesc + "','" + IllnessState + "', '" + ApplyDept + "'," +
                            "'" + ApplyDoctor + "','" + OperateDate + "','" + HospitalID + "','" + FeeType + "') " +
                           " end else begin insert into Pat_Apply_Bed (ApplyNo," +
                            "PatientID,Name,Sex,Birthday,Country,Native,Nation,Marriage," +
                            "CertificateNo,Occupation,BloodType,Address,ZipCode,EMail," +
                            "MobilePhone,Linkman,LMPhone,ClinicDiag,ClinicDiagDesc,IllnessState," +
                            " ApplyDept,ApplyDoctor,OperateDate,HospitalID,FeeType) select max(ApplyNo)+1," +
                           "'" + PatientID + "','" + Name + "','" + Sex + "','" + Birthday + "','" + Country + "','" + Native + "','" + Nation + "'," +
                            "'" + Marriage + "','" + CertificateNo + "','" + Occupation + "','" + BloodType + "','" + Address + "','" + ZipCode + "','" + EMail + "'," +
                            "'" + MobilePhone + "','" + Linkman + "','" + LMPhone + "','" + ClinicDiag + "', '" + ClinicDiagDesc + "','" + IllnessState + "', '" + ApplyDept + "'," +
                            "'" + ApplyDoctor + "','" + OperateDate + "','" + HospitalID + "','" + FeeType + "'" +
                           " from Pat_Apply_Bed end ";
                        // The helper returns the BLL result, which picks the success or failure
                        // message.
                        if (InsertPat_Apply_Bed(insertApplySql))
                        {
                            context.Response.Write(" 操作成功！");
                        }
                        else
                        {
                            context.Response.Write("操作失败！");
                        }
                    }
                    catch (Exception ee)
                    {
                        context.Response.Write(ee.Message);
                    }
                }
                if (Type == "1")
                {
                    // The admission department is the logged-in user's department from the
                    // session, not a posted value.
                    string DeptPrev = context.Session["DeptID"].ToString();
                    string BedNo = "";
                    string WardNo = "";
                    // OperateDate1 and Date both take today's date. Bed, ward, diagnosis, nursing
                    // and fee fields start empty, and the decimal counts start at 0.
                    string OperateDate1 = DateTime.Now.ToString("yyyy-MM-dd");
                    string Date = System.DateTime.Now.ToString("yyyy-MM-dd");
                    string ClinicDiagDesc1 = ClinicDiagDesc;
                    string Diagnosis = "";
                    string NursingFlag = "";
                    string Fee = "";
                    string NursingClass = "";
                    decimal BabyNum = 0;
                    decimal IfMarried = 0;
                    decimal Pregnancy = 0;
                    decimal ApplySN = 0;
                    try
                    {
                        // There is no column list, so the 21 values must follow the table's column
                        // order. The second value, AdmissionID, is 1 for an empty table and
                        // otherwise the table-wide max(AdmissionID)+1. The decimals are
                        // concatenated inside quotes, so 0 is sent as '0'.
                        string insertInHospitalSql = "declare @val int " +
                           "set	@val = (select count(*) from Pat_In_Hospital) if (@val = 0)" +
                           "begin insert into Pat_In_Hospital values( '" + PatientID + "','1','" + DeptPrev + "','" + BedNo + "','" + WardNo + "'," +
                           "'" + OperateDate1 + "','" + Date + "','" + ClinicDiagDesc1 + "', '" + IllnessState + "','" + Diagnosis + "','" + NursingFlag + "'," +
                           "'" + Fee + "','" + NursingClass + "','" + BabyNum + "','" + IfMarried + "','" + Pregnancy + "', '" + Guarantor + "'," +
                           "'" + GuarantorOrg + "','" + GuarantorPhone + "','" + ApplySN + "','" + HospitalID + "' ) end" +
                           " else begin insert into Pat_In_Hospital select '" + PatientID + "', max(AdmissionID)+1,'" + DeptPrev + "','" + BedNo + "','" + WardNo + "'," +
                           "'" + OperateDate1 + "','" + Date + "','" + ClinicDiagDesc1 + "', '" + IllnessState + "','" + Diagnosis + "','" + NursingFlag + "'," +
                           "'" + Fee + "','" + NursingClass + "','" + BabyNum + "','" + IfMarried + "','" + Pregnancy + "', '" + Guarantor + "'," +
                           "'" + GuarantorOrg + "','" + GuarantorPhone + "','" + ApplySN + "','" + HospitalID + "' from Pat_In_Hospital end";
                        // This reuses the bed-application insert helper, which only passes the SQL
                        // text on, so it runs this admission insert as well.
                        if (InsertPat_Apply_Bed(insertInHospitalSql))
                        {
                            context.Response.Write(" 操作成功！");
                        }
                        else
                        {
                            context.Response.Write("操作失败！");
                        }
                    }
                    catch (Exception ee)
                    {
                        context.Response.Write(ee.Message);
                    }
                }
            }
            else
            {
                // Deletes only the row with the patient's highest applyno in this hospital. If the
                // patient has none, the subquery yields null and no row matches.
                string strDel = "delete from Pat_Apply_Bed where HospitalID='" + HospitalID + "' and applyno in(select max(applyno) from Pat_Apply_Bed where PatientID='" + PatientID + "' and HospitalID='" + HospitalID + "')";
                // Unlike the inserts, this call is not inside a try block, so an exception leaves
                // the handler.
                if (DeletePat_Apply_Bed(strDel))
                {
                    context.Response.Write("删除成功！");
                }
                else
                {
                    context.Response.Write("操作失败！");
                }
            }
        }

        public bool InsertPat_Apply_Bed(string insertSql)
        {
            return BLL.oDoct.oDoct_Pat_Apply_Bed_Main.Pat_Apply_Bed_Insert(insertSql);
        }

        public bool DeletePat_Apply_Bed(string DelSql)
        {
            return BLL.oDoct.oDoct_Pat_Apply_Bed_Main.Pat_Apply_Bed_Delete(DelSql);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal; for example, a'b
        /// becomes a''b. Null is returned as null.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// False, so each request gets a new handler instance.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
