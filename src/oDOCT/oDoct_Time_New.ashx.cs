/*
 * Answers scheduling and registration lookups for outpatient doctors, chosen by a Flag code, and
 * writes the rows as JSON, or as XML when type=xml. Each recognised flag runs only when a DoctorID
 * value is present. It calls one oDoct_Operator query with the hospital from the read-only
 * session, writes any exception message, then serialises the table. 2B01 and 2B02 use doctor
 * schedule inputs, 3C01 and 3C02 treat DoctorID as an operator ID, 3C03 needs only the hospital,
 * and 4D01 passes an empty doctor ID. An unrecognised flag leaves the body empty. The class sits
 * in namespace oDOCT and is named oDoct_Time.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Hosting;
using System.Text;
using BLL.oDoct;


namespace oDOCT
{
    /// <summary>
    /// oDoct_Time 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_Time : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            // The Request indexer searches the query string, form, cookies and server variables in
            // turn, so Flag may arrive either in the URL or in the body.
            string strFlag = context.Request["Flag"];
            // A missing HospitalID throws here, before any flag is checked, so no branch runs.
            string hospitalID = context.Session["HospitalID"].ToString().Trim();
            if (strFlag == "2B01")
            {                
                //医生号源表
                string resDoctor = string.Empty;//医生ID
                string timeStart = string.Empty;//上班时间
                string timeEnd = string.Empty;//下班时间
                // The presence test looks across all request collections, but the values below are
                // read from the posted form only, so they are null when DoctorID arrives only in
                // the query string.
                if (context.Request["DoctorID"] != null)
                {
                    resDoctor = context.Request.Form["DoctorID"];
                    timeStart = context.Request.Form["TimeStart"];
                    timeEnd = context.Request.Form["TimeEnd"];
                    DataTable dt = null;
                    try
                    {
                        // Working start and end times plus the doctor, with the hospital, select
                        // registration IDs from the doctor's schedule.
                        dt = BLL.oDoct.oDoct_Operator.GetRegistIDByRegistScheDoc_New(timeStart, timeEnd, resDoctor, hospitalID);
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                    // Params covers the same collections as the indexer; only the exact value
                    // "xml" switches format and content type, and anything else gives JSON.
                    if (context.Request.Params["type"] == "xml")
                    {
                        // The content type changes only here, after any exception text was already
                        // written as text/plain.
                        context.Response.ContentType = "text/xml";
                        context.Response.Write(DataTable2Xml(dt));
                    }
                    else
                    {
                        context.Response.Write(DataTable2Json(dt, false));
                    }
                }
            }
            else if (strFlag == "2B02")
            {
                string classCode = string.Empty;//医生号源表班次分类
                string resDate = string.Empty;//医生可选择的号源时间
                string resDoctor = string.Empty;//医生ID
                if (context.Request["DoctorID"] != null)
                {
                    classCode = context.Request.Form["ClassCode"];
                    resDate = context.Request.Form["ResDate"];
                    resDoctor = context.Request.Form["DoctorID"];
                    DataTable dt = null;
                    try
                    {
                        // Takes the shift class, date and doctor, with the hospital, to look up
                        // time slices for that doctor.
                        dt = BLL.oDoct.oDoct_Operator.GetTimeSliceByRegistScheDoc_New(classCode, resDate, resDoctor, hospitalID);
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                    if (context.Request.Params["type"] == "xml")
                    {
                        context.Response.ContentType = "text/xml";
                        context.Response.Write(DataTable2Xml(dt));
                    }
                    else
                    {
                        context.Response.Write(DataTable2Json(dt, false));
                    }
                }
            }
            else if (strFlag == "3C01")
            {
                string indexEmp = string.Empty;//操作员ID
                if (context.Request["DoctorID"] != null)
                {
                    indexEmp = context.Request.Form["DoctorID"];
                    DataTable dt = null;
                    try
                    {
                        // Here the DoctorID field is used as an operator ID.
                        dt = BLL.oDoct.oDoct_Operator.GetRegistIDByDisp(indexEmp, hospitalID);
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                    if (context.Request.Params["type"] == "xml")
                    {
                        context.Response.ContentType = "text/xml";
                        context.Response.Write(DataTable2Xml(dt));
                    }
                    else
                    {
                        context.Response.Write(DataTable2Json(dt, false));
                    }
                }
            }
            else if (strFlag == "3C02")
            {
                string indexEmp = string.Empty;//操作员ID
                if (context.Request["DoctorID"] != null)
                {
                    indexEmp = context.Request.Form["DoctorID"];
                    DataTable dt = null;
                    try
                    {
                        // Same input as 3C01, passed to the station lookup instead of the
                        // registration-ID lookup.
                        dt = BLL.oDoct.oDoct_Operator.GetRegistStationByDisp(indexEmp, hospitalID);
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                    if (context.Request.Params["type"] == "xml")
                    {
                        context.Response.ContentType = "text/xml";
                        context.Response.Write(DataTable2Xml(dt));
                    }
                    else
                    {
                        context.Response.Write(DataTable2Json(dt, false));
                    }
                }
            }
            else if (strFlag == "3C03")
            {
                string resDate = string.Empty;//医生可选择的号源时间
                if (context.Request["DoctorID"] != null)
                {
                    DataTable dt = null;
                    try
                    {
                        // DoctorID only has to be present; the query uses the hospital alone, and
                        // resDate is never filled.
                        dt = BLL.oDoct.oDoct_Operator.GetTimeSclice(hospitalID);
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                    if (context.Request.Params["type"] == "xml")
                    {
                        context.Response.ContentType = "text/xml";
                        context.Response.Write(DataTable2Xml(dt));
                    }
                    else
                    {
                        context.Response.Write(DataTable2Json(dt, false));
                    }
                }
            }
            else if (strFlag == "4D01")
            {
                string resDoctor = string.Empty;//医生ID
                if (context.Request["DoctorID"] != null)
                {
                    DataTable dt = null;
                    try
                    {
                        // resDoctor is not read from the request, so this call always receives an
                        // empty doctor ID.
                        dt = BLL.oDoct.oDoct_Operator.GetRegistByDirect(resDoctor, hospitalID);
                    }
                    catch (Exception ex)
                    {
                        context.Response.Write(ex.Message);
                    }
                    if (context.Request.Params["type"] == "xml")
                    {
                        context.Response.ContentType = "text/xml";
                        context.Response.Write(DataTable2Xml(dt));
                    }
                    else
                    {
                        context.Response.Write(DataTable2Json(dt, false));
                    }
                }
            }
        }

        #region 转换到对应客户端的数据格式

        /// <summary>
        ///  转为XML格式数据
        /// </summary>
        /// <param name="dt">要转换的table</param>
        /// <returns>xml格式的数据</returns>
        private string DataTable2Xml(DataTable dt)
        {
            // Writes the root element, then one element named after the table holding every cell
            // as an element named after its column, with no wrapper per row. E.g. table T with
            // columns A, B and rows (1,2),(3,4) gives <T><A>1</A><B>2</B><A>3</A><B>4</B></T>.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sb.Append("<documentElement>");
            sb.Append("<" + dt.TableName + ">");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    sb.Append("<" + dt.Columns[j].ColumnName + ">");
                    sb.Append(dt.Rows[i][j].ToString());
                    sb.Append("</" + dt.Columns[j].ColumnName + ">");
                }
            }
            sb.Append("</" + dt.TableName + ">");
            sb.Append("</documentElement>");
            return sb.ToString();
        }

        /// <summary>
        ///  转为[{}]，输出表名时转为{"TableName":[{}]}
        /// </summary>
        /// <param name="dt">要转换的table</param>
        /// <param name="withTableName">是否输出表名</param>
        /// <returns>json格式的数据：
        /// [{"列名":"值", ...}, ...]
        /// </returns>
        private string DataTable2Json(DataTable dt, bool withTableName)
        {
            // Every value is written as a quoted string via ToString. E.g. columns A, B and rows
            // (1,2),(3,4) give [{"A":"1","B":"2"},{"A":"3","B":"4"}], wrapped as {"T":[...]} when
            // withTableName is true.
            StringBuilder s = new StringBuilder();
            if (withTableName)
            {
                s.Append("{\"");
                s.Append(dt.TableName);
                s.Append("\":");
            }
            s.Append("[");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                s.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    s.Append("\"");
                    s.Append(dt.Columns[j].ColumnName);
                    s.Append("\":\"");
                    s.Append(dt.Rows[i][j].ToString());
                    s.Append("\",");
                }
                // Drops the comma after the row's last value before closing the object.
                s.Remove(s.Length - 1, 1);
                s.Append("},");
            }
            // Drops the comma after the last object; with zero rows nothing was appended, so the
            // result is [].
            if (dt.Rows.Count > 0)
            {
                s.Remove(s.Length - 1, 1);
            }
            s.Append("]");
            if (withTableName)
            {
                s.Append("}");
            }
            return s.ToString();
        }
        #endregion

        /// <summary>
        /// False makes ASP.NET build a fresh handler for each request.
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
