using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

namespace BLL.oDoct
{
    /// <summary>
    /// 门诊医生站公用：费别、价表
    /// </summary>
    public class oDoct_Main
    {
        /// <summary>
        /// 费别（按序号），Tables[0]：FeeType, PriceNumerator, PriceDenominator, PriceFlag, InvoicePrintFlag 及各项限额
        /// </summary>
        public static DataSet getFeeType(ArrayList where)
        {
            string[] fields = { "FeeType", "PriceNumerator", "PriceDenominator", "PriceFlag", "InvoicePrintFlag", "ItemLimit", "OutpDayLimit",
                "ChronicDayLimit", "EmergencyDayLimit", "RecipeCostLimit", "MaxMedicationAdvance", "PriorityFlag" };
            DataSet ds = new DataSet();
            ds.Tables.Add(DBSelect.SeletDataTable(new string[] { "G_B_Fee_Type" }, fields, where, "No", true));
            return ds;
        }

        /// <summary>
        /// 诊疗项目的价格：param 为 "-1,-1,项目代码,项目类别"，价格按费别的 PriceNumerator/PriceDenominator 折算。
        /// 返回 "类别|代码|名称|规格|单位|折算价|执行科室|执行科室名称"，执行科室为空时为开单科室；无此项目时抛出
        /// </summary>
        public static string GetPriceParam(string param, string FeeType, string DeptID, string DeptName, string HospitalID, string flag)
        {
            string[] p = (param ?? "").Split(',');
            if (p.Length < 4)
                throw new Exception("项目参数不正确！$GetPriceParam: param=" + param);
            string sql = "select p.Class,p.Code,p.Name,p.Specification,p.Unit,p.Price*isnull(f.PriceNumerator,1)/isnull(nullif(f.PriceDenominator,0),1) as Price,"
                + "isnull(p.PerformDept,'') as PerformDept,isnull(d.DeptName,'') as PerformDeptName"
                + " from Price_List p left join G_B_Fee_Type f on f.HospitalID=p.HospitalID and f.FeeType='" + FeeType.Replace("'", "''") + "'"
                + " left join G_B_Dept d on d.HospitalID=p.HospitalID and d.DeptID=p.PerformDept"
                + " where p.HospitalID='" + HospitalID.Replace("'", "''") + "' and p.Code='" + p[2].Trim().Replace("'", "''") + "' and p.Class='" + p[3].Trim().Replace("'", "''") + "'";
            DataTable dt = DAL.CBase.myDataTable(sql);
            if (dt.Rows.Count == 0)
                throw new Exception("价表中没有该项目！$GetPriceParam: param=" + param);
            DataRow dr = dt.Rows[0];
            string performDept = dr["PerformDept"].ToString().Trim();
            string performName = dr["PerformDeptName"].ToString().Trim();
            if (performDept == "")
            {
                performDept = DeptID;
                performName = DeptName;
            }
            return string.Join("|", new string[] { dr["Class"].ToString().Trim(), dr["Code"].ToString().Trim(), dr["Name"].ToString().Trim(),
                dr["Specification"].ToString().Trim(), dr["Unit"].ToString().Trim(), Convert.ToDecimal(dr["Price"]).ToString("0.0000", CultureInfo.InvariantCulture),
                performDept, performName });
        }
    }
}
