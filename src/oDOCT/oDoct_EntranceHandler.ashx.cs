/*
 * An HTTP handler that returns, as JSON, the registration stations for the logged-in worker and
 * hospital and the posted TimeSlice. ProcessRequest reads the session and form values and queries
 * through oDoct_Operator.GetRegistStation. When rows come back, it serializes them with
 * DataTable2Json. An empty result writes an empty body. On an exception it sends the client the
 * message text before the first '$' and logs the text after the last '$', together with the worker
 * name, the account and the time.
 */
using System;
using System.Web;
using System.Web.Services;

using System.Data;
using System.Text;

using AjaxPro;
using BLL.oDoct;

using System.Web.SessionState;
using System.Reflection;

using log4net;

namespace Web.oDOCT
{
   
    /// <summary>
    /// Summary description for oDoct_EntranceHandler
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDoct_EntranceHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            // The response is marked as JSON and must not be cached, so each poll gets fresh
            // station data.
            context.Response.ContentType = "text/json";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);

            // These values are read before the try block. A missing session key or TimeSlice form
            // field therefore throws outside the catch below and is not logged.
            string hospitalID = context.Session["HospitalID"].ToString().Trim();
            string workerID = context.Session["WorkerID"].ToString().Trim();
            string timeSlice = context.Request.Form["TimeSlice"].ToString().Trim();

            try
            {


                DataTable dt = oDoct_Operator.GetRegistStation(timeSlice, workerID, hospitalID);


                string str = "";

                // DataTable2Json is only called when there is at least one row. With zero rows,
                // its final Remove would delete the '[' instead of a comma.
                if (dt.Rows.Count != 0)
                {
                    str = DataTable2Json(dt);
                }
                context.Response.Write(str);
            }
            catch (Exception e)
            {
                // A message such as "Station busy$detail" sends "Station busy" to the client and
                // logs "detail". A message without '$' is used whole for both.
                string[] strError = e.Message.Split('$');
                context.Response.Write(strError[0]);

                if (log.IsErrorEnabled)
                {
                    log.Error("错误日志:\n" + "错误信息:" + strError[strError.Length - 1] + "\n" + "操作人:" + context.Session["WorkerName"].ToString() +
                     "\n" + "操作帐号:" + context.Session["AccountID"].ToString() + "\n" + "操作时间:" + DateTime.Now);

                }
            }
        }

        /// <summary>
        /// Builds the JSON as {"TableName":[{"Col":"value",...},...]}, with every cell written as a
        /// quoted string from ToString(). For a table "T" with one row A=1, B=x, the result is
        /// {"T":[{"A":"1","B":"x"}]}.
        /// </summary>
        private string DataTable2Json(DataTable dt)
        {
            StringBuilder jsSb = new StringBuilder();
            jsSb.Append("{\"");
            jsSb.Append(dt.TableName);
            jsSb.Append("\":[");

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                jsSb.Append("{");
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    jsSb.Append("\"");
                    jsSb.Append(dt.Columns[j].ColumnName);
                    jsSb.Append("\":\"");
                    jsSb.Append((dt.Rows[i][j].ToString()));
                    jsSb.Append("\",");
                }
                // Drops the trailing comma left after the row's last column.
                jsSb.Remove(jsSb.Length - 1, 1);
                jsSb.Append("},");
            }
            // Drops the trailing comma left after the last row.
            jsSb.Remove(jsSb.Length - 1, 1);
            jsSb.Append("]");
            jsSb.Append("}");
            return jsSb.ToString();
        }

        /// <summary>
        /// A single static logger named after this handler type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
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
