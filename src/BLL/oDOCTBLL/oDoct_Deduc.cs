/*
 * Lists prepayment deductions and refunds part or all of one recipe's deduction.
 * GetPraPayDeducDetail only builds list SQL for paging. DeducRefund checks that the deduction is
 * still active and reads the recipe items through GetRefeeRecipeDetail. It then sends one batch
 * that rewrites changed item quantities, voids the original row, adds a negative refund row and a
 * re-charge row for what remains, and credits the difference to Pat_PrePay. The last two methods
 * report a recipe's pharmacy handling and any insurance registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace BLL.oDOCTBLL
{
    /// <summary>
    /// 门诊预交金扣费：扣费查询、退费
    /// </summary>
    public class oDoct_Deduc
    {
        /// <summary>
        /// 预交金扣费列表的查询语句（不执行）：扣费记录 Prepay_Deduction、处方主表 m（姓名、性别）、病人档案 f（卡号），
        /// 条件之间为 and；含分页伪列 tempRowNumber
        /// </summary>
        public static string GetPraPayDeducDetail(ArrayList al)
        {
            // Both joins also match on HospitalID, so recipe and patient rows from another
            // hospital never attach to a deduction.
            string[] tables = { "Prepay_Deduction left join oBill_Recipe_Master_Temp m on m.VisitNo=Prepay_Deduction.VisitNo and m.RecipeNo=Prepay_Deduction.RecipeNo and m.HospitalID=Prepay_Deduction.HospitalID"
                + " left join Pat_Master_Info f on f.PatientID=Prepay_Deduction.PatientID and f.HospitalID=Prepay_Deduction.HospitalID" };
            // tempRowNumber is a placeholder column. DBSelect.GetOnePageData removes it and adds
            // the real row number, so this SQL is not run as it stands.
            string[] fields = { "Prepay_Deduction.VisitNo", "Prepay_Deduction.RecipeNo", "Prepay_Deduction.PatientID", "Prepay_Deduction.DeductionNo",
                "Prepay_Deduction.HandleFlag0", "Prepay_Deduction.HandleFlag1", "Prepay_Deduction.HandleFlag2", "Prepay_Deduction.HandleType",
                "Prepay_Deduction.InvoiceNo", "m.Name", "m.Sex", "f.CardNo", "Prepay_Deduction.DeductionCost", "Prepay_Deduction.DeductionDate",
                "case Prepay_Deduction.HandleType when '1' then '已扣费' when '2' then '退费' when '3' then '已退费' else '' end as HandleTypeName",
                "(select top 1 Name from G_B_Worker w where w.WorkerID=Prepay_Deduction.OperatorNo and w.HospitalID=Prepay_Deduction.HospitalID) as OperatorName",
                "tempRowNumber" };
            // Conditions must qualify shared column names such as VisitNo with Prepay_Deduction or
            // an alias, since the joined tables have the same columns.
            return DBSelect.GetSqlByCondition(tables, fields, al);
        }

        /// <summary>
        /// 一张扣费单中某处方的明细（价表项目、数量、金额、发票分类名）
        /// </summary>
        public static DataTable GetRefeeRecipeDetail(string DeductionNo, string PatientID, string VisitNo, string RecipeNo, string HospitalID)
        {
            // Because of the inner join, a deduction whose recipe has no detail rows returns an
            // empty table.
            string[] tables = { "Prepay_Deduction p inner join oBill_Recipe_Detail_Temp d on d.VisitNo=p.VisitNo and d.RecipeNo=p.RecipeNo and d.HospitalID=p.HospitalID"
                + " left join G_B_oBill_Invoice_Class c on c.ClassCode=d.InvoiceClass and c.HospitalID=d.HospitalID" };
            string[] fields = { "d.VisitNo", "d.RecipeNo", "d.RecipeSubNo", "d.PriceClass", "d.PriceCode", "d.PriceName", "d.PriceSpec", "d.Unit",
                "d.Amount", "d.ItemSet", "d.Price", "d.Cost", "d.Fee", "c.ClassName" };
            ArrayList al = new ArrayList();
            al.Add("p.DeductionNo='" + DAL.DataOper.SqlText(DeductionNo) + "'");
            al.Add("p.PatientID='" + DAL.DataOper.SqlText(PatientID) + "'");
            al.Add("p.VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "'");
            al.Add("p.RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "'");
            al.Add("p.HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            return DBSelect.SeletDataTable(tables, fields, al, "d.RecipeSubNo", true);
        }

        /// <summary>
        /// 退费：DeductionInfo 为“处方内序号,退费后数量”，多项以分号分隔（未列出的项目数量不变）。
        /// 原扣费单置为已退费（3），记一笔退费（2，ReturnDeductionNo 为原单号），按退费后的数量重扣剩余金额（1），
        /// 差额退回预交金账户（Pat_PrePay）。返回提示信息
        /// </summary>
        public static string DeducRefund(string PatientID, string VisitNo, string DeductionNo, string DeductionInfo, string RecipeNo, string WorkerID, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            al.Add("DeductionNo='" + DAL.DataOper.SqlText(DeductionNo) + "'");
            al.Add("RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "'");
            al.Add("PatientID='" + DAL.DataOper.SqlText(PatientID) + "'");
            al.Add("VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "'");
            // Only an active deduction qualifies: HandleType 1 with no ReturnDeductionNo. A row
            // already refunded (3) or a refund row (2) fails the check below. A re-charge row
            // written by an earlier refund can be refunded again.
            al.Add("HandleType='1'");
            al.Add("isnull(ReturnDeductionNo,'')=''");
            // The same al is reused later for the update that sets HandleType 3, so exactly the
            // rows found here are voided.
            DataTable dtDeduc = DBSelect.SeletDataTable(new string[] { "Prepay_Deduction" }, new string[] { "DeductionCost" }, al, "", true);
            if (dtDeduc.Rows.Count == 0)
                throw new ApplicationException("扣费单不存在或已退费，不能退费！$oDoct_Deduc.DeducRefund: 扣费单 " + DeductionNo + " 处方 " + RecipeNo + " 无有效扣费");
            decimal oldCost = Convert.ToDecimal(dtDeduc.Rows[0]["DeductionCost"]);

            // 退费后数量：处方内序号→数量
            Dictionary<string, decimal> newAmounts = new Dictionary<string, decimal>();
            // For example, "1,0;3,2.5" sets item 1 to 0 and item 3 to 2.5. A repeated item number
            // keeps its last value, and numbers are parsed with a dot as the decimal mark.
            foreach (string item in (DeductionInfo ?? "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split(',');
                decimal amount;
                if (parts.Length != 2 || !decimal.TryParse(parts[1].Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out amount))
                    throw new ApplicationException("退费信息有误！$oDoct_Deduc.DeducRefund: DeductionInfo=" + DeductionInfo);
                newAmounts[parts[0].Trim()] = amount;
            }

            DataTable dt = GetRefeeRecipeDetail(DeductionNo, PatientID, VisitNo, RecipeNo, HospitalID);
            StringBuilder sql = new StringBuilder();
            decimal newCost = 0;
            int changed = 0;
            foreach (DataRow r in dt.Rows)
            {
                string subNo = r["RecipeSubNo"].ToString();
                decimal amount = Convert.ToDecimal(r["Amount"]), fee = Convert.ToDecimal(r["Fee"]);
                decimal newAmount;
                bool listed = newAmounts.TryGetValue(subNo, out newAmount);
                // Each detail row removes its own entry, so any entries left after the loop name
                // items that are not in the recipe.
                newAmounts.Remove(subNo);
                // Items that are not listed, or keep the same quantity, add their full old fee to
                // the new total.
                if (!listed || newAmount == amount)
                {
                    newCost += fee;
                    continue;
                }
                // The unchanged case was handled above, so a new quantity of 0 here refunds the
                // whole item.
                if (newAmount < 0 || newAmount > amount)
                    throw new ApplicationException("第 " + subNo + " 项（" + r["PriceName"] + "）退费后的数量须在 0 与 " + amount.ToString("0.##") + " 之间！$oDoct_Deduc.DeducRefund: 数量 " + newAmount);
                // For example, amount 4, price 2.50, fee 10.00 and new amount 1 give a cost of
                // 2.50 and a fee of 10.00*1/4 = 2.50. Both are rounded to cents.
                decimal newItemCost = Math.Round(newAmount * Convert.ToDecimal(r["Price"]), 2);
                decimal newItemFee = Math.Round(fee * newAmount / amount, 2);
                newCost += newItemFee;
                changed++;
                sql.Append("update oBill_Recipe_Detail_Temp set Amount=" + DAL.DataOper.SqlValue(newAmount) + ",Cost=" + DAL.DataOper.SqlValue(newItemCost) + ",Fee=" + DAL.DataOper.SqlValue(newItemFee)
                    + " where HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "' and RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "' and RecipeSubNo=" + subNo + ";");
            }
            if (newAmounts.Count > 0)
                throw new ApplicationException("处方中没有第 " + string.Join(",", newAmounts.Keys) + " 项！$oDoct_Deduc.DeducRefund: RecipeSubNo " + string.Join(",", newAmounts.Keys));
            // A DeductionInfo that lists only unchanged quantities is rejected, so no refund rows
            // are written for it.
            if (changed == 0)
                throw new ApplicationException("没有需要退费的项目！$oDoct_Deduc.DeducRefund: 扣费单 " + DeductionNo + " 数量未改变");

            // For example, an old cost of 30.00 and a new cost of 12.50 give a refund of 17.50,
            // which is added to the balance.
            decimal refund = oldCost - newCost;
            // The two new deduction numbers share this millisecond stamp and differ by a suffix: 1
            // for the refund row and 2 for the re-charge row.
            string stamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            // In this template, {0} is the deduction number, {1} the cost, {2} the HandleType and
            // {3} the ReturnDeductionNo. string.Format fills them for each inserted row.
            string insert = "insert into Prepay_Deduction (HospitalID,DeductionNo,RecipeNo,PatientID,VisitNo,DeductionCost,DeductionDate,OperatorNo,HandleType,ReturnDeductionNo,sourceFlag) values ('"
                + DAL.DataOper.SqlText(HospitalID) + "','{0}','" + DAL.DataOper.SqlText(RecipeNo) + "','" + DAL.DataOper.SqlText(PatientID) + "','" + DAL.DataOper.SqlText(VisitNo) + "',{1},getdate(),'" + DAL.DataOper.SqlText(WorkerID) + "',{2},{3},0);";
            sql.Append("update Prepay_Deduction set HandleType='3'" + DAL.DataOper.Where(al) + ";");
            // The refund row carries the negated original cost and points back to the original
            // deduction number.
            sql.Append(string.Format(insert, stamp + "1", DAL.DataOper.SqlValue(-oldCost), "2", DAL.DataOper.SqlValue(DeductionNo)));
            // When every item goes to 0, no re-charge row is written and the whole original cost
            // is refunded.
            if (newCost > 0)
                sql.Append(string.Format(insert, stamp + "2", DAL.DataOper.SqlValue(newCost), "1", "NULL"));
            sql.Append("update Pat_PrePay set Balance=Balance+" + DAL.DataOper.SqlValue(refund) + " where HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "' and PatientID='" + DAL.DataOper.SqlText(PatientID) + "';");
            // The item updates, the voiding, the new rows and the balance change are all sent in
            // this one call.
            DAL.CBase.myExecuteNonQuery(sql.ToString());
            return "退费成功，退还预交金 " + refund.ToString("0.00") + " 元。";
        }

        /// <summary>
        /// 处方在药房的处理情况：RecipeNos 为逗号分隔的处方号；HandleFlag 空为已配药、1 已发药、2 已退药，未配药的处方无记录
        /// </summary>
        public static DataTable GetRecipe_IsDrugInfo(string RecipeNos, string VisitNo, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            al.Add("VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "'");
            // RecipeNos goes through DataOper.SqlText before it is split. Empty entries are
            // dropped, so "A,,B" gives in ('A','B') and an empty list gives in ('').
            al.Add("RecipeNo in ('" + string.Join("','", DAL.DataOper.SqlText(RecipeNos).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) + "')");
            return DBSelect.SeletDataTable(new string[] { "Drug_Presc_Record" }, new string[] { "RecipeNo", "isnull(HandleFlag,'') as HandleFlag" }, al, "RecipeNo", true);
        }

        /// <summary>
        /// 退费前检查医保是否已登记该处方：已登记时返回提示，否则为空串
        /// </summary>
        public static string ValidDeducRefund(string PatientID, string VisitNo, string DeductionNo, string RecipeNo, string WorkerID, string HospitalID)
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + DAL.DataOper.SqlText(HospitalID) + "'");
            al.Add("VisitNo='" + DAL.DataOper.SqlText(VisitNo) + "'");
            al.Add("RecipeNo='" + DAL.DataOper.SqlText(RecipeNo) + "'");
            // Rows are sorted by InsuranceNo, so when several registrations exist the message
            // names the smallest number.
            DataTable dt = DBSelect.SeletDataTable(new string[] { "Insurance_Outp_Cost_Detail" }, new string[] { "InsuranceNo" }, al, "InsuranceNo", true);
            if (dt.Rows.Count == 0)
                return "";
            return "处方：" + RecipeNo + " 已在医保登记（医保结算号 " + dt.Rows[0]["InsuranceNo"] + "），请先撤销医保登记再退费。";
        }
    }
}
