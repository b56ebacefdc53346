/*
 * Runs SQL against the database of the HIS connection string: queries go through a SqlDataAdapter
 * whose connection Fill opens and closes itself, while non-queries open a connection of their own,
 * and both add any SqlParameter values to the command.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DAL
{
    /// <summary>
    /// 数据访问基类：HIS 数据库连接（Web.config 中的连接串 HIS）
    /// </summary>
    public class CBase
    {
        /// <summary>
        /// HIS 数据库连接串
        /// </summary>
        public static string ConnectionString
        {
            // An absent HIS entry makes the indexer return null, so this line throws
            // NullReferenceException.
            get { return ConfigurationManager.ConnectionStrings["HIS"].ConnectionString; }
        }

        /// <summary>
        /// 执行查询（可为多语句批处理，可带参数），返回第一个结果集
        /// </summary>
        public static DataTable myDataTable(string sql, params SqlParameter[] parameters)
        {
            DataTable dt = new DataTable();
            using (SqlDataAdapter da = myDataAdapter(sql))
            {
                da.SelectCommand.Parameters.AddRange(parameters);
                // Fill opens the closed connection and closes it again afterwards; with a
                // multi-statement batch only the first result set lands in dt.
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// 返回该查询在 HIS 连接上的 SqlDataAdapter
        /// </summary>
        public static SqlDataAdapter myDataAdapter(string sql)
        {
            return new SqlDataAdapter(sql, new SqlConnection(ConnectionString));
        }

        /// <summary>
        /// 执行增删改语句（可带参数），返回受影响的行数
        /// </summary>
        public static int myExecuteNonQuery(string sql, params SqlParameter[] parameters)
        {
            using (SqlConnection conn = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                cmd.Parameters.AddRange(parameters);
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
