using System;
using System.Data;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站公用查询
    /// </summary>
    public class oDoct_Main
    {
        /// <summary>
        /// 医嘱频次字典（FreqID、每次数、间隔、间隔单位）
        /// </summary>
        public static DataTable GetOrder_Frequency()
        {
            return CBase.myDataTable("select FreqID,FreqCounter,FreqInterval,FreqIntervalUnit from Order_Frequency order by FreqID");
        }
    }
}
