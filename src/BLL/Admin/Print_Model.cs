/*
 * Resolves a hospital's report template directory from the system parameter named by
 * ReportPathParameter.
 */
using System;

namespace BLL.Admin
{
    /// <summary>
    /// 打印模板设置
    /// </summary>
    public class Print_Model
    {
        /// <summary>
        /// 参数名：报表模板（.rdlc）所在的虚拟目录
        /// </summary>
        public const string ReportPathParameter = "报表模板路径";

        /// <summary>
        /// 本院报表模板所在的虚拟目录（如 ~/Report），取自系统参数“报表模板路径”
        /// </summary>
        public static string get_ReportPath(string hospitalID)
        {
            string[] values = Parameter.GetParameterValue(ReportPathParameter, hospitalID);
            // A missing or blank parameter throws, so callers never receive an empty path.
            if (values.Length == 0 || values[0].Trim() == "")
                throw new Exception("未设置报表模板路径！$医院 " + hospitalID + " 没有系统参数“" + ReportPathParameter + "”");
            // Trailing slashes are removed, so "~/Report/" becomes "~/Report" and callers can
            // append "/" and a file name.
            return values[0].Trim().TrimEnd('/');
        }
    }
}
