using System;
using System.Data;
using System.Web;

namespace HisControl
{
    /// <summary>
    /// 登录与登录会话检查
    /// </summary>
    public class HisLogin
    {
        /// <summary>
        /// 登录页
        /// </summary>
        public const string LoginUrl = "~/Login.aspx";

        /// <summary>
        /// 账号、密码与账号表核对；成功时把医生、科室、医院写入 Session
        /// </summary>
        public static bool Login(string AccountID, string Password)
        {
            string sql = "select a.AccountID,a.WorkerID,w.Name as WorkerName,w.DeptIDServe as DeptID,d.DeptName,w.DeptID as BelongToDeptID,"
                + "w.TitleGrade,a.HospitalID,h.HospitalName from G_B_Account a"
                + " inner join G_B_Worker w on a.WorkerID=w.WorkerID and a.HospitalID=w.HospitalID"
                + " inner join G_B_Hospital h on a.HospitalID=h.HospitalID"
                + " left join G_B_Dept d on w.DeptIDServe=d.DeptID and w.HospitalID=d.HospitalID"
                + " where a.AccountID='" + AccountID.Replace("'", "''") + "' and a.Password='" + Password.Replace("'", "''") + "'";
            DataTable dt = DAL.CBase.myDataTable(sql);
            if (dt.Rows.Count == 0)
                return false;
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            foreach (DataColumn dc in dt.Columns)
                session[dc.ColumnName] = dt.Rows[0][dc].ToString().Trim();
            session["SubSysID"] = "oDOCT";
            return true;
        }

        /// <summary>
        /// 检查登录会话，未登录时转到登录页（url 为空时用默认登录页）
        /// </summary>
        public static void ChkSession(string url)
        {
            HttpContext context = HttpContext.Current;
            if (context.Session == null || context.Session["WorkerID"] == null)
                context.Response.Redirect(VirtualPathUtility.ToAbsolute(string.IsNullOrEmpty(url) ? LoginUrl : url), true);
        }

        public static void ChkSession()
        {
            ChkSession("");
        }

        /// <summary>
        /// 页面不缓存
        /// </summary>
        public static void SetHeaderNoCache()
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Cache.SetCacheability(HttpCacheability.NoCache);
            response.Cache.SetNoStore();
            response.Expires = -1;
        }
    }
}
