using System;
using System.Collections;
using System.Globalization;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站模板与就诊记录的维护
    /// </summary>
    public class oDoct_Templet_Admin
    {
        /// <summary>
        /// 本次就诊下是否已有该序号的主诉/症状（oDoct_VisitSymptom）
        /// </summary>
        public static bool Exit_oDoct_VisitSymptom(string visitNo, string serialNo, string hospitalID)
        {
            return CBase.myDataTable("select count(*) as Cnt from oDoct_VisitSymptom" + SymptomKey(visitNo, serialNo, hospitalID)).Rows[0]["Cnt"].ToString() != "0";
        }

        /// <summary>
        /// 新增主诉/症状
        /// </summary>
        public static bool Add_oDoct_VisitSymptom(string patientID, string visitNo, string serialNo, string symptomID, string symptomName, string symptomDesc, string dept, string operatorNo, string hospitalID, string operDate)
        {
            return CBase.myExecuteNonQuery("insert into oDoct_VisitSymptom (HospitalID,VisitNo,SerialNo,PatientID,SymptomID,SymptomName,SymptomDesc,Dept,Operator,OperDate) values ("
                + DataOper.SqlValue(hospitalID) + "," + DataOper.SqlValue(visitNo) + "," + SerialNo(serialNo) + "," + DataOper.SqlValue(patientID) + ","
                + DataOper.SqlValue(symptomID) + "," + DataOper.SqlValue(symptomName) + "," + DataOper.SqlValue(symptomDesc) + ","
                + DataOper.SqlValue(dept) + "," + DataOper.SqlValue(operatorNo) + "," + Date(operDate) + ")") > 0;
        }

        /// <summary>
        /// 修改主诉/症状
        /// </summary>
        public static bool Update_oDoct_VisitSymptom(string visitNo, string serialNo, string symptomID, string symptomName, string symptomDesc, string dept, string operatorNo, string hospitalID, string operDate)
        {
            return CBase.myExecuteNonQuery("update oDoct_VisitSymptom set SymptomID=" + DataOper.SqlValue(symptomID) + ",SymptomName=" + DataOper.SqlValue(symptomName)
                + ",SymptomDesc=" + DataOper.SqlValue(symptomDesc) + ",Dept=" + DataOper.SqlValue(dept) + ",Operator=" + DataOper.SqlValue(operatorNo)
                + ",OperDate=" + Date(operDate) + SymptomKey(visitNo, serialNo, hospitalID)) > 0;
        }

        /// <summary>
        /// 删除主诉/症状
        /// </summary>
        public static bool Delete_oDoct_VisitSymptom(string visitNo, string serialNo, string hospitalID)
        {
            return CBase.myExecuteNonQuery("delete from oDoct_VisitSymptom" + SymptomKey(visitNo, serialNo, hospitalID)) > 0;
        }

        /// <summary>
        /// 新增就诊扩展信息（发热/传染病筛查：发热开始时间、体温、排便、接触史、备注）
        /// </summary>
        public static bool Add_oDoct_VisitExtenData(string patientID, string visitNo, string heatStartDate, string visitHeat, string laxDesc, string contactDesc, string memo, string operatorNo, string operDate, string hospitalID)
        {
            return CBase.myExecuteNonQuery("insert into oDoct_VisitExtenData (HospitalID,VisitNo,PatientID,HeatStartDate,VisitHeat,LaxDesc,ContactDesc,Memo,Operator,OperDate) values ("
                + DataOper.SqlValue(hospitalID) + "," + DataOper.SqlValue(visitNo) + "," + DataOper.SqlValue(patientID) + "," + Date(heatStartDate) + ","
                + DataOper.SqlValue(visitHeat) + "," + DataOper.SqlValue(laxDesc) + "," + DataOper.SqlValue(contactDesc) + "," + DataOper.SqlValue(memo) + ","
                + DataOper.SqlValue(operatorNo) + "," + Date(operDate) + ")") > 0;
        }

        private static string SymptomKey(string visitNo, string serialNo, string hospitalID)
        {
            return " where VisitNo=" + DataOper.SqlValue(visitNo) + " and SerialNo=" + SerialNo(serialNo) + " and HospitalID=" + DataOper.SqlValue(hospitalID);
        }

        //序号须为整数
        private static string SerialNo(string serialNo)
        {
            int n;
            if (!int.TryParse((serialNo ?? "").Trim(), out n))
                throw new Exception("序号必须为整数！$serialno=" + serialNo);
            return n.ToString();
        }

        //日期时间（服务器区域格式或 yyyy-MM-dd HH:mm）转为 SQL 字面量，空为 NULL
        private static string Date(string value)
        {
            if (value == null || value.Trim() == "") return "NULL";
            DateTime d;
            if (!DateTime.TryParse(value.Trim(), CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                && !DateTime.TryParse(value.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                throw new Exception("日期时间格式错误：" + value + "$" + value);
            return "'" + d.ToString("yyyy-MM-dd HH:mm:ss") + "'";
        }
    }
}
