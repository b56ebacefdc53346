using System;
using System.Data;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医嘱费用
    /// </summary>
    public class oDoct_Fee
    {
        /// <summary>
        /// 给药途径字典
        /// </summary>
        public static DataTable GetAdministraion()
        {
            return CBase.myDataTable("select Administration from Order_Administration order by Administration");
        }
    }
}
