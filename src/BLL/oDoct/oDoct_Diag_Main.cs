using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 门诊诊断
    /// </summary>
    public class oDoct_Diag_Main
    {
        /// <summary>
        /// 诊断（表别名 diag）：条件之间为 and
        /// </summary>
        public static DataTable oDoct_Diag_GetAllInfo(ArrayList where)
        {
            return DAL.CBase.myDataTable("select diag.VisitNo,diag.DiagNo,diag.DiagCode,diag.DiagDesc,diag.Dept,diag.Doctor from oDoct_Diag diag" + DAL.DataOper.Where(where) + "order by diag.DiagNo");
        }
    }
}
