using System;
using System.Collections;
using System.Data;

namespace AdminBLL.oBill
{
    /// <summary>
    /// 门诊收费基础数据
    /// </summary>
    public class obill_base
    {
        /// <summary>
        /// 价表类别（G_B_Price_Class）：ClassCode, ClassName；条件之间为 and
        /// </summary>
        public static DataTable GetGBPriceClass(ArrayList where)
        {
            return BLL.DBSelect.SeletDataTable(new string[] { "G_B_Price_Class" }, new string[] { "ClassCode", "ClassName" }, where, "ClassCode", true);
        }
    }
}
