using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 门诊医嘱费用
    /// </summary>
    public class oDoct_Fee
    {
        /// <summary>
        /// 一次就诊的挂号就诊记录（Regist_Visit，含费别 FeeType）
        /// </summary>
        public static DataTable GetVisitInfo(string VisitNo, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("VisitNo='" + (VisitNo ?? "").Replace("'", "''") + "'");
            al.Add("HospitalID='" + (HospitalID ?? "").Replace("'", "''") + "'");
            return DBSelect.SeletDataTable(new string[] { "Regist_Visit" }, new string[] { "*" }, al, "VisitNo", true);
        }
    }
}
