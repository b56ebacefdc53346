using System;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站的公用操作
    /// </summary>
    public class oDoct_Operator
    {
        /// <summary>
        /// 保险费别：参数「医保费别」（子系统 oDOCT）的值，多个费别以逗号分隔；未设置时为空串
        /// </summary>
        public static string GetInsuranceFeeType(string HospitalID)
        {
            System.Collections.Hashtable ht = Admin.Parameter.getParameterInfo("oDOCT", "医保费别", HospitalID);
            return ht["医保费别"] == null ? "" : ht["医保费别"].ToString();
        }
    }
}
