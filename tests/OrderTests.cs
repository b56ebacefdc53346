/*
 * Covers the order and fee back end over HTTP, with every precondition seeded by SQL. Page methods
 * are called through Site.Ajax by type name, handlers through form posts, and pages through Get
 * and PostBack. The helpers create a visit and patient, an order with one fee line, a charged
 * recipe or a pharmacy department. Value turns an Ajax answer into its value text or throws on an
 * error object, so most assertions compare plain strings. Several tests repeat a call on a fresh
 * Site without a login and expect an error object. They also pass a wrong HospitalID and expect
 * the session's hospital to be used instead.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 医嘱与费用：开立、修改、删除、取消作废、退药退费、计价与各对话框
    /// </summary>
    public class OrderTests
    {
        /// <summary>
        /// Type and assembly names that Site.Ajax uses to address the page methods of the
        /// order-writing and order-detail pages.
        /// </summary>
        const string AddPage = "Web.oDOCT.oDoct_Order_Add,Web", DetailPage = "Web.oDOCT.oDoct_Order_Detail,Web";
        static readonly Random Rnd = new Random();
        /// <summary>
        /// Random is not thread-safe, hence the lock; results are the prefix plus 8 digits.
        /// </summary>
        static string Uid(string p) { lock (Rnd) return p + Rnd.Next(10000000, 99999999); }

        /// <summary>就诊（费别自费，就诊日期为 daysAgo 天前）与患者</summary>
        static string Visit(string pid, int daysAgo = 0, string feeType = "自费")
        {
            string vn = Uid("V");
            // The patient is inserted only when missing, so two visits can share one patient;
            // VisitDate is daysAgo days before now.
            Site.Sql($"if not exists (select 1 from Pat_Master_Info where PatientID='{pid}') insert into Pat_Master_Info (HospitalID,PatientID,Name,Sex) values ('1','{pid}',N'王五',N'男');" +
                $"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,VisitDate,Dept,Doctor) values ('1','{vn}','{pid}',N'王五',N'男','40',N'{feeType}',dateadd(day,-{daysAgo},getdate()),'0101','1001')");
            return vn;
        }

        /// <summary>一条医嘱及一条费用（单价 price，数量 amount）</summary>
        static void Order(string vn, string pid, int no, string flag, string recipe = "1", string cls = "A", string code = "D01", int duration = 3, decimal amount = 2, decimal price = 5)
        {
            // RecipeSubNo takes the order number; Cost and Fee are price × amount, 10 with the
            // defaults 5 and 2.
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,PatientID,RecipeNo,OrderClass,OrderCode,OrderText,Amount,Unit,Duration,Frequecy,Dept,Doctor,OrderFlag,BillFlag) " +
                $"values ('1','{vn}',{no},1,'{pid}','{recipe}','{cls}','{code}',N'阿莫西林',{amount},N'盒',{duration},'bid','0101','1001','{flag}','1');" +
                $"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PatientID,RecipeNo,RecipeSubNo,PriceClass,PriceCode,PriceName,Unit,Price,Amount,Cost,Fee,PerformDept,FeeFlag) " +
                $"values ('1','{vn}',{no},1,1,'{pid}','{recipe}',{no},'{cls}','{code}',N'阿莫西林',N'盒',{price},{amount},{price * amount},{price * amount},'0101','0')");
        }

        /// <summary>处方已收费：收费主记录、收费处方与有效发票</summary>
        static void Charge(string vn, string recipe)
        {
            // One ID serves as both the bill and the invoice number, linking the recipe to a bill
            // and to an invoice with FeeFlag 1.
            string bill = Uid("B");
            Site.Sql($"insert into obill_master (HospitalID,oBillID,FeeDate) values ('1','{bill}','2024-05-01 10:00:00');" +
                $"insert into obill_recipe_master (HospitalID,oBillID,VisitNo,RecipeNo,InvoiceNo) values ('1','{bill}','{vn}','{recipe}','{bill}');" +
                $"insert into obill_Invoice (HospitalID,InvoiceNo,oBillID,FeeFlag) values ('1','{bill}','{bill}',1)");
        }

        /// <summary>本测试自己的西药房（库存类别 1）</summary>
        static void Pharmacy() => Site.Sql("if not exists (select 1 from G_B_Dept where HospitalID='1' and DeptID='0300') insert into G_B_Dept (HospitalID,DeptID,DeptName,ClinicFlag,OutInFlag,StockDeptClass,DrugFlag) values ('1','0300',N'西药房','4',2,'1','2')");

        /// <summary>
        /// Throws with the raw error text when the answer holds an error object, otherwise returns
        /// the text of the value property, so a server-side failure fails the test with its
        /// message.
        /// </summary>
        static string Value(JsonElement r) =>
            r.TryGetProperty("error", out var e) && e.ValueKind == JsonValueKind.Object ? throw new Exception(e.GetRawText()) : r.GetProperty("value").ToString();

        static string One(string sql) => Site.Sql(sql).Rows[0][0].ToString();

        static async Task<string> Post(Site s, string path, Dictionary<string, string> form)
        {
            // Passes an empty OK page where PostBack takes the previous page, and returns only the
            // response body.
            var page = await s.PostBack(path, new Site.Page(HttpStatusCode.OK, "", ""), form);
            return page.Html;
        }

        [Fact]
        public async Task GridButtonIconsOfTheOrderPagesAreServed()
        {
            var s = await Site.Doctor();
            // Both the normal and the DisImg (disabled) icons of the grid buttons must be served.
            foreach (var icon in new[] { "dot_6", "delete", "add", "chongxiao", "DisImg/dot_6", "DisImg/delete", "DisImg/add" })
                Assert.Equal(HttpStatusCode.OK, (await s.Get("/Image/Gridbutton/" + icon + ".gif")).Status);
        }

        [Fact]
        public async Task OrderPageOpensWithVisitNumbersAndDictionaries()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            // Order 1 sits in recipe 4, so the page offers 2 as the next order number and 5 as the
            // next recipe number.
            Order(vn, pid, 1, "1", "4");
            var page = await s.Get("/oDoct/oDoct_Order_Add.aspx?VisitNo=" + vn);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("value=\"项目类\"", page.Html);
            Assert.Matches("id=\"h_MaxOrderNo\"[^>]*value=\"2\"", page.Html);
            Assert.Matches("id=\"h_MaxRecipeNo\"[^>]*value=\"5\"", page.Html);
            Assert.Contains("FreqCounter=\"2\"", page.Html);
            Assert.Contains("口服", page.Html);
            // Renaming the parameter leaves it unfindable, and the page must still open; finally
            // restores the name so other tests see it again.
            Site.Sql("update G_B_Parameter set ParaName=N'合理用药服务地址-' where ParaName=N'合理用药服务地址'");   // 未配置合理用药服务地址
            try { Assert.Equal(HttpStatusCode.OK, (await s.Get("/oDoct/oDoct_Order_Add.aspx?VisitNo=" + vn)).Status); }
            finally { Site.Sql("update G_B_Parameter set ParaName=N'合理用药服务地址' where ParaName=N'合理用药服务地址-'"); }
        }

        [Fact]
        public async Task SaveOrderWritesOrdersAndFeesOnceAndRegistersThePassCheck()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            // Comma-separated order and fee records each end with '|'; the fee record prices 2
            // boxes at 12.5, giving 25.
            string order = $"{vn},{pid},1,1,1,A,D01,阿莫西林,0.25g,2,盒,0.5,g,口服,3,日,bid,2,1,日,0101,0101,1001,1,1,|";
            string fee = $"{vn},{pid},1,1,1,1,1,A,D01,阿莫西林,0.25g,盒,12.5,2,25,25,0101,|";
            // 医院取登录者的，不取所传的
            Assert.Equal("1", Value(await s.Ajax(AddPage, "SaveOrder", new { strOrder = order, strFee = fee, HospitalID = "2", DrugPASS_Regist = "无警示" })));
            Assert.Equal("1", One($"select HospitalID from oDoct_Order where VisitNo='{vn}'"));
            Assert.Equal("阿莫西林|1|25.00", One($"select o.OrderText+'|'+o.OrderFlag+'|'+convert(varchar(20),f.Fee) from oDoct_Order o inner join oDoct_Fee_Detail f on o.VisitNo=f.VisitNo and o.OrderNo=f.OrderNo where o.VisitNo='{vn}'"));
            // A non-empty DrugPASS_Regist text records one check row for the visit.
            Assert.Equal("1", One($"select count(*) from DrugPASS_Regist where VisitNo='{vn}'"));
            // Saving the same order again is refused as already existing.
            Assert.Contains("已存在", Value(await s.Ajax(AddPage, "SaveOrder", new { strOrder = order, strFee = fee, HospitalID = "1", DrugPASS_Regist = "" })));
        }

        [Theory]
        [InlineData("1", false, "1")]
        [InlineData("3", false, "已执行")]
        [InlineData("1", true, "已收费")]
        public async Task OnlyNewUnchargedOrdersAreChangedOrDeleted(string flag, bool charged, string expected)
        {
            // Cases: a new, uncharged order is updated and deleted with answer 1; an executed
            // order (flag 3) or a charged recipe is refused with the matching message.
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            Order(vn, pid, 1, flag);
            Order(vn, pid, 2, flag);
            if (charged) Charge(vn, "1");
            // Changes only the text and amount of order 1; the other fields are sent empty.
            string order = $"{vn},{pid},1,1,1,A,D01,阿莫西林胶囊,,3,盒,,,,,,,,,,0101,0101,1001,1,,|";
            Assert.Contains(expected, Value(await s.Ajax(AddPage, "SaveUpdateOrder", new { VisitNo = vn, OrderNo = "1", OrderSubNo = "1", strOrder = order, strFee = "", HospitalID = "1" })));
            // A fresh Site has no login, so the call returns an error object.
            Assert.Equal(JsonValueKind.Object, (await new Site().Ajax(DetailPage, "DeleteOrder", new { VisitNo = vn, OrderNo = "2", OrderSubNo = "1", HospitalID = "1" })).GetProperty("error").ValueKind);
            Assert.Contains(expected, Value(await s.Ajax(DetailPage, "DeleteOrder", new { VisitNo = vn, OrderNo = "2", OrderSubNo = "1", HospitalID = "2" })));   // 医院取自会话
            // On success one row remains, with the new text; on refusal both original rows are
            // still there.
            Assert.Equal(expected == "1" ? "阿莫西林胶囊|1" : "阿莫西林|2", One($"select max(OrderText)+'|'+convert(varchar(5),count(*)) from oDoct_Order where VisitNo='{vn}'"));
        }

        [Fact]
        public async Task SaveUpdateOrderRecipeReplacesTheWholeRecipe()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            Order(vn, pid, 1, "1");
            Order(vn, pid, 2, "1");
            string order = $"{vn},{pid},1,1,1,A,D02,头孢,,1,盒,,,,,,,,,,0101,0101,1001,1,,|";
            // Recipe 1 is replaced by one new order with an empty fee string, leaving one order
            // and no fee rows.
            Assert.Equal("1", Value(await s.Ajax(AddPage, "SaveUpdateOrderRecipe", new { VisitNo = vn, OrderNo = "1", OrderSubNo = "1", strOrder = order, strFee = "", HospitalID = "1", RecipeNo = "1" })));
            Assert.Equal("头孢|1|0", One($"select max(OrderText)+'|'+convert(varchar(5),count(*))+'|'+(select convert(varchar(5),count(*)) from oDoct_Fee_Detail where VisitNo='{vn}') from oDoct_Order where VisitNo='{vn}'"));
        }

        [Fact]
        public async Task DetailGridShowsStatesAndCancelUndoesTheVoiding()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            // Recipes 1 and 3 are voided (flag 6) and recipe 2 is executed; only recipe 3 is
            // charged.
            Order(vn, pid, 1, "6", "1");
            Order(vn, pid, 2, "3", "2");
            Order(vn, pid, 3, "6", "3");
            Charge(vn, "3");
            var page = await s.Get("/oDoct/oDoct_Order_Detail.aspx?VisitNo=" + vn);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            // Only recipe 1, voided but not charged, offers the undo link.
            Assert.Equal(1, System.Text.RegularExpressions.Regex.Matches(page.Html, "title='取消作废'").Count);
            Assert.Contains("医嘱改费用", page.Html);
            Assert.Contains("Amount=\"2\"", page.Html);
            Assert.Contains("Price=\"5\"", page.Html);
            Assert.Equal(JsonValueKind.Object, (await new Site().Ajax(DetailPage, "CancelOrder", new { VisitNo = vn, RecipeNo = "1", HospitalID = "1" })).GetProperty("error").ValueKind);
            // Undoing the void of recipe 1 returns its flag to 1, despite the wrong HospitalID.
            Assert.Equal("1", Value(await s.Ajax(DetailPage, "CancelOrder", new { VisitNo = vn, RecipeNo = "1", HospitalID = "2" })));
            Assert.Equal("1", One($"select OrderFlag from oDoct_Order where VisitNo='{vn}' and OrderNo=1"));
            // A charged recipe cannot be un-voided, and a recipe that was never voided is refused.
            Assert.Contains("已收费", Value(await s.Ajax(DetailPage, "CancelOrder", new { VisitNo = vn, RecipeNo = "3", HospitalID = "1" })));
            Assert.Contains("没有作废", Value(await s.Ajax(DetailPage, "CancelOrder", new { VisitNo = vn, RecipeNo = "2", HospitalID = "1" })));
        }

        [Theory]
        [InlineData("charge", "1")]
        [InlineData("deduct", "1")]
        [InlineData("deductVoid", "0")]
        public async Task ValidReFeeTellsWhetherTheRecipeIsCharged(string how, string expected)
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            if (how == "charge") Charge(vn, "1");
            else Site.Sql($"insert into Prepay_Deduction (HospitalID,DeductionNo,PatientID,VisitNo,RecipeNo,HandleType) values ('1','{Uid("D")}','{pid}','{vn}','1',{(how == "deduct" ? 1 : 9)})");
            Assert.Equal(expected, Value(await s.Ajax(DetailPage, "ValidReFee", new { VisitNo = vn, RecipeNo = "1", HospitalID = "1" })));
        }

        [Fact]
        public async Task RecipeFeeLimitCountsPageAndSavedDrugFees()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            Order(vn, pid, 1, "1", "1", price: 30);   // 已开 60
            Order(vn, pid, 2, "5", "1", price: 100);  // 作废的不计
            Order(vn, pid, 3, "1", "2", "E", "T01", price: 100);  // 治疗不计
            // RecipeFee pairs a recipe number with its fee on the page. Recipe 1 has 50 on the
            // page plus 60 saved, 110 in all, which is over MaxFee 100, so it is named in the
            // answer.
            Assert.Equal("处方号：1 (药品费用为：110.000)", Value(await s.Ajax(AddPage, "GetCheckMaxRecipeFee", new { RecipeFee = "1,50|2,20|", MaxFee = "100", VisitNo = vn, HospitalID = "1" })));
            // Recipe 2 has 20 on the page and only a treatment fee saved, so it stays under the
            // limit and the answer is empty.
            Assert.Equal("", Value(await s.Ajax(AddPage, "GetCheckMaxRecipeFee", new { RecipeFee = "2,20|", MaxFee = "100", VisitNo = vn, HospitalID = "1" })));
        }

        [Theory]
        [InlineData(30, true)]
        [InlineData(1, false)]
        public async Task LastDrugDateIsGivenWhileTheLastSupplyLasts(int duration, bool given)
        {
            var s = await Site.Doctor();
            // The old visit is two days back and the current one is today, both for the same
            // patient.
            string pid = Uid("P"), old = Visit(pid, 2), vn = Visit(pid);
            Order(old, pid, 1, "3", duration: duration);
            string r = Value(await s.Ajax(AddPage, "GetLastDurgDate", new { MaxMedicationAdvance = "0", PatientID = pid, DrugClass = "A", DrugCode = "D01", HospitalID = "1", BillFlag = "1", VisitNo = vn, OrderNo = "1", OrderSubNo = "1" }));
            // An executed 30-day supply from two days ago still lasts, so that visit's date is
            // returned; a 1-day supply has run out.
            Assert.Equal(given ? DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd") : "", r);
        }

        [Fact]
        public async Task PricesFollowTheFeeTypeAndThePerformDepartment()
        {
            var s = await Site.Doctor();
            string code = Uid("C");
            // A fee type with numerator 1 and denominator 2 charges half the cost.
            Site.Sql($"insert into G_B_Fee_Type (HospitalID,FeeType,PriceNumerator,PriceDenominator) values ('1',N'{code}',1,2);" +
                $"insert into Price_List (HospitalID,Class,Code,Name,Unit,Price,outpInvoiceClass,PerformDept) values ('1','E','{code}',N'换药',N'次',10,'ZL','+');" +
                $"insert into Price_List (HospitalID,Class,Code,Name,Unit,Price,outpInvoiceClass,PerformDept) values ('1','F','{code}',N'纱布',N'块',1.5,'CL','0102');" +
                $"insert into Price_VS_Clinic (HospitalID,ClinicClass,ClinicCode,PriceClass,PriceCode,Amount) values ('1','E','{code}','E','{code}',1);" +
                $"insert into Price_VS_Clinic (HospitalID,ClinicClass,ClinicCode,PriceClass,PriceCode,Amount) values ('1','E','{code}','F','{code}',4);" +
                $"insert into Administration_Default_Fee (HospitalID,IDClass,ClinicClass,ClinicCode) values ('1','{code}','E','{code}')");
            // Records end with price, amount, cost, fee, department and invoice class. 换药 is 10 ×
            // 1 = 10, charged 5; 纱布 is 1.5 × 4 = 6, charged 3. The '+' department of 换药 comes back
            // as 0101.
            string expected = $"-1,-1,E,{code},E,{code},换药,,次,10,1,10,5,0101,内科门诊,ZL|-1,-1,E,{code},F,{code},纱布,,块,1.5,4,6,3,0102,外科门诊,CL|";
            Assert.Equal(expected, Value(await s.Ajax(AddPage, "GetPriceDetail", new { FeeType = code, ClinicClass = "E", ClinicCode = code, ClinicSpec = "", ClinicUnit = "", HospitalID = "1" })));
            // The handler with Flag 1 must return the same text as GetPriceDetail.
            Assert.Equal(expected, await Post(s, "/oDoct/oDoct_OrderTempPricesHandler.ashx", new() { ["Flag"] = "1", ["param"] = $"-1,-1,E,{code}", ["FeeType"] = code }));
            Assert.StartsWith($"-1,-1,E,{code},E,{code},换药", Value(await s.Ajax(AddPage, "GetDefaultPrice", new { FeeType = code, IDBill = "1", IDClass = code, HospitalID = "1" })));
            // With IDBill 0, no default fee is returned.
            Assert.Equal("", Value(await s.Ajax(AddPage, "GetDefaultPrice", new { FeeType = code, IDBill = "0", IDClass = code, HospitalID = "1" })));
            var fd = await s.Get($"/oDoct/oDoct_OrderFeeDetail.aspx?ClinicClass=E&ClinicCode={code}&FeeType={code}");
            // The page prints the same records HTML-encoded, except that apostrophes stay literal.
            Assert.Contains(WebUtility.HtmlEncode(expected).Replace("&#39;", "'"), fd.Html);
            var pd = await s.Get($"/oDoct/oDoct_OrderPriceDetail.aspx?ClinicClass=E&ClinicCode={code}");
            Assert.Contains("submitData=\"E," + code + ",ZL,+\"", pd.Html);   // 价表类别须是诊疗项目类别（首次提交的查询如此关联）
            Assert.Contains("换药", pd.Html);
        }

        [Fact]
        public async Task DrugChecksStockDepartmentsRoutesAndDiagnoses()
        {
            var s = await Site.Doctor();
            string code = Uid("D"), pid = Uid("P"), vn = Visit(pid);
            Site.Sql($"insert into DrugPASS_Rule (HospitalID,DrugCode,DrugSpec,Administration,WarnLevel,WarnText) values ('1','{code}','0.25g','',2,N'孕妇慎用');" +
                $"insert into DrugPASS_Rule (HospitalID,DrugCode,DrugSpec,Administration,WarnLevel,WarnText) values ('1','{code}','0.25g',N'静脉滴注',3,N'禁止静滴');" +
                $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','{code}',N'阿莫西林','0.25g',N'盒',12);" +
                $"insert into Drug_Stock (HospitalID,StorageDept,DrugCode,DrugSpec,Unit,Quantity) values ('1','0301','{code}','0.25g',N'盒',40);" +
                $"insert into Drug_Stock (HospitalID,StorageDept,DrugCode,DrugSpec,Unit,Quantity) values ('1','0201','{code}','0.25g',N'盒',0);" +
                $"insert into Order_Administration_Count (HospitalID,OrderCode,Administration,[COUNT]) values ('1','{code}',N'口服',2);" +
                $"insert into Order_Administration_Count (HospitalID,OrderCode,Administration,[COUNT]) values ('1','{code}',N'静脉滴注',1);" +
                $"insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc) values ('1','{vn}',1,'J06',N'上呼吸道感染')");
            // The spec '0.25g--1' still matches the 0.25g rules; with route 口服, only the rule with
            // no route applies, so one row comes back.
            var pass = await s.Ajax(AddPage, "Get_DrugPASS", new { DrugCode = code, DrugSpec = "0.25g--1", Administration = "口服" });
            Assert.Equal("孕妇慎用", pass.GetProperty("value").GetProperty("Rows")[0].GetProperty("WarnText").GetString());
            Assert.Equal(1, pass.GetProperty("value").GetProperty("Rows").GetArrayLength());
            // A bare spec with an empty route yields an error object instead of rows.
            Assert.Equal(JsonValueKind.Object, (await s.Ajax(AddPage, "Get_DrugPASS", new { DrugCode = code, DrugSpec = "0.25g", Administration = "" })).GetProperty("error").ValueKind);
            // Only the department holding stock is listed, 0301 with 40; 0201 holds 0.
            Assert.Equal("0301,门诊收费处,40|", Value(await s.Ajax(AddPage, "GetPriceDept", new { PriceClass = "A", PriceCode = code, PriceSpec = "0.25g", PriceUnit = "盒" })));
            // The handler lists the routes counted for the drug, comma-joined.
            Assert.Equal("静脉滴注,口服", await Post(s, "/oDoct/oDoct_Order_Add.ashx", new() { ["OrderCode"] = code }));
            Assert.Equal("J06,上呼吸道感染|", Value(await s.Ajax(AddPage, "GetPatDiag", new { VisitNo = vn, HospitalID = "1" })));
        }

        [Fact]
        public async Task TemplatesAndThePreviousVisitBringOrdersWithFees()
        {
            var s = await Site.Doctor();
            // t is a bare 8-digit template number shared by the drug and clinic templates.
            string t = Uid(""), code = Uid("D"), pid = Uid("P"), old = Visit(pid, 7);
            Pharmacy();
            Site.Sql(
                $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price,PerformDept) values ('1','A','{code}',N'板蓝根','10g',N'袋',2,'');" +
                $"insert into Doct_Drug_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit) " +
                $"values ('1','{t}',1,1,'A','{code}',N'板蓝根','10g',N'袋',10,'g',N'口服',3,N'日','tid',3,1,N'日');" +
                $"insert into Clinic_Item (HospitalID,ClinicNo,ClinicClass,ClinicCode,ClinicName) values ('1',{Rnd.Next(100000, 999999)},'A','{code}',N'板蓝根冲剂');" +
                $"insert into Doct_Clinic_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemClass,ItemCode) values ('1','{t}',1,'A','{code}')");
            Order(old, pid, 1, "3", cls: "A", code: code);
            // Detail record, '@', then fee record. Price 2 × 1 = 2 is charged in full, at
            // department 0300 seeded by Pharmacy, while the price list's PerformDept is empty.
            Assert.Equal($"1,1,A,{code},板蓝根,10g,袋,10,g,口服,3,日,tid,3,1,日|@1,1,A,{code},A,{code},板蓝根,10g,袋,2,1,2,2,0300,西药房,|",
                Value(await s.Ajax(AddPage, "GetVisitDrugTemp", new { TempletNo = t, FeeType = "自费" })));
            // The clinic template's fee record goes to 0101 instead.
            Assert.Equal($"1,0,A,{code},板蓝根冲剂,,,,,,,,,,,|@1,0,A,{code},A,{code},板蓝根,10g,袋,2,1,2,2,0101,内科门诊,|",
                Value(await s.Ajax(AddPage, "GetVisitClinicTemp", new { TempletNo = t, FeeType = "自费" })));
            // The previous visit's order comes back first; Order always names it 阿莫西林.
            Assert.StartsWith($"1,1,A,{code},阿莫西林,,盒,", Value(await s.Ajax(AddPage, "GetPreVisitTemplet", new { VisitNo = old, FeeType = "自费" })));
        }

        [Fact]
        public async Task ExecutedRecipeIsChangedAndDrugsAreReturned()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            // An executed order of 4 boxes whose recipe is not charged yet.
            Order(vn, pid, 1, "3", amount: 4);
            var page = await s.Get($"/oDoct/oDoct_Order_Update.aspx?VisitNo={vn}&PatientID={pid}&RecipeNo=1&OrderNo=1&OrderSubNo=1");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("门诊医嘱", page.Html);
            Assert.Contains("name='txtNewAmount' value='4'", page.Html);
            const string U = "Web.oDOCT.oDoct_Order_Update,Web";
            // Builds the SaveUpdate arguments: strFee '1,1,1,n|' carries the new amount n, and
            // strOrder the frequency and duration.
            object Args(string drugFlag, string fee, string newRecipe, string order = "1,1,tid,3,1,日,5|") => new { VisitNo = vn, PatientID = pid, RecipeNo = "1", Flag = 0, DrugFlag = drugFlag, strOrder = order, strFee = fee, strNewRecipe = newRecipe, DrugAmountChange = "1" };
            // Reducing the amount before the recipe is charged is refused.
            Assert.Contains("尚未收费", Value(await s.Ajax(U, "SaveUpdate", Args("2", "1,1,1,3|", ""))));
            Charge(vn, "1");
            // An amount of 5, above the 4 dispensed, is refused.
            Assert.Contains("数量不正确", Value(await s.Ajax(U, "SaveUpdate", Args("2", "1,1,1,5|", ""))));
            Assert.Equal("1", Value(await s.Ajax(U, "SaveUpdate", Args("2", "1,1,1,3|", ""))));
            // Frequency tid and duration 5 are saved, and 4 − 3 = 1 box at 5 is returned.
            Assert.Equal("tid|5|1.0000|5.00", One($"select o.Frequecy+'|'+convert(varchar(5),o.Duration)+'|'+convert(varchar(20),d.Amount)+'|'+convert(varchar(20),d.Cost) from oDoct_Order o, Drug_ReRecipe_Detail d where o.VisitNo='{vn}' and d.VisitNo='{vn}'"));
            page = await s.Get($"/oDoct/oDoct_Order_Update.aspx?VisitNo={vn}&PatientID={pid}&RecipeNo=1&OrderNo=1&OrderSubNo=1");
            Assert.Contains("name='txtNewAmount' value='3'", page.Html);
            // 并分单退药：原处方全退，余量以新处方重开（带改后的频次与天数）
            Assert.Equal("1", Value(await s.Ajax(U, "SaveUpdate", Args("1", "1,1,1,2|", "2", "1,1,qd,1,1,日,7|"))));
            // Recipe 1 ends voided (6) with 1 + 3 = 4 boxes returned in all. The new recipe 2
            // holds 2 boxes costing 10.00, with qd for 7.
            Assert.Equal("6,4|1,2.0000,10.00,qd,7", One($"select (select OrderFlag+','+convert(varchar(5),(select cast(sum(Amount) as int) from Drug_ReRecipe_Detail where VisitNo='{vn}')) from oDoct_Order where VisitNo='{vn}' and RecipeNo='1')+'|'+o.OrderFlag+','+convert(varchar(20),f.Amount)+','+convert(varchar(20),f.Cost)+','+o.Frequecy+','+convert(varchar(5),o.Duration) from oDoct_Order o inner join oDoct_Fee_Detail f on f.VisitNo=o.VisitNo and f.OrderNo=o.OrderNo and f.RecipeNo='2' where o.VisitNo='{vn}' and o.RecipeNo='2'"));
        }

        [Theory]
        [InlineData("1", "NewRow=\"Yes\"")]
        [InlineData("0", "DisImg/delete.gif")]
        public async Task OrderFeeGridAndFeeDeletion(string entr, string mark)
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            Order(vn, pid, 1, "1");
            // EntrFlag 1 marks rows as new for editing; 0 shows the disabled delete icon.
            var page = await s.Get($"/oDoct/oDoct_Order_Fee.aspx?VisitNo={vn}&OrderNo=1&OrderSubNo=1&EntrFlag={entr}");
            Assert.Contains(mark, page.Html);
            Assert.Contains("OrderItemNo=\"1\"", page.Html);
            const string F = "Web.oDOCT.oDoct_Order_Fee,Web";
            Assert.Equal(JsonValueKind.Object, (await new Site().Ajax(F, "Delete", new { VisitNo = vn, OrderNo = "1", OrderSubNo = "1", OrderItemNo = "1", HospitalID = "1" })).GetProperty("error").ValueKind);
            Assert.Equal("1", Value(await s.Ajax(F, "Delete", new { VisitNo = vn, OrderNo = "1", OrderSubNo = "1", OrderItemNo = "1", HospitalID = "2" })));
            // Deleting the same fee line a second time reports that it no longer exists.
            Assert.Contains("不存在", Value(await s.Ajax(F, "Delete", new { VisitNo = vn, OrderNo = "1", OrderSubNo = "1", OrderItemNo = "1", HospitalID = "1" })));
        }

        [Fact]
        public async Task VisitFeeListIsPagedAndReloaded()
        {
            var s = await Site.Doctor();
            string pid = Uid("P"), vn = Visit(pid);
            // Fee 7 × 2 = 14 on the first load.
            Order(vn, pid, 1, "1", price: 7);
            var page = await s.Get("/oDoct/oDoct_Fee_Child.aspx?VisitNo=" + vn);
            Assert.Contains(">1</th>", page.Html);
            Assert.Contains("正常交费", page.Html);
            Order(vn, pid, 2, "1", price: 9);
            // The refresh button posts back with the previous page, after which the second order's
            // fee of 9 × 2 = 18.00 appears.
            page = await s.PostBack("/oDoct/oDoct_Fee_Child.aspx?VisitNo=" + vn, page, new() { ["btn_Flush"] = "刷新" });
            Assert.Contains(">2</th>", page.Html);
            Assert.Contains("18.00", page.Html);
        }

        [Fact]
        public async Task FeeAndPriceDialogsPrepareClassesAndDepartments()
        {
            var s = await Site.Doctor();
            Pharmacy();
            var fu = await s.Get("/oDoct/oDoct_OrderFeeUpdate.aspx");
            Assert.Contains("<option value=\"E\">治疗费</option>", fu.Html);
            // The department list is embedded as HTML-encoded JSON and must include the pharmacy
            // seeded above.
            Assert.Contains(WebUtility.HtmlEncode("{\"DeptID\":\"0300\",\"DeptName\":\"西药房\"}"), fu.Html);
            Assert.Contains("value=\"2\"", fu.Html);
            var pu = await s.Get("/oDoct/oDoct_OrderPriceUpdate.aspx");
            Assert.Contains("<option value=\"F\">材料费</option>", pu.Html);
            Assert.Contains("value=\"内科门诊\"", pu.Html);
        }

        [Fact]
        public async Task ClinicItemIsPickedIntoHiddenFields()
        {
            var s = await Site.Doctor();
            int no = Rnd.Next(1000000, 9999999);
            // Clearing classes 0 and 1 first makes the seeded item the only class-0 row, so it is
            // row 0 of the grid.
            Site.Sql($"delete from Clinic_Item where ClinicClass in ('0','1');insert into Clinic_Item (HospitalID,ClinicNo,ClinicClass,ClinicCode,ClinicName) values ('1',{no},'0','{no}',N'血常规{no}'),('1',{no + 1},'1','{no}',N'换药{no}')");
            var page = await s.Get("/oDoct/oDoct_Clinic_ItemCodeAndClass.aspx?OrderClass=0&EntranceFlag=1");
            Assert.Contains("血常规" + no, page.Html);
            Assert.DoesNotContain("换药" + no, page.Html);   // 只列所请求类别的项目
            // DoubleClick$0 is the grid event for row 0; the answer closes the dialog and fills in
            // the picked name.
            page = await s.PostBack("/oDoct/oDoct_Clinic_ItemCodeAndClass.aspx?OrderClass=0&EntranceFlag=1", page, new() { ["__EVENTARGUMENT"] = "DoubleClick$0" }, "GridViewDrug");
            Assert.Contains("CloseWin();", page.Html);
            Assert.Contains("value=\"血常规" + no + "\"", page.Html);
        }

        [Theory]
        [InlineData("/oDoct/oDoct_OrderWrite.aspx", "drop_TimeUnit")]
        [InlineData("/oDoct/oDoct_Order_Child.aspx", "form1")]
        public async Task ShellPagesOpen(string path, string control)
        {
            var page = await (await Site.Doctor()).Get(path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains(control, page.Html);
        }

        [Fact]
        public async Task StubHandlersKeepTheirAnswers()
        {
            var s = await Site.Doctor();
            // Expected fixed answers from the two handlers for these posts.
            Assert.Equal("Hello World", await Post(s, "/oDoct/oDoct_OrderPriceDel.ashx", new() { ["SubmitData"] = "1" }));
            Assert.Equal("", await Post(s, "/oDoct/oDoct_OrderHandler.ashx", new() { ["EntranceFlag"] = "1" }));
        }
    }
}
