using System;
using System.Collections;
using System.Data;
using System.Text;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生模板维护：就诊模板（oDoct_Visit_Templet 主表、oDoct_Visit_Templet_Detail 组套明细）及组套候选
    /// </summary>
    public class oDoct_Templet_Admin
    {
        #region 就诊模板查询

        /// <summary>
        /// 本院就诊模板的下一个可用模板号（数字模板号的最大值加一）
        /// </summary>
        public static string GetTempletNoFromMaster(string HospitalID)
        {
            string sql = "select isnull(max(cast(TempletNo as int)),0)+1 as TempletNo from oDoct_Visit_Templet"
                + " where HospitalID=" + DataOper.SqlValue(HospitalID) + " and isnumeric(TempletNo)=1";
            return CBase.myDataTable(sql).Rows[0]["TempletNo"].ToString();
        }

        /// <summary>
        /// 就诊模板主表（条件不带别名），附诊断名称、科室名称、医生姓名
        /// </summary>
        public static DataSet GetData_VisitTemplet_Master(ArrayList conditions)
        {
            string[] tables = { "oDoct_Visit_Templet t" };
            string[] fields = { "TempletNo", "TempletName", "DiagCode",
                "(select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=t.DiagCode) as DiagName",
                "DeptCode", "(select DeptName from G_B_Dept g where g.DeptID=t.DeptCode and g.HospitalID=t.HospitalID) as DeptName",
                "Doctor", "(select Name from G_B_Worker b where b.WorkerID=t.Doctor and b.HospitalID=t.HospitalID) as DoctorName",
                "PhoneticCode", "WangCode", "HospitalID" };
            return ToDataSet(DBSelect.SeletDataTable(tables, fields, conditions, "TempletNo", true));
        }

        /// <summary>
        /// 就诊模板的组套明细（条件不带别名），按组套序号排列
        /// </summary>
        public static DataSet GetData_FromDetail_ForTemplet(ArrayList conditions)
        {
            string[] tables = { "oDoct_Visit_Templet_Detail" };
            string[] fields = { "TempletNo", "TSNo", "TSClass", "STSClass", "TSTempletNo", "TempletName" };
            return ToDataSet(DBSelect.SeletDataTable(tables, fields, conditions, "TSNo", true));
        }

        #endregion

        #region 就诊模板保存

        /// <summary>
        /// 新增就诊模板：master 为 “模板名称|诊断编码|拼音码|五笔码”，
        /// detail 为以 ^ 分隔的组套行 “组套序号|类别名称|类别代码|组套模板号|组套名称”，
        /// Act 为使用范围（Person 个人、Dept 科室、ALL 全院）
        /// </summary>
        public static bool InsertInto_Visit_Templet(string tmpNo, string hID, string master, string Dept, string Doctor, string detail, string Act)
        {
            string[] m = ParseMaster(tmpNo, master);
            string[] scope = Scope(Act, Dept, Doctor);
            if (BLL.ExitOrNot(new string[] { "oDoct_Visit_Templet" }, KeyWhere(tmpNo, hID)))
                throw new Exception("模板编号已存在，请刷新后重新添加！$oDoct_Visit_Templet TempletNo=" + tmpNo + " HospitalID=" + hID);
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            sql.Append("insert into oDoct_Visit_Templet (HospitalID,TempletNo,TempletName,DiagCode,DeptCode,Doctor,PhoneticCode,WangCode) values (")
                .Append(V(hID)).Append(",").Append(V(tmpNo)).Append(",").Append(V(m[0])).Append(",").Append(V(m[1])).Append(",")
                .Append(V(scope[0])).Append(",").Append(V(scope[1])).Append(",").Append(V(m[2])).Append(",").Append(V(m[3])).Append(") ");
            AppendDetail(sql, tmpNo, hID, detail);
            sql.Append("commit tran");
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        /// <summary>
        /// 更新就诊模板主表并以 detail 替换其组套明细（detail 为 null 时明细不变）；模板不存在时返回 false
        /// </summary>
        public static bool Update_Visit_MasterAndDetail(string tmpNo, string hID, string master, string Dept, string Doctor, string Act, string detail)
        {
            string[] m = ParseMaster(tmpNo, master);
            string[] scope = Scope(Act, Dept, Doctor);
            ArrayList key = KeyWhere(tmpNo, hID);
            if (!BLL.ExitOrNot(new string[] { "oDoct_Visit_Templet" }, key))
                return false;
            StringBuilder sql = new StringBuilder("set xact_abort on begin tran ");
            sql.Append("update oDoct_Visit_Templet set TempletName=").Append(V(m[0])).Append(",DiagCode=").Append(V(m[1]))
                .Append(",DeptCode=").Append(V(scope[0])).Append(",Doctor=").Append(V(scope[1]))
                .Append(",PhoneticCode=").Append(V(m[2])).Append(",WangCode=").Append(V(m[3])).Append(DataOper.Where(key));
            if (detail != null)
            {
                sql.Append("delete from oDoct_Visit_Templet_Detail").Append(DataOper.Where(key));
                AppendDetail(sql, tmpNo, hID, detail);
            }
            sql.Append("commit tran");
            return CBase.myExecuteNonQuery(sql.ToString()) > 0;
        }

        /// <summary>
        /// 删除就诊模板主表及其组套明细；模板不存在时返回 false
        /// </summary>
        public static bool Delete_Visit_MasterAndDetail(string tmpNo, string hID)
        {
            ArrayList key = KeyWhere(tmpNo, hID);
            if (!BLL.ExitOrNot(new string[] { "oDoct_Visit_Templet" }, key))
                return false;
            string sql = "set xact_abort on begin tran delete from oDoct_Visit_Templet_Detail" + DataOper.Where(key)
                + "delete from oDoct_Visit_Templet" + DataOper.Where(key) + "commit tran";
            return CBase.myExecuteNonQuery(sql) > 0;
        }

        #endregion

        #region 组套候选（药品、诊疗项目、病历、诊断）

        /// <summary>
        /// 药品模板（Doct_Drug_Templet）：TempletNo、TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromDrug(ArrayList conditions)
        {
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "Doct_Drug_Templet" }, new string[] { "TempletNo", "TempletName" }, conditions, "TempletNo", true));
        }

        /// <summary>
        /// 诊疗项目模板（Doct_Clinic_Templet）：TempletNo、TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromClinic(ArrayList conditions)
        {
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "Doct_Clinic_Templet" }, new string[] { "TempletNo", "TempletName" }, conditions, "TempletNo", true));
        }

        /// <summary>
        /// 病历文件（MR_File_Index，条件以 SerialNo 指定）：流水号作 TempletNo，文件名作 TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromMRFileIndex(ArrayList conditions)
        {
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "MR_File_Index" }, new string[] { "SerialNo as TempletNo", "FileName as TempletName" }, conditions, "SerialNo", true));
        }

        /// <summary>
        /// 诊断模板（oDoct_Diag_Templet）：TempletNo、模板名称 TempletText 作 TempletName
        /// </summary>
        public static DataSet GetData_ZCTempletMX_FromDiag(ArrayList conditions)
        {
            return ToDataSet(DBSelect.SeletDataTable(new string[] { "oDoct_Diag_Templet" }, new string[] { "TempletNo", "TempletText as TempletName" }, conditions, "TempletNo", true));
        }

        #endregion

        #region 私有方法

        private static DataSet ToDataSet(DataTable dt)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(dt);
            return ds;
        }

        private static string V(string value)
        {
            return DataOper.SqlValue(value ?? "");
        }

        private static ArrayList KeyWhere(string tmpNo, string hID)
        {
            ArrayList al = new ArrayList();
            al.Add("TempletNo=" + V(tmpNo));
            al.Add("HospitalID=" + V(hID));
            return al;
        }

        /// <summary>
        /// 主表串 “模板名称|诊断编码|拼音码|五笔码”，模板名称不能为空
        /// </summary>
        private static string[] ParseMaster(string tmpNo, string master)
        {
            if (string.IsNullOrEmpty(tmpNo))
                throw new Exception("模板编号不能为空！$TempletNo 为空");
            string[] m = (master ?? "").Split('|');
            Array.Resize(ref m, Math.Max(m.Length, 4));
            for (int i = 0; i < m.Length; i++) m[i] = (m[i] ?? "").Trim();
            if (m[0] == "")
                throw new Exception("模板名称不能为空！$oDoc_templet_Master=" + master);
            return m;
        }

        /// <summary>
        /// 使用范围 → {DeptCode, Doctor}：个人模板只记医生，科室模板只记科室，全院模板皆空
        /// </summary>
        private static string[] Scope(string Act, string Dept, string Doctor)
        {
            switch (Act)
            {
                case "Person":
                    if (string.IsNullOrEmpty(Doctor)) throw new Exception("个人模板须指定医生！$Doctor 为空");
                    return new string[] { "", Doctor };
                case "Dept":
                    if (string.IsNullOrEmpty(Dept)) throw new Exception("科室模板须指定科室！$Dept 为空");
                    return new string[] { Dept, "" };
                case "ALL":
                    return new string[] { "", "" };
                default:
                    throw new Exception("请选择模板的使用范围（个人、科室或全院）！$AddAct=" + Act);
            }
        }

        /// <summary>
        /// 组套明细行（以 ^ 分隔，每行 “组套序号|类别名称|类别代码|组套模板号|组套名称”）的插入语句
        /// </summary>
        private static void AppendDetail(StringBuilder sql, string tmpNo, string hID, string detail)
        {
            foreach (string row in (detail ?? "").Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = row.Split('|');
                int tsNo;
                if (f.Length != 5 || !int.TryParse(f[0].Trim(), out tsNo) || f[2].Trim() == "" || f[3].Trim() == "")
                    throw new Exception("组套明细数据不正确！$data 行：" + row);
                sql.Append("insert into oDoct_Visit_Templet_Detail (HospitalID,TempletNo,TSNo,TSClass,STSClass,TSTempletNo,TempletName) values (")
                    .Append(V(hID)).Append(",").Append(V(tmpNo)).Append(",").Append(tsNo).Append(",").Append(V(f[1].Trim())).Append(",")
                    .Append(V(f[2].Trim())).Append(",").Append(V(f[3].Trim())).Append(",").Append(V(f[4].Trim())).Append(") ");
            }
        }

        #endregion
    }
}
