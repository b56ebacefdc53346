/*
 * Adds, updates or deletes a symptom entry for a patient visit, chosen by the posted Flag, and
 * replies with a plain-text message. The class implements no session interface, so every value,
 * operator number and hospital ID included, comes from the posted form. A visit symptom is
 * identified by visit number, serial number and hospital ID. Add first checks that this key is
 * unused, while Update and Delete find the row by it. Each action has its own try block, and any
 * exception's message becomes the response.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Services;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using DAL;
using BLL;
using BLL.oDoct;

namespace oDOCT
{
    /// <summary>
    /// oDoct_VisitSymptom_Add 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_VisitSymptom_Add : IHttpHandler
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            string patientId = string.Empty;      //病人ID
            string visitNo = string.Empty;        //病人ID序号
            string serialno = string.Empty;       //序号
            string symptomID = string.Empty;      //发病症状编码
            string symptomName = string.Empty;    //发病症状名称
            string symptomDesc = string.Empty;    //发病症状详细描述
            string dept = string.Empty;           //科室
            string operatorNo = string.Empty;     //操作员
            string hospitalID = string.Empty;     //医院ID
            string strAct = string.Empty;

            // All ten fields must be posted, even for Delete, because ToString on a missing field
            // throws before any action runs.
            patientId = context.Request.Form["PatientID"].ToString();
            visitNo = context.Request.Form["VisitNo"].ToString();
            serialno = context.Request.Form["serialno"].ToString();
            symptomID = context.Request.Form["SymptomID"].ToString();
            symptomName = context.Request.Form["SymptomName"].ToString();
            symptomDesc = context.Request.Form["SymptomDesc"].ToString();
            dept = context.Request.Form["Dept"].ToString();
            operatorNo = context.Request.Form["OperatorNo"].ToString();
            hospitalID = context.Request.Form["HospitalID"].ToString();
            strAct = context.Request.Form["Flag"].ToString();

            // Add and Update pass timestamps as DateTime.Now.ToString(), formatted by the server's
            // current culture.
            if (strAct != null && strAct == "Add")
            {
                try
                {
                    // An existing entry with the same visit, serial number and hospital stops the
                    // add, and the reply names the serial number.
                    if (BLL.oDoct.oDoct_Templet_Admin.Exit_oDoct_VisitSymptom(visitNo,serialno,hospitalID))
                    {
                        context.Response.Write("此病人此次就诊下存在相同序号的就诊记录！此序号为：【" + serialno + "】");
                    }
                    else if (BLL.oDoct.oDoct_Templet_Admin.Add_oDoct_VisitSymptom(patientId, visitNo, serialno, symptomID,
                        symptomName, symptomDesc, dept, operatorNo, hospitalID, System.DateTime.Now.ToString()))
                    {
                        context.Response.Write("添加成功！");
                    }
                    else
                    {
                        context.Response.Write("添加失败！");
                    }
                }
                catch (Exception ex)
                {
                    context.Response.Write(ex.Message);
                }
            }

            // The three action checks are separate ifs, but Flag can match only one of them.
            if (strAct != null && strAct == "Update")
            {
                try
                {
                    // Update does not pass the patient ID. It rewrites symptom, department and
                    // operator on the row found by visit, serial number and hospital, stamped with
                    // the current time.
                    if (BLL.oDoct.oDoct_Templet_Admin
                               .Update_oDoct_VisitSymptom
                               (visitNo, serialno, symptomID, symptomName,
                                symptomDesc, dept, operatorNo, hospitalID, System.DateTime.Now.ToString()))
                    {
                        context.Response.Write("更新成功！");
                    }
                    else
                    {
                        context.Response.Write("更新失败！");
                    }
                }
                catch (Exception ex)
                {
                    context.Response.Write(ex.Message);
                }
                    
            }

            if (strAct != null && strAct == "Delete")
            {
                try
                {
                    // Delete uses only the three key values.
                    if (BLL.oDoct.oDoct_Templet_Admin.Delete_oDoct_VisitSymptom(visitNo, serialno, hospitalID))
                    {
                        context.Response.Write("删除成功！");
                    }
                    else
                    {
                        context.Response.Write("删除失败！");
                    }
                }
                catch (Exception ex)
                {
                    context.Response.Write(ex.Message);
                }
            }

        }
       
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

    }
}
