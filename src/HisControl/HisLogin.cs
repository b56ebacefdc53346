/*
 * Verifies an account password against a salted hash in the account table and, on success, copies
 * the matched row's worker, department and hospital columns into the session, where ChkSession
 * later looks only at WorkerID to decide whether to redirect to a login page. Both need
 * HttpContext.Current, and Login also needs session state enabled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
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
        /// 账号、密码与账号表核对（表中存密码的加盐散列）；成功时把医生、科室、医院写入 Session
        /// </summary>
        public static bool Login(string AccountID, string Password)
        {
            string sql = "select a.AccountID,a.WorkerID,w.Name as WorkerName,w.DeptIDServe as DeptID,d.DeptName,w.DeptID as BelongToDeptID,"
                + "w.TitleGrade,a.HospitalID,h.HospitalName,a.Password from G_B_Account a"
                + " inner join G_B_Worker w on a.WorkerID=w.WorkerID and a.HospitalID=w.HospitalID"
                + " inner join G_B_Hospital h on a.HospitalID=h.HospitalID"
                + " left join G_B_Dept d on w.DeptIDServe=d.DeptID and w.HospitalID=d.HospitalID"
                + " where a.AccountID=@AccountID";
            DataTable dt = DAL.CBase.myDataTable(sql, new SqlParameter("@AccountID", AccountID));
            DataRow row = null;
            // Several rows can match one AccountID; the first whose stored hash matches is taken,
            // and after that the && short-circuits so later rows are not hashed.
            foreach (DataRow dr in dt.Rows)
                if (row == null && PasswordMatches(Password, dr["Password"].ToString().Trim()))
                    row = dr;
            if (row == null)
                return false;
            // The hash column is dropped so it never reaches the session; each other column
            // becomes a trimmed string, and DBNull gives "", e.g. DeptName when the left join
            // finds no department.
            dt.Columns.Remove("Password");
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            foreach (DataColumn dc in dt.Columns)
                session[dc.ColumnName] = row[dc].ToString().Trim();
            session["SubSysID"] = "oDOCT";
            return true;
        }

        /// <summary>
        /// 密码与存储的散列（“盐:散列”，均为 Base64；PBKDF2-SHA256，10000 次）是否相符
        /// </summary>
        private static bool PasswordMatches(string Password, string stored)
        {
            // A stored value without exactly one colon fails; invalid Base64 in either part throws
            // FormatException out of Login.
            string[] parts = stored.Split(':');
            if (parts.Length != 2)
                return false;
            byte[] hash;
            using (Rfc2898DeriveBytes kdf = new Rfc2898DeriveBytes(Password, Convert.FromBase64String(parts[0]), 10000, HashAlgorithmName.SHA256))
                hash = kdf.GetBytes(32);
            byte[] expected = Convert.FromBase64String(parts[1]);
            // Differing lengths make diff nonzero from the start (32 ^ 16 = 48); every common byte
            // is then OR-ed in without an early exit.
            int diff = hash.Length ^ expected.Length;
            for (int i = 0; i < hash.Length && i < expected.Length; i++)
                diff |= hash[i] ^ expected[i];
            return diff == 0;
        }

        /// <summary>
        /// 检查登录会话，未登录时转到登录页（url 为空时用默认登录页）
        /// </summary>
        public static void ChkSession(string url)
        {
            HttpContext context = HttpContext.Current;
            // Session is null on pages without session state, which counts as not logged in;
            // Redirect with true ends the response.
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
