/*
 * Supplies the nation dictionary for registration, with its code columns renamed to lower-camel
 * aliases.
 */
using System;
using System.Data;

namespace AdminBLL.REGIST
{
    /// <summary>
    /// 挂号基础数据
    /// </summary>
    public class Regist_Base
    {
        /// <summary>
        /// 民族字典（G_S_Nation）：NationCode, NationName, wangCode, phoneticCode，按 orderField orderDir 排列
        /// </summary>
        public static DataTable BindNation(string orderField, string orderDir)
        {
            // The sort is ascending unless orderDir is "desc" in any letter case, with surrounding
            // spaces ignored. A null orderDir also sorts ascending. An empty orderField leaves the
            // rows unsorted, because SeletDataTable adds order by only for a non-empty value.
            return BLL.DBSelect.SeletDataTable(new string[] { "G_S_Nation" }, new string[] { "NationCode", "NationName", "WangCode as wangCode", "PhoneticCode as phoneticCode" },
                null, orderField, !"desc".Equals((orderDir ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
        }
    }
}
