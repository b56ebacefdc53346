/*
 * Reads doctor-station dictionaries and visit data and reshapes some of it for callers. Plain
 * lookups return DataTables. GetPriceParam turns a pipe-separated list of order items into a
 * pipe-separated price breakdown. GetVisitSymptomInfo adds merged symptom, diagnosis and order
 * text to a list of visits. Filters are ArrayLists of SQL condition strings, with quoted values
 * passed through DataOper.SqlText, then joined by DataOper.Where or handed to DBSelect.
 * GetPriceParam calls FeeRatio once per call and GetDeptName and Num per price row, while
 * GetVisitSymptomInfo runs Gather once per detail table and matches the results back to visits by
 * VisitNo.
 */
using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.Text;
using System.Web;
using System.Collections.Generic;
using DAL;

namespace BLL.oDoct
{
    /// <summary>
    /// 医生站主要查询：医嘱频次、医嘱类别、价表类别、药品上次开立、诊疗项目的价表明细
    /// </summary>
    public class oDoct_Main
    {
        /// <summary>
        /// 医嘱频次字典（FreqID、每次数、间隔、间隔单位）
        /// </summary>
        public static DataTable GetOrder_Frequency()
        {
            // Rows are sorted by FreqID only, whereas oDoct_Operator.GetOrder_Frequency reads the
            // same columns sorted by FreqCounter first, so the two return different row orders.
            return DAL.CBase.myDataTable("select FreqID,FreqCounter,FreqInterval,FreqIntervalUnit from Order_Frequency order by FreqID");
        }

        /// <summary>
        /// 医嘱（诊疗项目）类别：ClassName, ClassCode, wangCode, phoneticCode
        /// </summary>
        public static DataTable GetClinicClass(ArrayList where)
        {
            // Null WangCode and PhoneticCode come back as empty strings under the lowercase-first
            // aliases wangCode and phoneticCode, so callers must read those alias names.
            return DBSelect.SeletDataTable(new string[] { "G_B_Clinic_Class" },
                new string[] { "ClassName", "ClassCode", "isnull(WangCode,'') as wangCode", "isnull(PhoneticCode,'') as phoneticCode" }, where, "ClassCode", true);
        }

        /// <summary>
        /// 价表类别（本院，医院取自登录会话）：ClassCode, ClassName
        /// </summary>
        public static DataTable GetPriceClass()
        {
            ArrayList al = new ArrayList();
            // The hospital comes from the current HTTP session rather than a parameter, so this
            // works only inside a request whose session holds HospitalID; otherwise ToString on
            // the null result throws NullReferenceException.
            al.Add("HospitalID='" + DAL.DataOper.SqlText(HttpContext.Current.Session["HospitalID"].ToString().Trim()) + "'");
            return DBSelect.SeletDataTable(new string[] { "G_B_Price_Class" }, new string[] { "ClassCode", "ClassName" }, al, "ClassCode", true);
        }

        /// <summary>
        /// 病人此前最近一次开立该药品的就诊日期与用药天数（VisitDate, Duration），不含当前这条医嘱及作废、退费的医嘱
        /// </summary>
        public static DataTable GetDrug_Date_Duration(string PatientID, string DrugClass, string DrugCode, string HospitalID, string BillFlag, string VisitNo, string OrderNo, string OrderSubNo)
        {
            ArrayList al = new ArrayList();
            al.Add("o.PatientID='" + DAL.DataOper.SqlText(PatientID) + "'");
            al.Add("o.OrderClass='" + DAL.DataOper.SqlText(DrugClass) + "'");
            al.Add("o.OrderCode='" + DAL.DataOper.SqlText(DrugCode) + "'");
            al.Add("o.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            // OrderFlag values '5' and '6' are excluded here and also from the order text in
            // GetVisitSymptomInfo.
            al.Add("o.OrderFlag not in ('5','6')");
            // BillFlag filters only when given; null or empty lets any billing state match.
            if (!string.IsNullOrEmpty(BillFlag))
                al.Add("o.BillFlag='" + DAL.DataOper.SqlText(BillFlag) + "'");
            // The current order is excluded only when both OrderNo and OrderSubNo are given. Both
            // go through int.Parse, so non-numeric text throws FormatException before any query
            // runs, while VisitNo may still be empty and is compared as text.
            if (!string.IsNullOrEmpty(OrderNo) && !string.IsNullOrEmpty(OrderSubNo))
                al.Add("not (o.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and o.OrderNo=" + int.Parse(OrderNo) + " and o.OrderSubNo=" + int.Parse(OrderSubNo) + ")");
            // The join to Regist_Visit supplies VisitDate, and top 1 with a descending date yields
            // the latest matching prescription, or an empty table when none exists. Where always
            // ends in a space, so order by can follow directly.
            string sql = "select top 1 r.VisitDate,isnull(o.Duration,0) as Duration from oDoct_Order o inner join Regist_Visit r on o.VisitNo=r.VisitNo and o.HospitalID=r.HospitalID"
                + DAL.DataOper.Where(al) + "order by r.VisitDate desc";
            return DAL.CBase.myDataTable(sql);
        }

        /// <summary>
        /// 诊疗项目的价表明细，按费别计价。
        /// param：医嘱项目串，项目之间以 | 分隔，每项为 "医嘱号,子号,项目类别,项目编码[,规格,单位]"（如 "-1,-1,E,E001"）。
        /// 药品（类别小于 D）直接取价表；其他项目经 Price_VS_Clinic 对照到价表。执行科室为空或 '+' 时取开单科室。
        /// 返回：每条价表项目一行，行之间以 | 分隔，字段以逗号分隔：
        /// 医嘱号,子号,项目类别,项目编码,价表类别,价表编码,名称,规格,单位,单价,数量,金额,应收,执行科室,执行科室名称,发票项目
        /// </summary>
        public static string GetPriceParam(string param, string FeeType, string DeptID, string DeptName, string HospitalID, string flag)
        {
            // The fee-type ratio is read once and applied to every price row of every item.
            decimal ratio = FeeRatio(FeeType, HospitalID);
            StringBuilder sb = new StringBuilder();
            foreach (string item in param.Split('|'))
            {
                // Empty segments, such as after a trailing | or between two | characters, are
                // skipped.
                if (item.Trim() == "") continue;
                string[] f = item.Split(',');
                // Fewer than four fields throws, and the exception text carries the offending item
                // after a $.
                if (f.Length < 4)
                    throw new ApplicationException("医嘱项目格式不正确！$" + item);
                string cls = f[2].Trim(), code = f[3].Trim();
                string sql;
                // The comparison is ordinal against "D": "A" to "C", and also an empty class, sort
                // before it and take the Price_List path, while "E" or any lowercase letter sorts
                // after it and goes through Price_VS_Clinic. For example "-1,-1,E,E001" is priced
                // through its clinic mappings.
                if (string.CompareOrdinal(cls, "D") < 0)
                {
                    sql = "select p.Class,p.Code,p.Name,isnull(p.Specification,'') as Specification,isnull(p.Unit,'') as Unit,isnull(p.Price,0) as Price,1 as Amount,"
                        + "isnull(p.PerformDept,'') as PerformDept,isnull(p.outpInvoiceClass,'') as outpInvoiceClass from Price_List p where p.HospitalID='" + DAL.DataOper.SqlText(HospitalID)
                        + "' and p.Class='" + DAL.DataOper.SqlText(cls) + "' and p.Code='" + DAL.DataOper.SqlText(code) + "'";
                    // Optional fifth and sixth fields narrow the drug to one specification and
                    // unit. Without them every price row of that class and code is returned, and
                    // each one becomes an output row.
                    if (f.Length > 4 && f[4].Trim() != "") sql += " and p.Specification='" + DAL.DataOper.SqlText(f[4].Trim()) + "'";
                    if (f.Length > 5 && f[5].Trim() != "") sql += " and p.Unit='" + DAL.DataOper.SqlText(f[5].Trim()) + "'";
                }
                else
                {
                    // One clinic item can map to several price items, each with its own quantity
                    // from Price_VS_Clinic (1 when null). An item with no mapping yields no output
                    // rows and raises no error.
                    sql = "select p.Class,p.Code,p.Name,isnull(p.Specification,'') as Specification,isnull(p.Unit,'') as Unit,isnull(p.Price,0) as Price,isnull(v.Amount,1) as Amount,"
                        + "isnull(p.PerformDept,'') as PerformDept,isnull(p.outpInvoiceClass,'') as outpInvoiceClass from Price_VS_Clinic v inner join Price_List p on v.PriceClass=p.Class and v.PriceCode=p.Code and v.HospitalID=p.HospitalID"
                        + " where v.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and v.ClinicClass='" + DAL.DataOper.SqlText(cls) + "' and v.ClinicCode='" + DAL.DataOper.SqlText(code) + "'";
                }
                DataTable dt = DAL.CBase.myDataTable(sql + " order by p.Class,p.Code");
                foreach (DataRow dr in dt.Rows)
                {
                    decimal price = Convert.ToDecimal(dr["Price"]), amount = Convert.ToDecimal(dr["Amount"]);
                    // Cost rounds price × quantity to cents, and the charge rounds cost × ratio
                    // again. For price 12.5, quantity 2 and ratio 0.8, cost is 25.00 and fee is
                    // 20.00, written by Num as 25 and 20.
                    decimal cost = Math.Round(price * amount, 2), fee = Math.Round(cost * ratio, 2);
                    string dept = dr["PerformDept"].ToString().Trim(), deptName;
                    // A blank or '+' perform department falls back to the ordering department
                    // passed in. Otherwise the name is looked up per row, with one query each.
                    if (dept == "" || dept == "+")
                    {
                        dept = DeptID;
                        deptName = DeptName;
                    }
                    else
                        deptName = GetDeptName(dept, HospitalID);
                    // Every row ends with |, including the last, so splitting the result on |
                    // leaves an empty final segment; values are written as stored, without
                    // escaping.
                    sb.Append(f[0].Trim()).Append(',').Append(f[1].Trim()).Append(',').Append(cls).Append(',').Append(code).Append(',')
                        .Append(dr["Class"]).Append(',').Append(dr["Code"]).Append(',').Append(dr["Name"]).Append(',').Append(dr["Specification"]).Append(',')
                        .Append(dr["Unit"]).Append(',').Append(Num(price)).Append(',').Append(Num(amount)).Append(',').Append(Num(cost)).Append(',')
                        .Append(Num(fee)).Append(',').Append(dept).Append(',').Append(deptName).Append(',').Append(dr["outpInvoiceClass"]).Append('|');
                }
            }
            // An empty or all-blank param, or items that match no prices, return an empty string.
            return sb.ToString();
        }

        /// <summary>
        /// 费别的计价比例（PriceNumerator/PriceDenominator），无此费别时为 1
        /// </summary>
        private static decimal FeeRatio(string FeeType, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select isnull(PriceNumerator,1) as N,isnull(PriceDenominator,1) as D from G_B_Fee_Type where FeeType='" + DAL.DataOper.SqlText(FeeType) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            // No matching fee type, or a zero denominator, gives ratio 1, so prices pass through
            // unchanged and there is no division by zero. A null numerator or denominator is read
            // as 1.
            if (dt.Rows.Count == 0 || Convert.ToDecimal(dt.Rows[0]["D"]) == 0)
                return 1;
            // For example, numerator 8 and denominator 10 give 0.8.
            return Convert.ToDecimal(dt.Rows[0]["N"]) / Convert.ToDecimal(dt.Rows[0]["D"]);
        }

        private static string GetDeptName(string DeptID, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select DeptName from G_B_Dept where DeptID='" + DAL.DataOper.SqlText(DeptID) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            // An unknown department yields an empty name rather than an error.
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString().Trim() : "";
        }

        private static string Num(decimal d)
        {
            // Writes up to four decimals with no trailing zeros, using invariant culture so the
            // point stays a dot: 25.00 becomes 25, 3.10 becomes 3.1 and 1.23456 becomes 1.2346.
            return d.ToString("0.####", CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// 本院门诊科室（ClinicFlag='7'）：DeptID, DeptName
        /// </summary>
        public static DataTable GetClinicDept(string HospitalID)
        {
            ArrayList al = new ArrayList();
            // Quotes are doubled inline here; a null HospitalID becomes an empty string and
            // matches only rows whose HospitalID is empty.
            al.Add("HospitalID='" + (HospitalID ?? "").Replace("'", "''") + "'");
            al.Add("ClinicFlag='7'");
            return DBSelect.SeletDataTable(new string[] { "G_B_Dept" }, new string[] { "DeptID", "DeptName" }, al, "DeptID", true);
        }

        /// <summary>
        /// 门诊日志：满足条件（针对 Regist_Visit）的每次就诊一行，带患者信息、主诉症状、诊断与处理措施（医嘱，以 br/ 分隔）
        /// </summary>
        public static DataTable GetVisitSymptomInfo(ArrayList al)
        {
            // Left joins keep visits whose patient or hospital row is missing, with those columns
            // null.
            string visits = "Regist_Visit left join Pat_Master_Info pat on pat.PatientID=Regist_Visit.PatientID and pat.HospitalID=Regist_Visit.HospitalID"
                + " left join G_B_Hospital hos on hos.HospitalID=Regist_Visit.HospitalID";
            // Address falls back to the visit's own address, and phone falls back to LMPhone, when
            // the patient master value is null. FirstVisitFlag '1' reads as 初诊, and anything else,
            // null included, as 复诊.
            DataTable dt = DBSelect.SeletDataTable(new string[] { visits }, new string[] {
                "Regist_Visit.VisitNo", "hos.HospitalName as 医院名称", "convert(varchar(16),Regist_Visit.VisitDate,120) as 就诊日期",
                "Regist_Visit.PatientName as 患者姓名", "Regist_Visit.Sex as 性别", "Regist_Visit.Age as 年龄", "pat.Occupation as 职业",
                "pat.Country as 国籍", "isnull(pat.Address,Regist_Visit.Address) as 现住址", "isnull(pat.MobilePhone,pat.LMPhone) as 联系电话",
                "case Regist_Visit.FirstVisitFlag when '1' then '初诊' else '复诊' end as 初复诊" }, al, "Regist_Visit.VisitDate", true);
            // The caller's conditions refer to Regist_Visit columns, so each detail query joins
            // its table to Regist_Visit and reuses them; details are fetched only for the listed
            // visits.
            string where = DataOper.Where(al);
            string inVisits = " inner join Regist_Visit on Regist_Visit.VisitNo=x.VisitNo and Regist_Visit.HospitalID=x.HospitalID" + where;
            // Each detail query orders by VisitNo and then its own sequence, which fixes the order
            // in which Gather concatenates: symptoms and diagnoses are joined with a full-width
            // comma, order texts with br/.
            Dictionary<string, string[]> symptom = Gather("select x.VisitNo,x.SymptomName,x.SymptomDesc from oDoct_VisitSymptom x" + inVisits + " order by x.VisitNo,x.SerialNo", "，");
            Dictionary<string, string[]> diag = Gather("select x.VisitNo,x.DiagDesc from oDoct_Diag x" + inVisits + " order by x.VisitNo,x.DiagNo", "，");
            Dictionary<string, string[]> order = Gather("select x.VisitNo,x.OrderText from oDoct_Order x" + inVisits + " and isnull(x.OrderFlag,'')<>'5' and isnull(x.OrderFlag,'')<>'6' order by x.VisitNo,x.OrderNo,x.OrderSubNo", "br/");

            foreach (string col in new string[] { "症状", "描述", "症状和描述", "诊断", "处理措施" })
                dt.Columns.Add(col, typeof(string));
            foreach (DataRow dr in dt.Rows)
            {
                string key = dr["VisitNo"].ToString();
                string[] s = symptom.ContainsKey(key) ? symptom[key] : new string[] { "", "" };
                dr["症状"] = s[0];
                dr["描述"] = s[1];
                // The colon goes in only when both halves are non-empty, so a symptom or a
                // description alone appears without punctuation.
                dr["症状和描述"] = s[0] + (s[0] != "" && s[1] != "" ? "：" : "") + s[1];
                dr["诊断"] = diag.ContainsKey(key) ? diag[key][0] : "";
                dr["处理措施"] = order.ContainsKey(key) ? order[key][0] : "";
            }
            return dt;
        }

        //按就诊号把各列的值以 sep 连接
        private static Dictionary<string, string[]> Gather(string sql, string sep)
        {
            // Groups rows by the first column. For each further column, non-blank trimmed values
            // are joined with sep in row order; with a full-width comma as sep, rows (V1, cough,
            // two days) and (V1, fever, blank) give V1 → [cough，fever, two days].
            Dictionary<string, string[]> result = new Dictionary<string, string[]>();
            foreach (DataRow dr in CBase.myDataTable(sql).Rows)
            {
                string key = dr[0].ToString();
                if (!result.ContainsKey(key))
                    result[key] = new string[dr.Table.Columns.Count - 1];
                string[] v = result[key];
                for (int i = 1; i < dr.Table.Columns.Count; i++)
                {
                    string s = dr[i].ToString().Trim();
                    // Blank values are skipped, so they never produce doubled separators.
                    if (s == "") continue;
                    v[i - 1] = string.IsNullOrEmpty(v[i - 1]) ? s : v[i - 1] + sep + s;
                }
            }
            // Slots that never received a value turn from null into empty strings, so callers can
            // concatenate and compare them without null checks.
            foreach (string[] v in result.Values)
                for (int i = 0; i < v.Length; i++)
                    if (v[i] == null) v[i] = "";
            return result;
        }
        /// <summary>
        /// 费别（按序号），Tables[0]：FeeType, PriceNumerator, PriceDenominator, PriceFlag, InvoicePrintFlag 及各项限额
        /// </summary>
        public static DataSet getFeeType(ArrayList where)
        {
            // These columns are the only contents of the single table in the returned DataSet, and
            // rows are ordered by the No column, which itself is not returned.
            string[] fields = { "FeeType", "PriceNumerator", "PriceDenominator", "PriceFlag", "InvoicePrintFlag", "ItemLimit", "OutpDayLimit",
                "ChronicDayLimit", "EmergencyDayLimit", "RecipeCostLimit", "MaxMedicationAdvance", "PriorityFlag" };
            DataSet ds = new DataSet();
            ds.Tables.Add(DBSelect.SeletDataTable(new string[] { "G_B_Fee_Type" }, fields, where, "No", true));
            return ds;
        }
    }
}
