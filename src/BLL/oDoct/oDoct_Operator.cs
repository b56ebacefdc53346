/*
 * Serves doctor-station lookups for dictionaries, schedules and consultation rooms, and builds SQL
 * text for the patient queues. Most schedule queries start from Where, which always filters by
 * hospital and adds a doctor or department filter only when one is given. They then append their
 * own date, time-slice or flag conditions and run through Select, which names the result table.
 * The three queue methods fill the four placeholders of QueueFields, wrap the result with
 * QueueSQL, and return SQL text without running it. GetPatInfo, PatFields and PatRow must stay in
 * step, because PatRow joins columns by position.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站操作：字典（剂量单位、频次、默认时间）、医保费别、JSON
    /// </summary>
    public class oDoct_Operator
    {
        /// <summary>
        /// 号别输入提示：号别或号别名称以 prefix 开头的前 count 个本院号别（RegistID）
        /// </summary>
        public static DataTable GetRegistIDList(string prefix, int count, string HospitalID)
        {
            return DBSelect.GetCompletionList("Regist_ID_Dict", new string[] { "RegistID" }, new string[] { "RegistID", "RegistName" }, prefix, count, HospitalID);
        }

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
            // A null NormUnit falls back to the dosage unit itself and a null Coefficient to 1, so
            // a unit without conversion data maps to itself one to one.
            return DAL.CBase.myDataTable("select DosageUnit,isnull(NormUnit,DosageUnit) as NormUnit,isnull(Coefficient,1) as Coefficient from Order_Dosage_Unit order by DosageUnit");
        }

        /// <summary>
        /// 医嘱频次字典：FreqID, FreqCounter, FreqInterval, FreqIntervalUnit
        /// </summary>
        public static DataTable GetOrder_Frequency()
        {
            // Sorted by FreqCounter and then FreqID, unlike oDoct_Main.GetOrder_Frequency, which
            // sorts by FreqID only; code that depends on row order gets different sequences from
            // the two.
            return DAL.CBase.myDataTable("select FreqID,FreqCounter,FreqInterval,FreqIntervalUnit from Order_Frequency order by FreqCounter,FreqID");
        }

        /// <summary>
        /// 医嘱默认执行时间：DefaultTime, FreqID, Administration
        /// </summary>
        public static DataTable GetOrderDefaultTime()
        {
            // Ordering by FreqID and then DefaultTime keeps each frequency's times adjacent and
            // ascending.
            return DAL.CBase.myDataTable("select DefaultTime,FreqID,Administration from Order_Default_Time order by FreqID,DefaultTime");
        }

        /// <summary>
        /// 医保费别：各医保类型对应的费别，以逗号连成一串（调用者以 Contains 判断）
        /// </summary>
        public static string GetInsuranceFeeType(string HospitalID)
        {
            // HospitalID is quoted inline; a null value makes Replace throw
            // NullReferenceException.
            DataTable dt = DAL.CBase.myDataTable("select FeeType from G_S_InsuranceType where HospitalID='" + HospitalID.Replace("'", "''") + "' order by InsuranceType");
            ArrayList al = new ArrayList();
            foreach (DataRow dr in dt.Rows)
                al.Add(dr["FeeType"].ToString().Trim());
            // Returns an empty string when the hospital has no insurance types. Values keep
            // InsuranceType order, and duplicates are not removed.
            return string.Join(",", (string[])al.ToArray(typeof(string)));
        }
        /// <summary>
        /// 查询并给结果表命名（表名作 JSON/XML 的根）
        /// </summary>
        private static DataTable Select(string tableName, string[] tables, string[] fields, ArrayList where, string orderBy)
        {
            DataTable dt = DBSelect.SeletDataTable(tables, fields, where, orderBy, true);
            dt.TableName = tableName;
            return dt;
        }

        /// <summary>
        /// doctorColumn goes into the SQL unchanged and is used only when doctorID is non-blank,
        /// which is why GetTimeSclice can pass null for both. Department callers pass "Dept" and a
        /// department ID through these doctor-named parameters.
        /// </summary>
        private static ArrayList Where(string hospitalID, string doctorColumn, string doctorID)
        {
            ArrayList al = new ArrayList();
            // The hospital filter is always added, even for an empty ID. Values are escaped and
            // then trimmed, so surrounding spaces in the input do not reach the SQL.
            al.Add("HospitalID='" + DAL.DataOper.SqlText(hospitalID).Trim() + "'");
            // 医生为空时不限医生
            if (!string.IsNullOrEmpty(doctorID) && doctorID.Trim() != "")
                al.Add(doctorColumn + "='" + DAL.DataOper.SqlText(doctorID).Trim() + "'");
            return al;
        }
        /// <summary>
        /// 出诊时段字典（TimeName）
        /// </summary>
        public static DataTable GetTimeSclice(string HospitalID)
        {
            // Filters by hospital only and sorts by SortNo, which is returned alongside TimeName.
            return Select("TimeSlice", new string[] { "G_B_Time_Slice" }, new string[] { "TimeName", "SortNo" }, Where(HospitalID, null, null), "SortNo");
        }

        /// <summary>
        /// 分诊给医生的号别（RegistID）
        /// </summary>
        public static DataTable GetRegistIDByDisp(string DoctorID, string HospitalID)
        {
            // distinct collapses repeated numbers across stations and time slices; with a blank
            // doctor ID the list covers the whole hospital.
            return Select("RegistID", new string[] { "oDisp_Doctor_Station" }, new string[] { "distinct RegistID" }, Where(HospitalID, "Doctor", DoctorID), "RegistID");
        }

        /// <summary>
        /// 医生的看诊诊室（Station）
        /// </summary>
        public static DataTable GetRegistStationByDisp(string DoctorID, string HospitalID)
        {
            return Select("Station", new string[] { "oDisp_Doctor_Station" }, new string[] { "distinct Station" }, Where(HospitalID, "Doctor", DoctorID), "Station");
        }

        /// <summary>
        /// 医生在某出诊时段的诊室与号别（Station, RegistID）
        /// </summary>
        public static DataTable GetRegistStation(string TimeSlice, string WorkerID, string HospitalID)
        {
            // A blank time slice is rejected instead of being left unfiltered, and the exception
            // text puts the worker ID after a $.
            if (string.IsNullOrEmpty(TimeSlice) || TimeSlice.Trim() == "")
                throw new Exception("请选择出诊时段！$GetRegistStation: TimeSlice 为空，WorkerID=" + WorkerID);
            ArrayList al = Where(HospitalID, "Doctor", WorkerID);
            al.Add("TimeSlice='" + DAL.DataOper.SqlText(TimeSlice).Trim() + "'");
            return Select("RegistStation", new string[] { "oDisp_Doctor_Station" }, new string[] { "Station", "RegistID" }, al, "Station");
        }
        /// <summary>
        /// 医生某日（yyyyMMdd）排班的号别
        /// </summary>
        public static DataTable GetRegistIDByRegistScheDoc(string RegistDate, string DoctorID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Doctor", DoctorID);
            // datediff by day compares calendar days, so schedule rows match whatever time part
            // RegistDate holds; SQL Server converts the date string.
            al.Add("datediff(day,RegistDate,'" + DAL.DataOper.SqlText(RegistDate).Trim() + "')=0");
            return Select("RegistID", new string[] { "Regist_Sche_Doctor" }, new string[] { "distinct RegistID" }, al, "RegistID");
        }

        /// <summary>
        /// 医生某日（yyyyMMdd）排班的出诊时段
        /// </summary>
        public static DataTable GetTimeSliceByRegistScheDoc(string RegistDate, string DoctorID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Doctor", DoctorID);
            al.Add("datediff(day,RegistDate,'" + DAL.DataOper.SqlText(RegistDate).Trim() + "')=0");
            return Select("TimeSlice", new string[] { "Regist_Sche_Doctor" }, new string[] { "distinct TimeSlice" }, al, "TimeSlice");
        }

        /// <summary>
        /// 医生在一段时间内排班的号源：号别、日期、时段、班次
        /// </summary>
        public static DataTable GetRegistIDByRegistScheDoc_New(string TimeStart, string TimeEnd, string DoctorID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Doctor", DoctorID);
            // An empty start or end leaves that side open. The start is a plain >= comparison,
            // while the end uses datediff, so every time on the end day is included.
            if (!string.IsNullOrEmpty(TimeStart) && TimeStart.Trim() != "")
                al.Add("RegistDate>='" + DAL.DataOper.SqlText(TimeStart).Trim() + "'");
            if (!string.IsNullOrEmpty(TimeEnd) && TimeEnd.Trim() != "")
                al.Add("datediff(day,RegistDate,'" + DAL.DataOper.SqlText(TimeEnd).Trim() + "')>=0");
            // RegistDate comes back as yyyy-MM-dd text, rows are ordered by it, and without
            // distinct each schedule entry is its own row.
            return Select("RegistID", new string[] { "Regist_Sche_Doctor" },
                new string[] { "RegistID", "convert(varchar(10),RegistDate,120) as RegistDate", "TimeSlice", "ClassCode" }, al, "RegistDate");
        }

        /// <summary>
        /// 医生排班的出诊时段（班次、日期为空时不限）
        /// </summary>
        public static DataTable GetTimeSliceByRegistScheDoc_New(string ClassCode, string ResDate, string DoctorID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Doctor", DoctorID);
            // Class code and date each filter only when non-blank, so with both empty the result
            // lists every time slice the doctor is scheduled for on any day.
            if (!string.IsNullOrEmpty(ClassCode) && ClassCode.Trim() != "")
                al.Add("ClassCode='" + DAL.DataOper.SqlText(ClassCode).Trim() + "'");
            if (!string.IsNullOrEmpty(ResDate) && ResDate.Trim() != "")
                al.Add("datediff(day,RegistDate,'" + DAL.DataOper.SqlText(ResDate).Trim() + "')=0");
            return Select("TimeSlice", new string[] { "Regist_Sche_Doctor" }, new string[] { "distinct TimeSlice" }, al, "TimeSlice");
        }

        /// <summary>
        /// 科室周排班（Day 为英文星期名）的号别
        /// </summary>
        public static DataTable GetRegistIDByRegist(string Day, string DeptID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Dept", DeptID);
            // Day is matched against WeekDay as a plain string, so it must be spelled the way
            // WeekDay is stored.
            al.Add("WeekDay='" + DAL.DataOper.SqlText(Day).Trim() + "'");
            return Select("RegistID", new string[] { "Regist_Sche_Dept" }, new string[] { "distinct RegistID" }, al, "RegistID");
        }

        /// <summary>
        /// 科室周排班（Day 为英文星期名）的出诊时段
        /// </summary>
        public static DataTable GetTimeSliceByRegist(string Day, string DeptID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Dept", DeptID);
            al.Add("WeekDay='" + DAL.DataOper.SqlText(Day).Trim() + "'");
            return Select("TimeSlice", new string[] { "Regist_Sche_Dept" }, new string[] { "distinct TimeSlice" }, al, "TimeSlice");
        }

        /// <summary>
        /// 科室可直接就诊的号别（科室为空时为全院）
        /// </summary>
        public static DataTable GetRegistByDirect(string DeptID, string HospitalID)
        {
            ArrayList al = Where(HospitalID, "Dept", DeptID);
            // Only numbers with DirectFlag '1' are listed, and a blank DeptID drops the department
            // filter through Where.
            al.Add("DirectFlag='1'");
            return Select("RegistID", new string[] { "Regist_ID_Dict" }, new string[] { "RegistID", "RegistName" }, al, "RegistID");
        }
        /// <summary>
        /// Shared queue columns: {0} is the queue number; {1} is the priority flag, where null or
        /// '0' reads 普通 and anything else 优先; {2} is the status expression; {3} is the required
        /// date. The other columns come from Regist_Visit and G_B_Worker, so every from clause used
        /// with this template must include both tables.
        /// </summary>
        private const string QueueFields = "{0} as QueueNo,case when isnull({1},'0')='0' then '普通' else '优先' end as PriorityName,"
            + "Regist_Visit.PatientID,Regist_Visit.PatientName,Regist_Visit.Sex,Regist_Visit.Age,Regist_Visit.FeeType,Regist_Visit.RegistID,"
            + "Regist_Visit.RegistDate,{2} as VisitStatus,G_B_Worker.Name as DoctorName,Regist_Visit.VisitNo,Regist_Visit.RegistStatus,{3} as RequiredDate";

        private static string QueueSQL(string fields, string from, ArrayList where)
        {
            // Wrapping the field query as derived table q lets appended clauses refer to its
            // aliases, such as QueueNo and VisitStatus.
            return "select tempRowNumber,* from (select " + fields + " from " + from + DAL.DataOper.Where(where) + ") as q ";
        }

        /// <summary>
        /// 分诊候诊队列（oDisp_Pat_Queue）的查询语句
        /// </summary>
        public static string GetDispPatientSQL(ArrayList where)
        {
            // Queue number and priority come from oDisp_Pat_Queue, and VisitFlag 1, 2 and 3 map to
            // three statuses while any other value shows an empty status. Conditions in where need
            // table prefixes, because the joined tables share names such as HospitalID and
            // VisitNo.
            string fields = string.Format(QueueFields, "oDisp_Pat_Queue.QueueNo", "oDisp_Pat_Queue.PriorityFlag",
                "case oDisp_Pat_Queue.VisitFlag when '1' then '候诊' when '2' then '就诊中' when '3' then '已就诊' else '' end", "Regist_Visit.RegistDate");
            return QueueSQL(fields, "oDisp_Pat_Queue inner join Regist_Visit on oDisp_Pat_Queue.VisitNo=Regist_Visit.VisitNo and oDisp_Pat_Queue.HospitalID=Regist_Visit.HospitalID"
                + " left join G_B_Worker on oDisp_Pat_Queue.Doctor=G_B_Worker.WorkerID and oDisp_Pat_Queue.HospitalID=G_B_Worker.HospitalID", where);
        }

        /// <summary>
        /// RegistStatus codes 1, 4 and 6 map to three display statuses; any other code shows an
        /// empty status.
        /// </summary>
        private const string RegistStatusName = "case Regist_Visit.RegistStatus when '1' then '候诊' when '4' then '就诊中' when '6' then '已就诊' else '' end";

        /// <summary>
        /// 挂号（直接就诊、转诊）队列（Regist_Visit）的查询语句
        /// </summary>
        public static string GetRegistPatientSQL(ArrayList where)
        {
            // Priority comes from the patient's fee type through a left join, so a fee type with
            // no G_B_Fee_Type row counts as ordinary; the queue number is the visit's SerialNo.
            string fields = string.Format(QueueFields, "Regist_Visit.SerialNo", "G_B_Fee_Type.PriorityFlag", RegistStatusName, "Regist_Visit.RegistDate");
            return QueueSQL(fields, "Regist_Visit left join G_B_Fee_Type on Regist_Visit.FeeType=G_B_Fee_Type.FeeType and Regist_Visit.HospitalID=G_B_Fee_Type.HospitalID"
                + " left join G_B_Worker on Regist_Visit.Doctor=G_B_Worker.WorkerID and Regist_Visit.HospitalID=G_B_Worker.HospitalID", where);
        }

        /// <summary>
        /// 会诊队列（oDoct_Consultation）的查询语句
        /// </summary>
        public static string GetConsultationPatientSQL(ArrayList where)
        {
            // ConsultFlag '1' reads 已会诊, and every other value, null included, reads 待会诊. The
            // doctor name is that of the applying doctor, and RequiredDate comes from the
            // consultation rather than the registration.
            string fields = string.Format(QueueFields, "oDoct_Consultation.SerialNo", "G_B_Fee_Type.PriorityFlag",
                "case oDoct_Consultation.ConsultFlag when '1' then '已会诊' else '待会诊' end", "oDoct_Consultation.RequiredDate");
            return QueueSQL(fields, "oDoct_Consultation inner join Regist_Visit on oDoct_Consultation.VisitNo=Regist_Visit.VisitNo and oDoct_Consultation.HospitalID=Regist_Visit.HospitalID"
                + " left join G_B_Fee_Type on Regist_Visit.FeeType=G_B_Fee_Type.FeeType and Regist_Visit.HospitalID=G_B_Fee_Type.HospitalID"
                + " left join G_B_Worker on oDoct_Consultation.ApplyDoctor=G_B_Worker.WorkerID and oDoct_Consultation.HospitalID=G_B_Worker.HospitalID", where);
        }

        /// <summary>
        /// 患者信息：病人ID|姓名|性别|出生日期|费别|民族|住址|卡号（无此患者时抛出）
        /// </summary>
        public static string GetPatInfo(string PatientID, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + DAL.DataOper.SqlText(HospitalID).Trim() + "'");
            al.Add("PatientID='" + DAL.DataOper.SqlText(PatientID).Trim() + "'");
            // No ordering is given, so if several rows match, the first one the database returns
            // is used.
            DataTable dt = DBSelect.SeletDataTable(new string[] { "Pat_Master_Info" }, PatFields, al, "", true);
            // A missing patient throws instead of returning an empty string, and the detail after
            // $ names the patient ID.
            if (dt.Rows.Count == 0)
                throw new Exception("没有该患者的信息！$GetPatInfo: PatientID=" + PatientID);
            return PatRow(dt.Rows[0]);
        }

        /// <summary>
        /// 患者信息的列（与 PatRow 对应）
        /// </summary>
        public static readonly string[] PatFields = { "PatientID", "Name", "Sex", "convert(varchar(10),Birthday,120) as Birthday", "FeeType", "Nation", "Address", "CardNo" };

        /// <summary>
        /// 患者信息行 → 以 | 分隔的文本
        /// </summary>
        public static string PatRow(DataRow dr)
        {
            // Columns are joined in table order, so the text follows PatFields when the table came
            // from that list. Each value is trimmed and DBNull becomes an empty string, which
            // keeps eight fields even when data is missing.
            string[] values = new string[dr.Table.Columns.Count];
            for (int i = 0; i < values.Length; i++)
                values[i] = dr[i].ToString().Trim();
            return string.Join("|", values);
        }
    }
}
