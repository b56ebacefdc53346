using System;
using System.Data;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站调用模板：取模板内容供病历、医嘱填写
    /// </summary>
    public class oDoct_Template
    {
        /// <summary>
        /// 就诊模板的内容（JSON：{"VisitTemplet":[...]}），每个组套一行：模板号、模板名称、诊断编码与名称，
        /// 组套序号 TSNo、类别 TSClass/STSClass、组套模板号 TSTempletNo、组套名称 TSTempletName；无组套时只有主表一行
        /// </summary>
        public static string VisitTemplet(string TempNo, string HospitalID)
        {
            string sql = "select t.TempletNo,t.TempletName,t.DiagCode,"
                + "(select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=t.DiagCode) as DiagName,"
                + "d.TSNo,d.TSClass,d.STSClass,d.TSTempletNo,d.TempletName as TSTempletName"
                + " from oDoct_Visit_Templet t left join oDoct_Visit_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID"
                + " where t.TempletNo=" + DataOper.SqlValue(TempNo ?? "") + " and t.HospitalID=" + DataOper.SqlValue(HospitalID)
                + " order by d.TSNo";
            DataTable dt = CBase.myDataTable(sql);
            dt.TableName = "VisitTemplet";
            return BLL.DataTable2Json(dt);
        }
    }
}
