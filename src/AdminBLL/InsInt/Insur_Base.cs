/*
 * Reads the insurance interface server path for one hospital from the system parameters.
 */
using System;
using System.Collections;
using System.Data;

namespace AdminBLL.InsInt
{
    /// <summary>
    /// 医保接口公用
    /// </summary>
    public class Insur_Base
    {
        /// <summary>
        /// 医保接口服务端路径（参数“医保接口服务端路径”），未配置时为空串
        /// </summary>
        public static string GetServerPath(string HospitalID)
        {
            string[] values = BLL.Admin.Parameter.GetParameterValue("医保接口服务端路径", HospitalID);
            // Only the first value is used, trimmed. If no parameter row matches, the array is
            // empty and the result is an empty string.
            return values.Length > 0 ? values[0].Trim() : "";
        }
    }
}
