/*
 * Gets the price details of a clinic item by passing a descriptor and the current session's
 * department to oDoct_Main.GetPriceParam.
 */
using System;
using System.Web;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 价表
    /// </summary>
    public class oBill_PriceList
    {
        /// <summary>
        /// 诊疗项目按费别计价的价表明细（药品按规格、单位），执行科室缺省为当前登录科室；格式同 BLL.oDoct.oDoct_Main.GetPriceParam
        /// </summary>
        public static string GetClinicPrice(string FeeType, string ClinicClass, string ClinicCode, string ClinicSpec, string ClinicUnit, string WorkerID, string TitleGrade, string HospitalID, string flag)
        {
            // Builds the comma-separated item descriptor that GetPriceParam reads, with -1 in the
            // first two positions.
            string param = "-1,-1," + ClinicClass + "," + ClinicCode + "," + ClinicSpec + "," + ClinicUnit;
            // Must run inside a web request whose session holds DeptID and DeptName. These two
            // values become the default performing department.
            return BLL.oDoct.oDoct_Main.GetPriceParam(param, FeeType, HttpContext.Current.Session["DeptID"].ToString(), HttpContext.Current.Session["DeptName"].ToString(), HospitalID, flag);
        }
    }
}
