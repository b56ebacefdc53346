/*
 * Manages outpatient orders and their fee lines for a visit: numbering, saving, editing, deleting,
 * restoring voided prescriptions, changing executed orders with drug returns, and the visit
 * lifecycle (receive, cancel, finish, pre-paid deduction, direct registration). Client strings are
 * split by Parse into arrays whose positions match OrderCols and FeeCols, turned into insert
 * statements by Insert, and run in one ADO.NET transaction by ExecTran. Edits and deletes first
 * call CheckEditable, which reads the order's flag and ReOrderNo and asks Charged whether its
 * prescription is billed. Refusals come back as message strings, while malformed input and
 * database failures throw. Visit-state methods send their statements as one batch through
 * CBase.myExecuteNonQuery.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web;
using System.Text;

namespace BLL.oDoct
{
    /// <summary>
    /// 门诊医嘱与费用：就诊信息、医嘱号与处方号、保存/修改/删除医嘱、医嘱费用、改费用与退药退费。
    /// 客户端传来的医嘱串、费用串：记录之间以 | 分隔，字段之间以逗号分隔。
    /// 医嘱串（SaveOrder 等）字段：就诊号,病人ID,医嘱号,子号,处方号,医嘱类别,医嘱编码,医嘱内容,规格,数量,单位,剂量,剂量单位,用法,
    ///   天数,天数单位,频次,频率次数,频率间隔,频率间隔单位,执行科室,开单科室,开单医生,计费标志,医保处方标志,备注
    /// 费用串字段：就诊号,病人ID,医嘱号,子号,费用项号,处方号,处方子号,价表类别,价表编码,名称,规格,单位,单价,数量,金额,应收,执行科室,套餐标志
    /// 方法成功时返回 "1"，因医嘱状态拒绝时返回提示信息。
    /// </summary>
    public class oDoct_Fee
    {
        /// <summary>
        /// Order fields are positional: field i of each client record goes to column OrderCols[i]
        /// (26 columns). Reordering this array changes the meaning of every client string.
        /// </summary>
        private static readonly string[] OrderCols = { "VisitNo", "PatientID", "OrderNo", "OrderSubNo", "RecipeNo", "OrderClass", "OrderCode", "OrderText", "Specification", "Amount", "Unit",
            "Dosage", "DosageUnit", "Administration", "Duration", "DurationUnit", "Frequecy", "FreqCounter", "FreqInterval", "FreqIntervalUnit", "PerformDept", "Dept", "Doctor", "BillFlag", "InsurRecipeFlag", "Memo" };
        /// <summary>
        /// Fee fields are positional in the same way and map onto 18 columns.
        /// </summary>
        private static readonly string[] FeeCols = { "VisitNo", "PatientID", "OrderNo", "OrderSubNo", "OrderItemNo", "RecipeNo", "RecipeSubNo", "PriceClass", "PriceCode", "PriceName", "PriceSpec", "Unit",
            "Price", "Amount", "Cost", "Fee", "PerformDept", "ItemSet" };
        // 数值列（空串存为 NULL）
        private static readonly string NumCols = ",OrderNo,OrderSubNo,Amount,Dosage,Duration,FreqCounter,FreqInterval,OrderItemNo,RecipeSubNo,Price,Cost,Fee,";

        private static string Key(string VisitNo, string OrderNo, string OrderSubNo, string HospitalID)
        {
            // int.Parse puts both numbers in as integers, so " 3 " becomes 3. A non-numeric order
            // number or sub-number throws FormatException.
            return " where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and OrderNo=" + int.Parse(OrderNo.Trim()) + " and OrderSubNo=" + int.Parse(OrderSubNo.Trim()) + " and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'";
        }

        #region 就诊信息与编号

        /// <summary>
        /// 就诊信息：挂号就诊记录、患者与费别（费别的各项限额、医保类型）
        /// </summary>
        public static DataTable GetVisitInfo(string VisitNo, string HospitalID)
        {
            // The isnull fallbacks prefer the visit's own name, sex and address and fall back to
            // the patient master. Limits default to 0 when no fee-type row matches. The left joins
            // keep the visit row even when both lookups miss.
            string sql = "select r.VisitNo,r.PatientID,isnull(r.PatientName,p.Name) as PatientName,isnull(r.Sex,p.Sex) as Sex,isnull(r.Age,'') as Age,isnull(r.Address,p.Address) as Address,"
                + "isnull(r.FeeType,'') as FeeType,isnull(r.EmergencyFlag,'0') as EmergencyFlag,isnull(t.ItemLimit,0) as ItemLimit,isnull(t.OutpDayLimit,0) as OutpDayLimit,"
                + "isnull(t.ChronicDayLimit,0) as ChronicDayLimit,isnull(t.EmergencyDayLimit,0) as EmergencyDayLimit,isnull(t.RecipeCostLimit,0) as RecipeCostLimit,"
                + "isnull(t.MaxMedicationAdvance,0) as MaxMedicationAdvance,isnull(t.InsuranceType,'') as InsuranceType"
                + " from Regist_Visit r left join Pat_Master_Info p on r.PatientID=p.PatientID and r.HospitalID=p.HospitalID"
                + " left join G_B_Fee_Type t on r.FeeType=t.FeeType and r.HospitalID=t.HospitalID"
                + " where r.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and r.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'";
            return DAL.CBase.myDataTable(sql);
        }

        /// <summary>
        /// 本次就诊的下一个医嘱号
        /// </summary>
        public static string GetMaxOrderNo(string VisitNo, string HospitalID)
        {
            // An aggregate always yields one row, so Rows[0][0] exists. A visit with no orders
            // gives isnull(NULL,0)+1 = 1.
            return DAL.CBase.myDataTable("select isnull(max(OrderNo),0)+1 from oDoct_Order where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'").Rows[0][0].ToString();
        }

        /// <summary>
        /// 本次就诊的下一个处方号
        /// </summary>
        public static string GetMaxRecipeNo(string VisitNo, string HospitalID)
        {
            // RecipeNo is text, so it is cast to int to get a numeric maximum: recipes "9" and
            // "10" give 11, not "9"+1. Blank recipe numbers are excluded before the cast.
            return DAL.CBase.myDataTable("select isnull(max(cast(RecipeNo as int)),0)+1 from oDoct_Order where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and RecipeNo<>''").Rows[0][0].ToString();
        }

        /// <summary>
        /// 给药途径：Administration, OrderPrnForm（打印用法）, IDClass（默认费用类别）
        /// </summary>
        public static DataTable GetAdministraion()
        {
            return DAL.CBase.myDataTable("select Administration,isnull(OrderPrnForm,Administration) as OrderPrnForm,isnull(IDClass,'') as IDClass from Order_Administration order by Administration");
        }

        /// <summary>
        /// 处方参数（医生站参数中名称含“处方”的各项）的 JSON：{"RecipeParam":[{"ParaName":..,"ParaValue":..}]}
        /// </summary>
        public static string GetRecipeParam(string HospitalID)
        {
            // upper() makes the subsystem match regardless of case. The table name is set before
            // conversion so the output is labelled RecipeParam.
            DataTable dt = DAL.CBase.myDataTable("select ParaName,ParaValue from G_B_Parameter where HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and upper(SubSysID)='ODOCT' and ParaName like N'%处方%' order by ParaName");
            dt.TableName = "RecipeParam";
            return BLL.DataTable2Json(dt);
        }

        /// <summary>
        /// 给药途径的默认费用（如静脉滴注的注射费）：IDBill 为 "1" 时按费别计价，格式同 oDoct_Main.GetPriceParam；否则不计费，返回空串
        /// </summary>
        public static string GetDefaultFee(string IDBill, string IDClass, string FeeType, string HospitalID)
        {
            // No charge is produced unless billing is on and a fee class is given, so callers get
            // "" for either case.
            if (IDBill != "1" || string.IsNullOrEmpty(IDClass))
                return "";
            DataTable dt = DAL.CBase.myDataTable("select ClinicClass,ClinicCode from Administration_Default_Fee where IDClass='" + DAL.DataOper.SqlText(IDClass) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' order by ClinicClass,ClinicCode");
            string param = "";
            // Each default fee item becomes "-1,-1,class,code|". For example, two rows give
            // "-1,-1,A,01|-1,-1,B,02|", the item list that GetPriceParam receives.
            foreach (DataRow dr in dt.Rows)
                param += "-1,-1," + dr["ClinicClass"].ToString().Trim() + "," + dr["ClinicCode"].ToString().Trim() + "|";
            if (param == "")
                return "";
            // The department comes from the current HTTP session, so this needs a web request
            // whose session holds DeptID and DeptName.
            System.Web.SessionState.HttpSessionState session = HttpContext.Current.Session;
            return oDoct_Main.GetPriceParam(param, FeeType, session["DeptID"].ToString(), session["DeptName"].ToString(), HospitalID, "1");
        }

        #endregion

        #region 保存医嘱

        /// <summary>
        /// 保存新开医嘱及其费用（同一事务）；DrugPASS_Regist 非空时登记合理用药审查结果
        /// </summary>
        public static string SaveOrder(string strOrder, string strFee, string HospitalID, string DrugPASS_Regist)
        {
            // Parse throws on any record with fewer than 26 fields. Blank input yields no orders,
            // and a message is returned before fees are even parsed.
            List<string[]> orders = Parse(strOrder, OrderCols.Length);
            if (orders.Count == 0)
                return "没有要保存的医嘱！";
            List<string[]> fees = Parse(strFee, FeeCols.Length);
            // Every order number is checked before anything is written. The first one already
            // present returns a message, and no order or fee is saved.
            foreach (string[] o in orders)
            {
                if (DAL.CBase.myDataTable("select count(*) from oDoct_Order" + Key(o[0], o[2], o[3], HospitalID)).Rows[0][0].ToString() != "0")
                    return "医嘱号 " + o[2] + "-" + o[3] + " 已存在，请刷新后重新开立！";
            }
            // Order inserts come before fee inserts in the statement list.
            List<string> sqls = InsertSqls(orders, fees, HospitalID);
            // The review record is tied to the visit number of the first order.
            if (!string.IsNullOrEmpty(DrugPASS_Regist))
                sqls.Add("insert into DrugPASS_Regist (HospitalID,VisitNo,RegistDate,RegistText) values ('" + DAL.DataOper.SqlText(HospitalID) + "','" + DAL.DataOper.SqlText(orders[0][0]) + "',getdate(),N'" + DAL.DataOper.SqlText(DrugPASS_Regist) + "')");
            // ExecTran throws after rolling back on any failure, so reaching "1" means everything
            // committed.
            ExecTran(sqls);
            return "1";
        }

        /// <summary>
        /// 修改一条未执行的医嘱：删去原医嘱及其费用，写入新的医嘱与费用
        /// </summary>
        public static string SaveUpdateOrder(string VisitNo, string OrderNo, string OrderSubNo, string strOrder, string strFee, string HospitalID)
        {
            string refuse = CheckEditable(VisitNo, OrderNo, OrderSubNo, HospitalID);
            if (refuse != "")
                return refuse;
            List<string> sqls = new List<string>();
            // Fees go first, then the order, then the new rows, all in one transaction. A failing
            // new insert therefore restores the original order and fees.
            sqls.Add("delete from oDoct_Fee_Detail" + Key(VisitNo, OrderNo, OrderSubNo, HospitalID));
            sqls.Add("delete from oDoct_Order" + Key(VisitNo, OrderNo, OrderSubNo, HospitalID));
            sqls.AddRange(InsertSqls(Parse(strOrder, OrderCols.Length), Parse(strFee, FeeCols.Length), HospitalID));
            ExecTran(sqls);
            return "1";
        }

        /// <summary>
        /// 修改处方医嘱：处方未收费且医嘱未执行时，删去该处方的全部医嘱及费用，写入新的医嘱与费用
        /// </summary>
        public static string SaveUpdateOrderRecipe(string VisitNo, string OrderNo, string OrderSubNo, string strOrder, string strFee, string HospitalID, string RecipeNo)
        {
            // The order that was picked is checked first. The recipe-wide check below then blocks
            // the edit if any order sharing the prescription is beyond new/unexecuted. Rows with a
            // NULL OrderFlag do not count there, because NOT IN over NULL is not true.
            string refuse = CheckEditable(VisitNo, OrderNo, OrderSubNo, HospitalID);
            if (refuse != "")
                return refuse;
            string where = " where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'";
            if (DAL.CBase.myDataTable("select count(*) from oDoct_Order" + where + " and OrderFlag not in ('0','1')").Rows[0][0].ToString() != "0")
                return "该处方中有已执行的医嘱，不能修改！";
            List<string> sqls = new List<string>();
            // Every fee and order row of this prescription in this visit is removed, not just the
            // chosen order. The new strings must therefore carry the whole prescription again.
            sqls.Add("delete from oDoct_Fee_Detail" + where);
            sqls.Add("delete from oDoct_Order" + where);
            sqls.AddRange(InsertSqls(Parse(strOrder, OrderCols.Length), Parse(strFee, FeeCols.Length), HospitalID));
            ExecTran(sqls);
            return "1";
        }

        /// <summary>
        /// 医嘱能否修改、删除：存在、新开（未执行）、处方未收费；可以时返回空串，否则返回提示
        /// </summary>
        private static string CheckEditable(string VisitNo, string OrderNo, string OrderSubNo, string HospitalID)
        {
            // A missing OrderFlag is treated as '1' (new). A non-null ReOrderNo marks an order
            // reissued by SaveUpdate, and such orders are refused below.
            DataTable dt = DAL.CBase.myDataTable("select isnull(OrderFlag,'1') as OrderFlag,isnull(RecipeNo,'') as RecipeNo,ReOrderNo from oDoct_Order" + Key(VisitNo, OrderNo, OrderSubNo, HospitalID));
            if (dt.Rows.Count == 0)
                return "该医嘱不存在！";
            string flag = dt.Rows[0]["OrderFlag"].ToString().Trim();
            // Only flags 0 and 1 count as editable, and a reissued order is refused whatever its
            // flag.
            if ((flag != "0" && flag != "1") || dt.Rows[0]["ReOrderNo"] != DBNull.Value)
                return "该医嘱已执行或已作废，不能修改或删除！";
            // An order without a prescription number is checked against a '' recipe number.
            if (Charged(VisitNo, dt.Rows[0]["RecipeNo"].ToString().Trim(), HospitalID))
                return "该处方已收费，不能修改或删除！";
            return "";
        }

        /// <summary>
        /// 处方是否已收费（门诊收费处方表中有该处方）
        /// </summary>
        private static bool Charged(string VisitNo, string RecipeNo, string HospitalID)
        {
            // Any billing prescription row counts as charged, whatever its invoice state.
            return DAL.CBase.myDataTable("select count(*) from obill_recipe_master where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'").Rows[0][0].ToString() != "0";
        }

        private static List<string[]> Parse(string str, int fields)
        {
            List<string[]> list = new List<string[]>();
            // A null string gives no records. Blank segments are skipped.
            foreach (string rec in (str ?? "").Split('|'))
            {
                if (rec.Trim() == "") continue;
                string[] f = rec.Split(',');
                // Short records throw. Longer records pass, and their extra fields are ignored
                // because Insert walks the column list.
                if (f.Length < fields)
                    throw new ApplicationException("医嘱或费用数据格式不正确！$" + rec);
                list.Add(f);
            }
            return list;
        }

        private static List<string> InsertSqls(List<string[]> orders, List<string[]> fees, string HospitalID)
        {
            List<string> sqls = new List<string>();
            foreach (string[] o in orders)
                sqls.Add(Insert("oDoct_Order", OrderCols, o, HospitalID, ",OrderFlag,OrderDate", ",'1',getdate()"));
            foreach (string[] f in fees)
                sqls.Add(Insert("oDoct_Fee_Detail", FeeCols, f, HospitalID, ",FeeFlag", ",'1'"));
            return sqls;
        }

        private static string Insert(string table, string[] cols, string[] values, string HospitalID, string extraCols, string extraValues)
        {
            // HospitalID comes first, matching the "(HospitalID," that opens the column list.
            string v = "'" + DAL.DataOper.SqlText(HospitalID) + "'";
            for (int i = 0; i < cols.Length; i++)
            {
                string x = values[i].Trim();
                // Numeric columns turn blank into NULL. Other values are parsed and re-emitted
                // with the invariant culture, so " 2.50" is written as 2.50. Any value that is not
                // a plain decimal throws FormatException before SQL runs. Text columns become N'…'
                // literals.
                if (NumCols.Contains("," + cols[i] + ","))
                    v += "," + (x == "" ? "NULL" : decimal.Parse(x, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                else
                    v += ",N'" + DAL.DataOper.SqlText(x) + "'";
            }
            // The result looks like "insert into oDoct_Order
            // (HospitalID,VisitNo,…,Memo,OrderFlag,OrderDate) values ('H',N'V',…,'1',getdate())".
            return "insert into " + table + " (HospitalID," + string.Join(",", cols) + extraCols + ") values (" + v + extraValues + ")";
        }

        /// <summary>
        /// 在一个事务中执行各语句
        /// </summary>
        private static void ExecTran(List<string> sqls)
        {
            // All statements share one connection and one transaction, each as its own command.
            // The using block closes the connection whether the work commits or not.
            using (SqlConnection conn = new SqlConnection(DAL.CBase.ConnectionString))
            {
                conn.Open();
                SqlTransaction tran = conn.BeginTransaction();
                try
                {
                    foreach (string sql in sqls)
                    {
                        using (SqlCommand cmd = new SqlCommand(sql, conn, tran))
                            cmd.ExecuteNonQuery();
                    }
                    tran.Commit();
                }
                catch (Exception ex)
                {
                    tran.Rollback();
                    throw new ApplicationException("保存医嘱失败！$" + ex.Message, ex);
                }
            }
        }

        #endregion

        #region 医嘱明细、删除与取消作废

        /// <summary>
        /// 本次就诊的医嘱明细；AmountPrice 为 "数量,单价,规格,单位"；OrderNewFlag 为 1 表示医生作废（处方未收费）的医嘱，可取消作废
        /// </summary>
        public static DataTable GetOrderDetail(string VisitNo, string HospitalID)
        {
            // Price is the first fee line's price by item number, or 0 when there are no fees.
            // OrderFlagName shows both 5 and 6 as voided and gives NULL for other flags such as 0.
            // OrderNewFlag is '1' only for flag 6 on a prescription with no billing row.
            string sql = "select o.PatientID,o.VisitNo,o.OrderNo,o.OrderSubNo,isnull(o.RecipeNo,'') as RecipeNo,o.OrderClass,"
                + "(select ClassName from G_B_Clinic_Class c where c.ClassCode=o.OrderClass and c.HospitalID=o.HospitalID) as ClassName,"
                + "o.OrderCode,o.OrderText,isnull(o.Specification,'') as Specification,isnull(o.Unit,'') as Unit,isnull(o.Amount,0) as Amount,"
                + "isnull((select top 1 f.Price from oDoct_Fee_Detail f where f.VisitNo=o.VisitNo and f.OrderNo=o.OrderNo and f.OrderSubNo=o.OrderSubNo and f.HospitalID=o.HospitalID order by f.OrderItemNo),0) as Price,"
                + "o.FreqCounter,o.FreqInterval,o.FreqIntervalUnit,o.Frequecy,o.Dept,o.Doctor,"
                + "(select Name from G_B_Worker w where w.WorkerID=o.Doctor and w.HospitalID=o.HospitalID) as DoctorName,"
                + "isnull(o.BillFlag,'') as BillFlag,cast(o.Dosage as real) as Dosage,o.DosageUnit,o.Administration,o.Duration,isnull(o.OrderFlag,'') as OrderFlag,"
                + "case o.OrderFlag when '1' then '新开' when '3' then '执行' when '5' then '作废' when '6' then '作废' end as OrderFlagName,"
                + "case when o.OrderFlag='6' and not exists (select 1 from obill_recipe_master m where m.VisitNo=o.VisitNo and m.RecipeNo=o.RecipeNo and m.HospitalID=o.HospitalID) then '1' else '0' end as OrderNewFlag,"
                + "isnull(o.InsurRecipeFlag,'') as InsurRecipeFlag,"
                + "isnull((select top 1 d.DrugForm from Drug_Info d where d.DrugCode=o.OrderCode and d.HospitalID=o.HospitalID),'') as DrugForm,"
                + "o.ReOrderNo,isnull(r.FeeType,'') as FeeType"
                + " from oDoct_Order o left join Regist_Visit r on o.VisitNo=r.VisitNo and o.HospitalID=r.HospitalID"
                + " where o.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and o.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' order by o.OrderNo,o.OrderSubNo";
            DataTable dt = DAL.CBase.myDataTable(sql);
            // AmountPrice is built in code after the query. "0.####" drops trailing zeros, so
            // amount 2.5000 and price 12.0000 with spec 10mg and unit box give "2.5,12,10mg,box".
            dt.Columns.Add("AmountPrice", typeof(string));
            foreach (DataRow dr in dt.Rows)
                dr["AmountPrice"] = Convert.ToDecimal(dr["Amount"]).ToString("0.####", CultureInfo.InvariantCulture) + "," + Convert.ToDecimal(dr["Price"]).ToString("0.####", CultureInfo.InvariantCulture)
                    + "," + dr["Specification"].ToString().Trim() + "," + dr["Unit"].ToString().Trim();
            return dt;
        }

        /// <summary>
        /// 删除一条未执行、处方未收费的医嘱及其费用
        /// </summary>
        public static string DeleteOrder(string VisitNo, string OrderNo, string OrderSubNo, string HospitalID)
        {
            string refuse = CheckEditable(VisitNo, OrderNo, OrderSubNo, HospitalID);
            if (refuse != "")
                return refuse;
            // The guard and the two deletes mirror SaveUpdateOrder without the inserts.
            ExecTran(new List<string> { "delete from oDoct_Fee_Detail" + Key(VisitNo, OrderNo, OrderSubNo, HospitalID), "delete from oDoct_Order" + Key(VisitNo, OrderNo, OrderSubNo, HospitalID) });
            return "1";
        }

        /// <summary>
        /// 取消医生对处方的作废：处方未收费时，作废（OrderFlag 6）的医嘱恢复为新开
        /// </summary>
        public static string CancelOrder(string VisitNo, string RecipeNo, string HospitalID)
        {
            if (Charged(VisitNo, RecipeNo, HospitalID))
                return "该处方已收费，不能取消作废！";
            // Only rows voided with flag 6 are restored, and the affected count decides between
            // "1" and the message.
            int n = DAL.CBase.myExecuteNonQuery("update oDoct_Order set OrderFlag='1' where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and OrderFlag='6'");
            return n > 0 ? "1" : "该处方没有作废的医嘱！";
        }

        #endregion

        #region 医嘱费用

        /// <summary>
        /// This shared select list backs both DataTable overloads of GetOrderFee. The line price is
        /// aliased FeePrice. DosageAmount and PackageAmount default to 1 when the price code has no
        /// drug row.
        /// </summary>
        private const string FeeFields = "select f.PatientID,f.VisitNo,f.OrderNo,f.OrderSubNo,f.OrderItemNo,f.RecipeNo,f.PriceClass,f.PriceCode,f.PriceName,f.PriceSpec,f.Unit,"
            + "f.Price as FeePrice,f.Amount,f.Cost,f.Fee,f.PerformDept,(select DeptName from G_B_Dept d where d.DeptID=f.PerformDept and d.HospitalID=f.HospitalID) as PerformDeptName,"
            + "isnull((select p.outpInvoiceClass from Price_List p where p.Class=f.PriceClass and p.Code=f.PriceCode and p.HospitalID=f.HospitalID),'') as InvoiceClass,"
            + "isnull((select top 1 i.DosageAmount from Drug_Info i where i.DrugCode=f.PriceCode and i.HospitalID=f.HospitalID),1) as DosageAmount,"
            + "isnull((select top 1 i.PackageAmount from Drug_Info i where i.DrugCode=f.PriceCode and i.HospitalID=f.HospitalID),1) as PackageAmount,f.FeeFlag"
            + " from oDoct_Fee_Detail f";

        /// <summary>
        /// 本次就诊费用的查询语句（含分页行号占位 tempRowNumber，由 DBSelect.GetOnePageData 排序执行）
        /// </summary>
        public static string GetOrderFee(string VisitNo, string HospitalID)
        {
            // Returns SQL text rather than rows, ending in a space so the caller can append to it.
            // FeeFlagName maps 0, 1 and 2 and leaves other flags NULL.
            return "select tempRowNumber,f.RecipeNo,f.OrderNo,f.OrderSubNo,f.PriceClass,"
                + "(select top 1 c.ClassName from G_B_Price_Class c where c.ClassCode=f.PriceClass and c.HospitalID=f.HospitalID) as PriceClassName,"
                + "f.PriceName,f.PriceSpec,f.Unit,f.Price,f.Amount,f.Cost,f.Fee,"
                + "(select DeptName from G_B_Dept d where d.DeptID=f.PerformDept and d.HospitalID=f.HospitalID) as PerformDeptName,f.FeeFlag,"
                + "case f.FeeFlag when '0' then '正常交费' when '1' then '未交费' when '2' then '已退费' end as FeeFlagName"
                + " from oDoct_Fee_Detail f where f.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and f.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' ";
        }

        /// <summary>
        /// 一条医嘱的费用明细
        /// </summary>
        public static DataTable GetOrderFee(string VisitNo, string OrderNo, string OrderSubNo, string HospitalID)
        {
            // Non-numeric order numbers throw from int.Parse before the query runs.
            return DAL.CBase.myDataTable(FeeFields + " where f.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and f.OrderNo=" + int.Parse(OrderNo) + " and f.OrderSubNo=" + int.Parse(OrderSubNo)
                + " and f.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' order by f.OrderItemNo");
        }

        /// <summary>
        /// 按条件（费用明细表别名 f）取费用明细
        /// </summary>
        public static DataTable GetOrderFee(string KeyWhere)
        {
            // KeyWhere is inserted verbatim after "where", so its columns must use alias f.
            return DAL.CBase.myDataTable(FeeFields + " where " + KeyWhere + " order by f.VisitNo,f.OrderNo,f.OrderSubNo,f.OrderItemNo");
        }

        /// <summary>
        /// 删除未执行医嘱的一条费用
        /// </summary>
        public static string DeleteOrderFee(string VisitNo, string OrderNo, string OrderSubNo, string OrderItemNo, string HospitalID)
        {
            string refuse = CheckEditable(VisitNo, OrderNo, OrderSubNo, HospitalID);
            if (refuse != "")
                return refuse;
            // The parent order is checked by CheckEditable; the item number must parse as an
            // integer, and no deleted row gives the message.
            int n = DAL.CBase.myExecuteNonQuery("delete from oDoct_Fee_Detail" + Key(VisitNo, OrderNo, OrderSubNo, HospitalID) + " and OrderItemNo=" + int.Parse(OrderItemNo));
            return n > 0 ? "1" : "该费用不存在！";
        }

        #endregion

        #region 已执行医嘱的修改、退药退费

        /// <summary>
        /// 修改已执行（OrderFlag 3）的医嘱并退药退费，一个事务。
        /// Flag：1 为本次就诊的全部已执行医嘱，否则为处方 RecipeNo 的。
        /// strOrder："医嘱号,子号,频次,频率次数,频率间隔,频率间隔单位,天数|…"，改频次与天数。
        /// strFee："医嘱号,子号,费用项号,新数量|…"；DrugAmountChange 为 "1" 时，原数量减去已退数量与新数量之差记入退药明细 Drug_ReRecipe_Detail（按收费日期），全退的费用置为已退费。
        /// DrugFlag 为 "1"（并分单退药）且 strNewRecipe（新处方号）非空时：原医嘱全部退费（OrderFlag 6），剩余数量以新处方号重开为新医嘱待收费。
        /// </summary>
        public static string SaveUpdate(string VisitNo, string PatientID, string RecipeNo, int Flag, string DrugFlag, string strOrder, string strFee, string strNewRecipe, string DrugAmountChange, string WorkerID, string HospitalID, string DeptID)
        {
            // The scope always limits work to executed orders (flag '3') of this visit. With Flag
            // 1 it covers the whole visit; otherwise it covers one prescription. Every update and
            // copy below reuses this filter.
            string scope = "VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and OrderFlag='3'" + (Flag == 1 ? "" : " and RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "'");
            DataTable dtOrder = DAL.CBase.myDataTable("select * from oDoct_Order where " + scope + " order by OrderNo,OrderSubNo");
            if (dtOrder.Rows.Count == 0)
                return "没有可修改的已执行医嘱！";
            List<string> sqls = new List<string>();
            // Frequency and duration updates only touch rows inside the scope, so an order number
            // outside it is silently skipped. Int turns blank numbers into NULL.
            foreach (string[] o in Parse(strOrder, 7))
            {
                sqls.Add("update oDoct_Order set Frequecy=N'" + DAL.DataOper.SqlText(o[2].Trim()) + "',FreqCounter=" + Int(o[3]) + ",FreqInterval=" + Int(o[4]) + ",FreqIntervalUnit=N'" + DAL.DataOper.SqlText(o[5].Trim())
                    + "',Duration=" + Int(o[6]) + " where " + scope + " and OrderNo=" + int.Parse(o[0]) + " and OrderSubNo=" + int.Parse(o[1]));
            }
            int orderUpdates = sqls.Count;   // 改频次与天数的语句数：重开的医嘱插在其后
            // Reissuing needs both the split flag and a new prescription number. Either one alone
            // only returns drugs.
            bool reissue = DrugFlag == "1" && !string.IsNullOrEmpty(strNewRecipe);
            // 新数量：医嘱号-子号-费用项号 → 数量
            Hashtable newAmount = new Hashtable();
            // Keys are built from parsed integers, so " 03" and "3" meet the database's 3. For
            // example, order 3, sub 1, item 2 with new amount 5 becomes "3-1-2" → 5.
            foreach (string[] f in Parse(strFee, 4))
                newAmount[int.Parse(f[0]) + "-" + int.Parse(f[1]) + "-" + int.Parse(f[2])] = decimal.Parse(f[3], CultureInfo.InvariantCulture);
            // Without an amount change or a reissue, only the frequency updates run and no fee
            // line is touched.
            if (DrugAmountChange == "1" || reissue)
            {
                // scope.Replace prefixes each later condition with "o.", and the literal before it
                // qualifies the first one. The filter becomes "o.VisitNo='V' and o.HospitalID='H'
                // and o.OrderFlag='3'…".
                DataTable dtFee = DAL.CBase.myDataTable("select f.* from oDoct_Fee_Detail f inner join oDoct_Order o on f.VisitNo=o.VisitNo and f.OrderNo=o.OrderNo and f.OrderSubNo=o.OrderSubNo and f.HospitalID=o.HospitalID where o."
                    + scope.Replace(" and ", " and o.") + " order by f.OrderNo,f.OrderSubNo,f.OrderItemNo");
                foreach (DataRow fr in dtFee.Rows)
                {
                    string k = fr["OrderNo"] + "-" + fr["OrderSubNo"] + "-" + fr["OrderItemNo"];
                    string recipe = fr["RecipeNo"].ToString().Trim();
                    // Every fee line must belong to a prescription with a paid invoice. An unpaid
                    // one returns a message before anything is executed.
                    string date = ChargeDate(VisitNo, recipe, HospitalID);
                    if (date == "")
                        return "处方 " + recipe + " 尚未收费，不能退药退费！";
                    decimal amount = Convert.ToDecimal(fr["Amount"]);
                    // Quantities already returned are summed for this prescription item on the
                    // same charge date, so repeated returns build on each other.
                    decimal cut = Convert.ToDecimal(DAL.CBase.myDataTable("select isnull(sum(Amount),0) from Drug_ReRecipe_Detail where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and RecipeNo='" + DAL.DataOper.SqlText(recipe)
                        + "' and ItemNo=" + Convert.ToInt32(fr["RecipeSubNo"]) + " and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and RecipeDate='" + DAL.DataOper.SqlText(date) + "'").Rows[0][0]);
                    // For example, amount 10 with 2 already returned leaves 8. A new amount of 5
                    // returns 3 without reissue; with reissue, all 8 are returned and 5 are
                    // reopened. A line missing from strFee keeps left, so nothing is returned.
                    decimal left = amount - cut;
                    decimal keep = newAmount.ContainsKey(k) ? (decimal)newAmount[k] : left;
                    if (keep < 0 || keep > left)
                        return "第 " + fr["OrderNo"] + " 条医嘱的 " + fr["PriceName"].ToString().Trim() + " 数量不正确（可退 " + left.ToString("0.####", CultureInfo.InvariantCulture) + "）！";
                    decimal back = reissue ? left : left - keep;
                    if (back > 0)
                    {
                        // Cost and Fee are prorated by Part. A cost of 30 for 10 units with 3
                        // returned records 9.00.
                        sqls.Add("insert into Drug_ReRecipe_Detail (HospitalID,VisitNo,RecipeNo,ItemNo,RecipeDate,Amount,Cost,Fee,OperatorNo,OperDept,OperDate) values ('" + DAL.DataOper.SqlText(HospitalID) + "','" + DAL.DataOper.SqlText(VisitNo)
                            + "','" + DAL.DataOper.SqlText(recipe) + "'," + Convert.ToInt32(fr["RecipeSubNo"]) + ",'" + DAL.DataOper.SqlText(date) + "'," + Dec(back) + "," + Dec(Part(fr["Cost"], back, amount)) + "," + Dec(Part(fr["Fee"], back, amount))
                            + ",'" + DAL.DataOper.SqlText(WorkerID) + "','" + DAL.DataOper.SqlText(DeptID) + "',getdate())");
                        // Once the whole remaining quantity is returned, the fee line is marked
                        // '2', which the fee listing shows as refunded.
                        if (back == left)
                            sqls.Add("update oDoct_Fee_Detail set FeeFlag='2'" + Key(VisitNo, fr["OrderNo"].ToString(), fr["OrderSubNo"].ToString(), HospitalID) + " and OrderItemNo=" + fr["OrderItemNo"]);
                    }
                    if (reissue && keep > 0)
                    {
                        decimal price = Convert.ToDecimal(fr["Price"]);
                        // The copy takes the new prescription number and order number
                        // OrderNo+offset. Its amount is keep, its cost is price×keep rounded to
                        // cents, its fee is prorated, and it is marked unpaid. The offset is read
                        // before anything executes: a visit maximum of 12 turns order 3 into 15.
                        sqls.Add("insert into oDoct_Fee_Detail (HospitalID,VisitNo,PatientID,OrderNo,OrderSubNo,OrderItemNo,RecipeNo,RecipeSubNo,PriceClass,PriceCode,PriceName,PriceSpec,Unit,Price,Amount,Cost,Fee,PerformDept,ItemSet,FeeFlag)"
                            + " select HospitalID,VisitNo,PatientID,OrderNo+" + OrderOffset(VisitNo, HospitalID) + ",OrderSubNo,OrderItemNo,'" + DAL.DataOper.SqlText(strNewRecipe) + "',RecipeSubNo,PriceClass,PriceCode,PriceName,PriceSpec,Unit,Price,"
                            + Dec(keep) + "," + Dec(Math.Round(price * keep, 2)) + "," + Dec(Part(fr["Fee"], keep, amount)) + ",PerformDept,ItemSet,'1' from oDoct_Fee_Detail"
                            + Key(VisitNo, fr["OrderNo"].ToString(), fr["OrderSubNo"].ToString(), HospitalID) + " and OrderItemNo=" + fr["OrderItemNo"]);
                    }
                }
            }
            if (reissue)
            {
                // Nothing has run yet, so this reads the same maximum used for the copied fee
                // lines, and order and fee numbers match.
                int offset = OrderOffset(VisitNo, HospitalID);
                // 重开的医嘱：原医嘱号加偏移，指回原处方与原医嘱号，在改频次与天数之后复制；原医嘱退费
                sqls.Insert(orderUpdates, "insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,PatientID,RecipeNo,ReRecipeNo,OrderClass,OrderCode,OrderText,Specification,Amount,Unit,Dosage,DosageUnit,Administration,"
                    + "Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,FreqDesc,PerformDept,Dept,Doctor,OrderDate,Memo,OrderFlag,BillFlag,ReOrderNo,InsurRecipeFlag,ItemSet)"
                    + " select HospitalID,VisitNo,OrderNo+" + offset + ",OrderSubNo,PatientID,'" + DAL.DataOper.SqlText(strNewRecipe) + "',RecipeNo,OrderClass,OrderCode,OrderText,Specification,Amount,Unit,Dosage,DosageUnit,Administration,"
                    + "Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,FreqDesc,PerformDept,'" + DAL.DataOper.SqlText(DeptID) + "','" + DAL.DataOper.SqlText(WorkerID) + "',getdate(),Memo,'1','0',OrderNo,InsurRecipeFlag,ItemSet from oDoct_Order where " + scope);
                // The originals are voided with flag 6. The new prescription number is excluded so
                // the fresh copies are never voided.
                sqls.Add("update oDoct_Order set OrderFlag='6' where " + scope + " and RecipeNo<>'" + DAL.DataOper.SqlText(strNewRecipe) + "'");
            }
            ExecTran(sqls);
            return "1";
        }

        /// <summary>
        /// 处方的收费日期（已收费的发票），未收费时为空串
        /// </summary>
        private static string ChargeDate(string VisitNo, string RecipeNo, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select bm.FeeDate from obill_master bm inner join obill_recipe_master m on m.oBillID=bm.oBillID and m.HospitalID=bm.HospitalID"
                + " inner join obill_Invoice i on m.InvoiceNo=i.InvoiceNo and m.oBillID=i.oBillID and m.HospitalID=i.HospitalID"
                + " where m.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and m.RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "' and i.FeeFlag=1 and bm.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            // A paid invoice is one with FeeFlag 1. The first row's FeeDate is formatted to the
            // second, and that string is matched against RecipeDate in the return records.
            return dt.Rows.Count > 0 ? Convert.ToDateTime(dt.Rows[0][0]).ToString("yyyy-MM-dd HH:mm:ss") : "";
        }

        /// <summary>
        /// 重开医嘱的医嘱号偏移：本次就诊现有最大医嘱号
        /// </summary>
        private static int OrderOffset(string VisitNo, string HospitalID)
        {
            // Adding the visit's current maximum keeps reissued numbers clear of every existing
            // order. A visit with no orders gives 0.
            return Convert.ToInt32(DAL.CBase.myDataTable("select isnull(max(OrderNo),0) from oDoct_Order where VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'").Rows[0][0]);
        }

        private static decimal Part(object total, decimal part, decimal amount)
        {
            // Takes the share of total for part out of amount, rounded to cents. For example,
            // 30×3/10 = 9.00. A zero amount gives 0 instead of dividing by zero.
            return amount == 0 ? 0 : Math.Round(Convert.ToDecimal(total) * part / amount, 2);
        }

        private static string Dec(decimal d)
        {
            // Invariant formatting always writes '.' as the decimal point in the SQL text.
            return d.ToString(CultureInfo.InvariantCulture);
        }

        private static string Int(string s)
        {
            // Blank becomes NULL; any other value must be an integer or int.Parse throws.
            return s.Trim() == "" ? "NULL" : int.Parse(s.Trim()).ToString(CultureInfo.InvariantCulture);
        }

        #endregion
        private static string VisitKey(string VisitNo, string HospitalID)
        {
            return " where VisitNo='" + DAL.DataOper.SqlText(VisitNo).Trim() + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID).Trim() + "'";
        }

        /// <summary>
        /// 就诊记录（无则抛出）
        /// </summary>
        private static DataRow GetVisit(string VisitNo, string HospitalID)
        {
            // Every visit-state method starts here, so an unknown visit throws before any
            // statement is built.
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
            // Status 6 (finished) is refused. Status 4 is refused only when a different doctor
            // holds the visit, so the same doctor can receive again.
            if (status == "6")
                throw new Exception("该患者已就诊结束，不能接诊！$VisitNo=" + VisitNo + " RegistStatus=6");
            if (status == "4" && doctor != "" && doctor != WorkerID)
                throw new Exception("该患者正在由其他医生就诊！$VisitNo=" + VisitNo + " Doctor=" + doctor);
            StringBuilder sql = new StringBuilder();
            // isnull keeps the first start time when a visit is received again. The queue update
            // is added only for EntranceFlag "1", and both statements go in one batch.
            sql.Append("update Regist_Visit set RegistStatus='4',Doctor='" + DAL.DataOper.SqlText(WorkerID).Trim() + "',BeginVisitDate=isnull(BeginVisitDate,getdate())" + VisitKey(VisitNo, HospitalID) + ";");
            if (EntranceFlag == "1")
                sql.Append("update oDisp_Pat_Queue set VisitFlag='2',Doctor='" + DAL.DataOper.SqlText(WorkerID).Trim() + "'" + VisitKey(VisitNo, HospitalID) + ";");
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
            // Once any order exists the visit can no longer be cancelled. Otherwise it returns to
            // status '1' with doctor and start time cleared.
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
            // The deduction is prepended to the finish statements so both go in one batch.
            // DeductSQL throws on a low balance, and FinishSQL throws on a finished visit, both
            // before anything is sent.
            string sql = PrePayFlag == "1" ? DeductSQL(VisitNo, PatientID, HospitalID) : "";
            DAL.CBase.myExecuteNonQuery(sql + FinishSQL(VisitNo, Now, WorkerID, DeptID, EntrFlag, HospitalID, BeginVisitDate));
            return "1";
        }

        /// <summary>
        /// 保存卡（预交金）患者的费用：以预交金扣本次未收费的费用，不结束就诊；返回扣款后的余额
        /// </summary>
        public static string SaveFee_Card(string VisitNo, string PatientID, string Now, string WorkerID, string DeptID, string EntrFlag, string HospitalID, string PrePayFlag, string BeginVisitDate)
        {
            // Called only so a missing visit throws. When no unpaid fee exists, nothing is sent
            // and the current balance is returned.
            GetVisit(VisitNo, HospitalID);
            string sql = DeductSQL(VisitNo, PatientID, HospitalID);
            if (sql != "")
                DAL.CBase.myExecuteNonQuery(sql);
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
            // A blank BeginVisitDate keeps the stored start time, or uses Now when none is stored.
            // A supplied value overwrites it.
            string begin = string.IsNullOrEmpty(BeginVisitDate) || BeginVisitDate.Trim() == "" ? "isnull(BeginVisitDate,'" + DAL.DataOper.SqlText(Now).Trim() + "')" : "'" + DAL.DataOper.SqlText(BeginVisitDate).Trim() + "'";
            // Finishing records the finishing worker and department on the visit, status 6, and
            // Now as end time. The queue is marked '3' only for EntrFlag "1".
            string sql = "update Regist_Visit set RegistStatus='6',Doctor='" + DAL.DataOper.SqlText(WorkerID).Trim() + "',Dept='" + DAL.DataOper.SqlText(DeptID).Trim() + "',BeginVisitDate=" + begin
                + ",EndVisitDate='" + DAL.DataOper.SqlText(Now).Trim() + "'" + VisitKey(VisitNo, HospitalID) + ";";
            if (EntrFlag == "1")
                sql += "update oDisp_Pat_Queue set VisitFlag='3'" + VisitKey(VisitNo, HospitalID) + ";";
            return sql;
        }

        /// <summary>
        /// 预交金扣款的语句：本次就诊未交费（FeeFlag 为 1）的费用从预交金余额中扣除，费用置为正常交费（0）；余额不足时抛出
        /// </summary>
        private static string DeductSQL(string VisitNo, string PatientID, string HospitalID)
        {
            DataTable dt = DAL.CBase.myDataTable("select isnull(sum(Fee),0) from oDoct_Fee_Detail" + VisitKey(VisitNo, HospitalID) + " and FeeFlag='1'");
            // Only unpaid lines (flag '1') are summed. A zero total returns "" so callers send
            // nothing.
            decimal fee = Convert.ToDecimal(dt.Rows[0][0]);
            if (fee == 0)
                return "";
            // The balance string from GetPrePay is parsed back with the invariant culture. For
            // example, a balance of 100.00 against fees of 35.5 yields "Balance-35.5" and flips
            // those lines to '0'. The check uses the balance read now, before the update runs.
            decimal balance = Convert.ToDecimal(GetPrePay(PatientID, HospitalID), CultureInfo.InvariantCulture);
            if (balance < fee)
                throw new Exception("预交金余额不足！余额" + balance.ToString("0.00") + "，本次费用" + fee.ToString("0.00") + "$VisitNo=" + VisitNo + " PatientID=" + PatientID);
            return "update Pat_PrePay set Balance=Balance-" + fee.ToString(CultureInfo.InvariantCulture) + " where PatientID='" + DAL.DataOper.SqlText(PatientID).Trim() + "' and HospitalID='" + DAL.DataOper.SqlText(HospitalID).Trim() + "';"
                + "update oDoct_Fee_Detail set FeeFlag='0'" + VisitKey(VisitNo, HospitalID) + " and FeeFlag='1';";
        }

        /// <summary>
        /// 预交金余额（无账户时为 0.00）
        /// </summary>
        public static string GetPrePay(string PatientID, string HospitalID)
        {
            // Fixed "0.00" invariant formatting is what DeductSQL parses back and what callers
            // receive.
            return global::BLL.oBill.CommonManage.GetFeeTypeLeft(PatientID, "0", HospitalID).ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 直接就诊登记：str 为 "病人ID|姓名|性别|年龄"（病人ID 为空时新建患者）；建挂号就诊记录（今日、候诊），返回就诊号
        /// </summary>
        public static string SetoDoctVisit(string str, string RegistID, string FeeType, string WorkerID, string DeptID, string HospitalID, string Birthday, string Nation, string Address)
        {
            // The '|'-separated string needs at least four parts and a non-blank name.
            string[] p = (str ?? "").Split('|');
            if (p.Length < 4 || p[1].Trim() == "")
                throw new Exception("请输入患者姓名！$SetoDoctVisit: str=" + str);
            if (string.IsNullOrEmpty(RegistID) || RegistID.Trim() == "")
                throw new Exception("请选择号别！$SetoDoctVisit: RegistID 为空");
            // One 15-digit timestamp is shared by the new patient number ("P"+stamp) and the visit
            // number ("Z"+stamp).
            string stamp = DateTime.Now.ToString("yyMMddHHmmssfff");
            string patientID = p[0].Trim();
            // A blank birthday becomes an unquoted SQL null.
            string birthday = string.IsNullOrEmpty(Birthday) || Birthday.Trim() == "" ? "null" : "'" + DAL.DataOper.SqlText(Birthday).Trim() + "'";
            StringBuilder sql = new StringBuilder();
            // A patient row is created only when no patient ID is given. It is sent in the same
            // batch as the visit.
            if (patientID == "")
            {
                patientID = "P" + stamp;
                sql.Append("insert into Pat_Master_Info (HospitalID,PatientID,Name,Sex,Birthday,Nation,Address,FeeType) values ('" + DAL.DataOper.SqlText(HospitalID).Trim() + "','" + patientID + "','"
                    + DAL.DataOper.SqlText(p[1]).Trim() + "','" + DAL.DataOper.SqlText(p[2]).Trim() + "'," + birthday + ",'" + DAL.DataOper.SqlText(Nation).Trim() + "','" + DAL.DataOper.SqlText(Address).Trim() + "','" + DAL.DataOper.SqlText(FeeType).Trim() + "');");
            }
            string visitNo = "Z" + stamp;
            // SerialNo is computed inside the insert as today's highest serial in this hospital
            // plus 1, or 1 for the day's first visit. The visit starts with status '1',
            // first-visit '1' and emergency '0'.
            sql.Append("insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,Birthday,NationName,Address,FeeType,RegistID,RegistType,RegistDate,VisitDate,Dept,Doctor,RegistStatus,FirstVisitFlag,EmergencyFlag,SerialNo)"
                + " select '" + DAL.DataOper.SqlText(HospitalID).Trim() + "','" + visitNo + "','" + DAL.DataOper.SqlText(patientID).Trim() + "','" + DAL.DataOper.SqlText(p[1]).Trim() + "','" + DAL.DataOper.SqlText(p[2]).Trim() + "','" + DAL.DataOper.SqlText(p[3]).Trim() + "'," + birthday + ",'" + DAL.DataOper.SqlText(Nation).Trim() + "','" + DAL.DataOper.SqlText(Address).Trim() + "','"
                + DAL.DataOper.SqlText(FeeType).Trim() + "','" + DAL.DataOper.SqlText(RegistID).Trim() + "',N'直接就诊',getdate(),getdate(),'" + DAL.DataOper.SqlText(DeptID).Trim() + "','" + DAL.DataOper.SqlText(WorkerID).Trim() + "','1','1','0',"
                + "isnull(max(SerialNo),0)+1 from Regist_Visit where HospitalID='" + DAL.DataOper.SqlText(HospitalID).Trim() + "' and datediff(day,VisitDate,getdate())=0;");
            DAL.CBase.myExecuteNonQuery(sql.ToString());
            // The visit number is returned only after the batch has been executed.
            return visitNo;
        }
    }
}
