using System;
using System.Collections;
using System.Data;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站操作：字典（剂量单位、频次、默认时间）、医保费别、JSON
    /// </summary>
    public class oDoct_Operator
    {
        /// <summary>
        /// DataTable 转为 JSON（客户端按表名取行）
        /// </summary>
        public static string DataTable2Json(DataTable dt)
        {
            return BLL.DataTable2Json(dt);
        }

        /// <summary>
        /// 剂量单位字典：DosageUnit, NormUnit（标准单位）, Coefficient（换算系数）
        /// </summary>
        public static DataTable GetDosage_Unit()
        {
            return DAL.CBase.myDataTable("select DosageUnit,isnull(NormUnit,DosageUnit) as NormUnit,isnull(Coefficient,1) as Coefficient from Order_Dosage_Unit order by DosageUnit");
        }

        /// <summary>
        /// 医嘱频次字典：FreqID, FreqCounter, FreqInterval, FreqIntervalUnit
        /// </summary>
        public static DataTable GetOrder_Frequency()
        {
            return DAL.CBase.myDataTable("select FreqID,FreqCounter,FreqInterval,FreqIntervalUnit from Order_Frequency order by FreqCounter,FreqID");
        }

        /// <summary>
        /// 医嘱默认执行时间：DefaultTime, FreqID, Administration
        /// </summary>
        public static DataTable GetOrderDefaultTime()
        {
            return DAL.CBase.myDataTable("select DefaultTime,FreqID,Administration from Order_Default_Time order by FreqID,DefaultTime");
        }

        /// <summary>
        /// 医保费别：各医保类型对应的费别，以逗号连成一串（调用者以 Contains 判断）
        /// </summary>
        public static string GetInsuranceFeeType(string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select FeeType from G_S_InsuranceType where HospitalID='" + HospitalID.Replace("'", "''") + "' order by InsuranceType");
            ArrayList al = new ArrayList();
            foreach (DataRow dr in dt.Rows)
                al.Add(dr["FeeType"].ToString().Trim());
            return string.Join(",", (string[])al.ToArray(typeof(string)));
        }
    }
}
