using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;

namespace BLL.oDoct
{
    /// <summary>
    /// 门诊医生站接诊与就诊费用：接诊、取消接诊、结束就诊、预交金扣款、直接就诊登记
    /// 挂号状态 RegistStatus：1 候诊，4 就诊中，6 就诊结束；分诊队列 VisitFlag：1 候诊，2 就诊中，3 已就诊
    /// </summary>
    public class oDoct_Fee
    {
        private static string Q(string s)
        {
            return (s ?? "").Trim().Replace("'", "''");
        }

        private static string VisitKey(string VisitNo, string HospitalID)
        {
            return " where VisitNo='" + Q(VisitNo) + "' and HospitalID='" + Q(HospitalID) + "'";
        }

        /// <summary>
        /// 就诊记录（无则抛出）
        /// </summary>
        private static DataRow GetVisit(string VisitNo, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select VisitNo,PatientID,RegistStatus,Doctor from Regist_Visit" + VisitKey(VisitNo, HospitalID));
            if (dt.Rows.Count == 0)
                throw new Exception("没有该就诊记录！$VisitNo=" + VisitNo + " HospitalID=" + HospitalID);
            return dt.Rows[0];
        }

        /// <summary>
        /// 接诊：就诊记录置为就诊中，记下接诊医生与开始时间；分诊接诊时队列置为就诊中
        /// </summary>
        public static void SetPatientState(string VisitNo, string WorkerID, string HospitalID, string EntranceFlag)
        {
            DataRow dr = GetVisit(VisitNo, HospitalID);
            string status = dr["RegistStatus"].ToString().Trim();
            string doctor = dr["Doctor"].ToString().Trim();
            if (status == "6")
                throw new Exception("该患者已就诊结束，不能接诊！$VisitNo=" + VisitNo + " RegistStatus=6");
            if (status == "4" && doctor != "" && doctor != WorkerID)
                throw new Exception("该患者正在由其他医生就诊！$VisitNo=" + VisitNo + " Doctor=" + doctor);
            StringBuilder sql = new StringBuilder();
            sql.Append("update Regist_Visit set RegistStatus='4',Doctor='" + Q(WorkerID) + "',BeginVisitDate=isnull(BeginVisitDate,getdate())" + VisitKey(VisitNo, HospitalID) + ";");
            if (EntranceFlag == "1")
                sql.Append("update oDisp_Pat_Queue set VisitFlag='2',Doctor='" + Q(WorkerID) + "'" + VisitKey(VisitNo, HospitalID) + ";");
            DAL.CBase.myExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// 取消接诊：已开医嘱或已结束的就诊不能取消；就诊记录回到候诊
        /// </summary>
        public static void CancelVisit(string VisitNo, string EntranceFlag, string HospitalID)
        {
            DataRow dr = GetVisit(VisitNo, HospitalID);
            if (dr["RegistStatus"].ToString().Trim() == "6")
                throw new Exception("该患者已就诊结束，不能取消接诊！$VisitNo=" + VisitNo);
            DataTable dt = DAL.CBase.myDataTable("select count(*) from oDoct_Order" + VisitKey(VisitNo, HospitalID));
            if (Convert.ToInt32(dt.Rows[0][0]) > 0)
                throw new Exception("该患者已开医嘱，不能取消接诊！$VisitNo=" + VisitNo);
            StringBuilder sql = new StringBuilder();
            sql.Append("update Regist_Visit set RegistStatus='1',Doctor=null,BeginVisitDate=null" + VisitKey(VisitNo, HospitalID) + ";");
            if (EntranceFlag == "1")
                sql.Append("update oDisp_Pat_Queue set VisitFlag='1'" + VisitKey(VisitNo, HospitalID) + ";");
            DAL.CBase.myExecuteNonQuery(sql.ToString());
        }

        /// <summary>
        /// 结束就诊（现金）：PrePayFlag 为 1 时以预交金扣本次未收费的费用；返回 "1"
        /// </summary>
        public static string FinishVisit(string VisitNo, string PatientID, string Now, string WorkerID, string DeptID, string EntrFlag, string HospitalID, string PrePayFlag, string BeginVisitDate)
        {
            string sql = PrePayFlag == "1" ? DeductSQL(VisitNo, PatientID, HospitalID) : "";
            DAL.CBase.myExecuteNonQuery(sql + FinishSQL(VisitNo, Now, WorkerID, DeptID, EntrFlag, HospitalID, BeginVisitDate));
            return "1";
        }

        /// <summary>
        /// 保存卡（预交金）患者的费用：以预交金扣本次未收费的费用，不结束就诊；返回扣款后的余额
        /// </summary>
        public static string SaveFee_Card(string VisitNo, string PatientID, string Now, string WorkerID, string DeptID, string EntrFlag, string HospitalID, string PrePayFlag, string BeginVisitDate)
        {
            GetVisit(VisitNo, HospitalID);
            DAL.CBase.myExecuteNonQuery(DeductSQL(VisitNo, PatientID, HospitalID));
            return GetPrePay(PatientID, HospitalID);
        }

        /// <summary>
        /// 结束卡（预交金）患者的就诊：扣本次未收费的费用并结束就诊；返回扣款后的余额
        /// </summary>
        public static string FinishVisit_Card(string VisitNo, string PatientID, string Now, string WorkerID, string DeptID, string EntrFlag, string HospitalID, string PrePayFlag, string BeginVisitDate)
        {
            DAL.CBase.myExecuteNonQuery(DeductSQL(VisitNo, PatientID, HospitalID) + FinishSQL(VisitNo, Now, WorkerID, DeptID, EntrFlag, HospitalID, BeginVisitDate));
            return GetPrePay(PatientID, HospitalID);
        }

        /// <summary>
        /// 结束就诊的语句
        /// </summary>
        private static string FinishSQL(string VisitNo, string Now, string WorkerID, string DeptID, string EntrFlag, string HospitalID, string BeginVisitDate)
        {
            DataRow dr = GetVisit(VisitNo, HospitalID);
            if (dr["RegistStatus"].ToString().Trim() == "6")
                throw new Exception("该患者已就诊结束！$VisitNo=" + VisitNo);
            string begin = string.IsNullOrEmpty(BeginVisitDate) || BeginVisitDate.Trim() == "" ? "isnull(BeginVisitDate,'" + Q(Now) + "')" : "'" + Q(BeginVisitDate) + "'";
            string sql = "update Regist_Visit set RegistStatus='6',Doctor='" + Q(WorkerID) + "',Dept='" + Q(DeptID) + "',BeginVisitDate=" + begin
                + ",EndVisitDate='" + Q(Now) + "'" + VisitKey(VisitNo, HospitalID) + ";";
            if (EntrFlag == "1")
                sql += "update oDisp_Pat_Queue set VisitFlag='3'" + VisitKey(VisitNo, HospitalID) + ";";
            return sql;
        }

        /// <summary>
        /// 预交金扣款的语句：本次就诊未收费（FeeFlag 非 1）的费用从预交金余额中扣除，费用置为已收费；余额不足时抛出
        /// </summary>
        private static string DeductSQL(string VisitNo, string PatientID, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select isnull(sum(Fee),0) from oDoct_Fee_Detail" + VisitKey(VisitNo, HospitalID) + " and isnull(FeeFlag,'0')<>'1'");
            decimal fee = Convert.ToDecimal(dt.Rows[0][0]);
            if (fee == 0)
                return "";
            decimal balance = Convert.ToDecimal(GetPrePay(PatientID, HospitalID), CultureInfo.InvariantCulture);
            if (balance < fee)
                throw new Exception("预交金余额不足！余额" + balance.ToString("0.00") + "，本次费用" + fee.ToString("0.00") + "$VisitNo=" + VisitNo + " PatientID=" + PatientID);
            return "update Pat_PrePay set Balance=Balance-" + fee.ToString(CultureInfo.InvariantCulture) + " where PatientID='" + Q(PatientID) + "' and HospitalID='" + Q(HospitalID) + "';"
                + "update oDoct_Fee_Detail set FeeFlag='1'" + VisitKey(VisitNo, HospitalID) + " and isnull(FeeFlag,'0')<>'1';";
        }

        /// <summary>
        /// 预交金余额（无账户时为 0.00）
        /// </summary>
        public static string GetPrePay(string PatientID, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select Balance from Pat_PrePay where PatientID='" + Q(PatientID) + "' and HospitalID='" + Q(HospitalID) + "'");
            decimal balance = dt.Rows.Count == 0 ? 0 : Convert.ToDecimal(dt.Rows[0][0]);
            return balance.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 直接就诊登记：str 为 "病人ID|姓名|性别|年龄"（病人ID 为空时新建患者）；建挂号就诊记录（今日、候诊），返回就诊号
        /// </summary>
        public static string SetoDoctVisit(string str, string RegistID, string FeeType, string WorkerID, string DeptID, string HospitalID, string Birthday, string Nation, string Address)
        {
            string[] p = (str ?? "").Split('|');
            if (p.Length < 4 || p[1].Trim() == "")
                throw new Exception("请输入患者姓名！$SetoDoctVisit: str=" + str);
            if (string.IsNullOrEmpty(RegistID) || RegistID.Trim() == "")
                throw new Exception("请选择号别！$SetoDoctVisit: RegistID 为空");
            string stamp = DateTime.Now.ToString("yyMMddHHmmssfff");
            string patientID = p[0].Trim();
            string birthday = string.IsNullOrEmpty(Birthday) || Birthday.Trim() == "" ? "null" : "'" + Q(Birthday) + "'";
            StringBuilder sql = new StringBuilder();
            if (patientID == "")
            {
                patientID = "P" + stamp;
                sql.Append("insert into Pat_Master_Info (HospitalID,PatientID,Name,Sex,Birthday,Nation,Address,FeeType) values ('" + Q(HospitalID) + "','" + patientID + "','"
                    + Q(p[1]) + "','" + Q(p[2]) + "'," + birthday + ",'" + Q(Nation) + "','" + Q(Address) + "','" + Q(FeeType) + "');");
            }
            string visitNo = "Z" + stamp;
            sql.Append("insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,Birthday,NationName,Address,FeeType,RegistID,RegistType,RegistDate,VisitDate,Dept,Doctor,RegistStatus,FirstVisitFlag,EmergencyFlag,SerialNo)"
                + " select '" + Q(HospitalID) + "','" + visitNo + "','" + Q(patientID) + "','" + Q(p[1]) + "','" + Q(p[2]) + "','" + Q(p[3]) + "'," + birthday + ",'" + Q(Nation) + "','" + Q(Address) + "','"
                + Q(FeeType) + "','" + Q(RegistID) + "',N'直接就诊',getdate(),getdate(),'" + Q(DeptID) + "','" + Q(WorkerID) + "','1','1','0',"
                + "isnull(max(SerialNo),0)+1 from Regist_Visit where HospitalID='" + Q(HospitalID) + "' and datediff(day,VisitDate,getdate())=0;");
            DAL.CBase.myExecuteNonQuery(sql.ToString());
            return visitNo;
        }
    }
}
