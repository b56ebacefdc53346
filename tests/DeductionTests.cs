/*
 * Tests prepay deduction, fee affirmation and refunds at the HTTP level, without a browser. It
 * checks page HTML, hidden fields, AjaxPro methods and the `oDoct_DeduHandler.aspx` actions chosen
 * by `Flag`. `Make` seeds one patient with a prepay of 100 and a visit. It also adds a
 * registration type and an invoice class, plus three recipes (drug, exam application and
 * registration fee) and one deduction for the drug recipe. `Hidden` and `Row` pull values out of
 * HTML with regular expressions, and `Handler` posts forms to the handler. Tests that change
 * shared parameter rows put them back in `finally`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 预交金扣款、费用确认与退费
    /// </summary>
    public class DeductionTests
    {
        /// <summary>
        /// 造数：病人 PatientID（卡 CardNo，预交金 100），今天已就诊（状态 6）的就诊 VisitNo，医生 1001 开的药品处方 DrugRecipeNo（两项：2×3.00、1×4.00，
        /// 执行科室 PerformDept，已扣费 DeductionNo，扣费 10.00）、检查申请处方 ExamRecipeNo（1×20.00）、挂号费处方 RegistRecipeNo（挂号类别 T 的挂号费 G）
        /// </summary>
        record Case(string Id, string PatientID, string CardNo, string VisitNo, string DrugRecipeNo, string ExamRecipeNo, string RegistRecipeNo, string DeductionNo, string PerformDept);

        /// <summary>
        /// Recipe numbers start with 1, 2 and 3 followed by the same id, which fixes their sort
        /// order (used by the sort test). The drug recipe is 2×3 + 1×4 = 10, matching the 10.00
        /// deduction. The exam is 1×20 with `ApplyClass` "1`. The registration fee line uses code
        /// G{id}, the `RegistCode` of type T{id}. All lines use invoice class code {id}.
        /// </summary>
        static Case Make()
        {
            string id = Guid.NewGuid().ToString("N")[..9], p = "P" + id, v = "V" + id, h = "1";
            var c = new Case(id, p, "C" + id, v, "1" + id, "2" + id, "3" + id, "D" + id, "K" + id);
            // A null `apply` leaves `ApplyNo` and `ApplyClass` NULL. Otherwise `ApplyNo` becomes
            // 'A' plus the recipe number and `ApplyClass` takes the given value.
            string Master(string r, string apply) =>
                $"insert into oBill_Recipe_Master_Temp (HospitalID,VisitNo,RecipeNo,PatientID,Name,Sex,FeeType,VisitDate,OrderDept,OrderDoctor,SourceFlag,ItemSet,ApplyNo,ApplyClass) values ('{h}','{v}','{r}','{p}',N'病人{id}',N'男',N'自费',getdate(),'0101','1001',0,'0',{(apply == null ? "NULL,NULL" : $"'A{r}','{apply}'")});";
            string Line(string r, int sub, string cls, string code, string name, decimal price, decimal amount, string dept, string inv) =>
                $"insert into oBill_Recipe_Detail_Temp (HospitalID,VisitNo,RecipeNo,RecipeSubNo,PriceClass,PriceCode,PriceName,PriceSpec,Unit,Price,Amount,Cost,Fee,PerformDept,InvoiceClass,ItemSet) values ('{h}','{v}','{r}',{sub},'{cls}','{code}',N'{name}','s','u',{price},{amount},{price * amount},{price * amount},'{dept}','{inv}','0');";
            Site.Sql($"insert into Pat_Master_Info (HospitalID,PatientID,Name,Sex,FeeType,CardNo) values ('{h}','{p}',N'病人{id}',N'男',N'自费','{c.CardNo}');"
                + $"insert into Pat_PrePay (HospitalID,PatientID,Balance) values ('{h}','{p}',100);"
                + $"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,RegistStatus,VisitDate,Doctor,oBillID) values ('{h}','{v}','{p}',N'病人{id}','6',getdate(),'1001','B{id}');"
                + $"insert into Regist_Type (HospitalID,RegistType,RegistClass,RegistCode,RegistSpec,RegistUnit,ClinicClass,ClinicCode,ClinicSpec,ClinicUnit) values ('{h}','T{id}','I','G{id}','s','u','I','Z{id}','s','u');"
                + $"insert into G_B_oBill_Invoice_Class (HospitalID,ClassCode,ClassName) values ('{h}','{id}',N'西药费{id}');"
                + Master(c.DrugRecipeNo, null) + Line(c.DrugRecipeNo, 1, "A", "A" + id, "药甲", 3, 2, c.PerformDept, id) + Line(c.DrugRecipeNo, 2, "A", "B" + id, "药乙", 4, 1, c.PerformDept, id)
                + Master(c.ExamRecipeNo, "1") + Line(c.ExamRecipeNo, 1, "D", "E" + id, "检查", 20, 1, "0102", id)
                + Master(c.RegistRecipeNo, null) + Line(c.RegistRecipeNo, 1, "I", "G" + id, "挂号费", 5, 1, "0101", id)
                + $"insert into Prepay_Deduction (HospitalID,DeductionNo,PatientID,VisitNo,RecipeNo,DeductionCost,DeductionDate,OperatorNo,HandleType,sourceFlag) values ('{h}','{c.DeductionNo}','{p}','{v}','{c.DrugRecipeNo}',10,getdate(),'1001',1,0);");
            return c;
        }

        /// <summary>
        /// The `id` attribute must come before `value` in the same tag. When nothing matches, group
        /// 1 is empty and the method returns "".
        /// </summary>
        static string Hidden(string html, string id) => WebUtility.HtmlDecode(Regex.Match(html, "id=\"" + id + "\"[^>]*value=\"([^\"]*)\"").Groups[1].Value);

        /// <summary>表格 grv 中含 key 的行：(行的开始标签, 各单元格文本)</summary>
        static (string Tag, string[] Cells) Row(string html, string key)
        {
            // Takes the first `<tr>` whose opening tag contains `key`, or whose body has `key` as
            // the whole text of an element. Each cell has its inner tags stripped, entities
            // decoded and whitespace trimmed. If no row matches, both parts are null, which the
            // Drug-mode check relies on.
            var m = Regex.Matches(html, "(<tr[^>]*>)(.*?)</tr>", RegexOptions.Singleline).FirstOrDefault(x => x.Groups[1].Value.Contains(key) || x.Groups[2].Value.Contains(">" + key + "<"));
            if (m == null) return (null, null);
            return (m.Groups[1].Value, Regex.Matches(m.Groups[2].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline)
                .Select(x => WebUtility.HtmlDecode(Regex.Replace(x.Groups[1].Value, "<[^>]+>", "")).Trim()).ToArray());
        }

        static async Task<string> Handler(Site site, Dictionary<string, string> form)
        {
            // The empty page passed as the previous page means the form is posted with only the
            // given fields.
            var r = await site.PostBack("/oDoct/oDoct_DeduHandler.aspx", new Site.Page(HttpStatusCode.OK, "", ""), form);
            // Every handler call must answer 200; the tests then compare the body text.
            Assert.Equal(HttpStatusCode.OK, r.Status);
            return r.Html;
        }

        /// <summary>
        /// The doctor account has fee right "1" and gets invoice number 0002 from the range
        /// inserted below. doctor2 has no fee right and no invoice range.
        /// </summary>
        [Theory]
        [InlineData("doctor", "1", "2")]
        [InlineData("doctor2", "", "")]
        public async Task FeeAffirmShowsBalancePayTypeFeeTypesInvoiceRangeAndRights(string account, string feeRight, string invoice)
        {
            var c = Make();
            // Both inserts are guarded with "not exists", so re-runs do not duplicate the pay type
            // or the invoice range for worker 1001.
            Site.Sql("insert into G_B_Pay_Type (HospitalID,PaymentType,No,UseRange) select '1',N'预交金',1,'0' where not exists (select 1 from G_B_Pay_Type where HospitalID='1' and PaymentType=N'预交金');"
                + "insert into G_B_Worker_Invoice (HospitalID,WorkerID,SubSysID,FirstNo,LastNo,CurrentNo,UseFlag) select '1','1001','oBill','0001','0100','0002','1' where not exists (select 1 from G_B_Worker_Invoice where WorkerID='1001');"
                + $"insert into G_S_InsuranceType (HospitalID,InsuranceType,FeeType,OutpHandleFlag,ServerInt) values ('1',N'医保{c.Id}',N'{c.Id}','1','S');"
                + $"insert into G_B_Fee_Type (HospitalID,FeeType,No,InvoicePrintFlag) values ('1','{c.Id}',9,'0');");
            var site = await Site.Doctor(account);
            var page = await site.Get($"/oDoct/oDoct_Fee_Affirm.aspx?PatientID={c.PatientID}&VisitNo={c.VisitNo}&ModuleFlag=0");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("预交金扣款", page.Html);
            Assert.Equal("100.00", Hidden(page.Html, "txt_InActMoney"));
            Assert.Equal("2", Hidden(page.Html, "h_System_Money"));
            Assert.Equal("1", Hidden(page.Html, "h_InvoiceNoFlag"));
            Assert.Equal(feeRight, Hidden(page.Html, "h_FeeRight"));
            Assert.EndsWith("/Interface_FCS.aspx", Hidden(page.Html, "h_FCSURL"));
            Assert.Matches("<option[^>]*value=\"预交金\"", page.Html);
            // Each fee-type option carries attributes from its insurance type: print flag,
            // insurance name, handle flag and server. Self-pay has no insurance, so its insurance
            // name is empty.
            Assert.Contains($"value=\"{c.Id}\" InvoicePrintFlag=\"0\" InsuranceType=\"医保{c.Id}\" OutpHandleFlag=\"1\" ServerInt=\"S\"", page.Html);
            Assert.Contains("value=\"自费\" InvoicePrintFlag=\"1\" InsuranceType=\"\"", page.Html);
            var again = await site.PostBack($"/oDoct/oDoct_Fee_Affirm.aspx?PatientID={c.PatientID}&VisitNo={c.VisitNo}&ModuleFlag=0", page, new() { ["drop_FeeType"] = c.Id });
            Assert.Contains($"selected=\"selected\" value=\"{c.Id}\" InvoicePrintFlag=\"0\"", again.Html);   // 回发保留所选费别
            Assert.Matches("id=\"trSearchInfo\"[^>]*display:none", page.Html);
            // Without an invoice range the page shows a prompt to set one; otherwise it shows the
            // current number.
            if (invoice == "") Assert.Contains("未找到发票，请设置票段", page.Html);
            else Assert.Matches("id=\"lb_CurrentNo\">0002<", page.Html);

            // 查询：跨页回发到预约挂收费的处方列表
            Assert.Contains("oDoct_Fee_Affirm_Detail.aspx?ModuleFlag=1", page.Html);
            // The search button posts across pages to the detail list in ModuleFlag 1 mode, which
            // must list the registration-fee recipe.
            var back = await site.PostBack("/oDoct/oDoct_Fee_Affirm_Detail.aspx?ModuleFlag=1", page, new() { ["txt_PatientID"] = c.PatientID }, "lb_Search");
            Assert.Equal(HttpStatusCode.OK, back.Status);
            Assert.Contains($"RecipeNo=\"{c.RegistRecipeNo}\"", back.Html);
        }

        [Fact]
        public async Task AjaxMethodsGiveTheBalanceAndWhetherTheRecipeIsAlreadyDeducted()
        {
            var c = Make();
            var site = await Site.Doctor();
            await site.Get("/oDoct/oDoct_Fee_Affirm.aspx?PatientID=" + c.PatientID);
            const string type = "oDOCT.oDoct_Fee_Affirm,Web";
            // The balance comes back formatted to two decimals; an unknown patient gives "0".
            Assert.Equal("100.00", (await site.Ajax(type, "GetPrePayFee", new { PatientID = c.PatientID, HospitalID = "1" })).GetProperty("value").GetString());
            Assert.Equal("0", (await site.Ajax(type, "GetPrePayFee", new { PatientID = "none", HospitalID = "1" })).GetProperty("value").GetString());
            // Returns "1" for the already-deducted drug recipe and "0" for the exam recipe, even
            // with a `HospitalID` that matches no hospital.
            Assert.Equal("1", (await site.Ajax(type, "GetVisitFlag", new { VisitNo = c.VisitNo, RecipeNo = c.DrugRecipeNo, FeeType = "自费", HospitalID = "x" })).GetProperty("value").GetString());
            Assert.Equal("0", (await site.Ajax(type, "GetVisitFlag", new { VisitNo = c.VisitNo, RecipeNo = c.ExamRecipeNo, FeeType = "自费", HospitalID = "x" })).GetProperty("value").GetString());
        }

        [Fact]
        public async Task InsuranceSettingsComeFromTheParameters()
        {
            // Removes the front-service switch, the service path and all INSURDLL rows. The
            // `finally` runs this again, so rows that existed before the test are also gone
            // afterwards.
            const string clear = "delete from G_B_Parameter where ParaName in (N'启用医保前置服务',N'医保接口服务端路径') or SubSysID='INSURDLL';";
            Site.Sql(clear);
            try
            {
                var site = await Site.Doctor();
                var page = await site.Get("/oDoct/oDoct_Fee_Affirm.aspx?PatientID=x");
                Assert.Equal("0", Hidden(page.Html, "h_FCSUSEFlag"));
                Assert.Equal("", Hidden(page.Html, "h_InsurServiceList"));
                Site.Sql("insert into G_B_Parameter (HospitalID,SubSysID,ParaName,ParaValue) values ('1','INSUR',N'启用医保前置服务','1'),('1','INSUR',N'医保接口服务端路径','http://localhost/YBService'),('1','INSURDLL',N'城镇职工','Insur.dll');");
                page = await site.Get("/oDoct/oDoct_Fee_Affirm.aspx?PatientID=x");
                Assert.Equal("1", Hidden(page.Html, "h_FCSUSEFlag"));
                Assert.Equal("http://localhost/YBService", Hidden(page.Html, "h_HISYBPath"));
                // Each INSURDLL row becomes one service entry: its `ParaName` as the name and its
                // `ParaValue` as the path.
                Assert.Equal("{\"InsurServices\":[{\"ServiceName\":\"城镇职工\",\"ServicePath\":\"Insur.dll\"}]}", Hidden(page.Html, "h_InsurServiceList"));
            }
            finally { Site.Sql(clear); }
        }

        [Fact]
        public async Task FeeAffirmDetailListsTodaysRecipesByModeWithTheirAttributes()
        {
            var c = Make();
            Site.Sql($"update oBill_Recipe_Master_Temp set ApplyClass='' where RecipeNo='{c.DrugRecipeNo}'");   // 空串与 NULL 同为非申请单
            var site = await Site.Doctor();
            var page = await site.Get("/oDoct/oDoct_Fee_Affirm_Detail.aspx?VisitNo=" + c.VisitNo);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            var drug = Row(page.Html, $"RecipeNo=\"{c.DrugRecipeNo}\"");
            // The cells are the deduct link, visit, patient, name, sex, fee type, recipe,
            // category, two amounts of 10.00, order department, doctor, invoice class name and an
            // empty last cell.
            Assert.Equal(new[] { "扣费", c.VisitNo, c.PatientID, "病人" + c.Id, "男", "自费", c.DrugRecipeNo, "药品类", "10.00", "10.00", "内科门诊", "张医生", "西药费" + c.Id, "" }, drug.Cells);
            // The drug recipe's two lines give the invoice codes "{id},{id}" on the row tag.
            Assert.Contains($"InvoiceClass=\"{c.Id},{c.Id}\"", drug.Tag);
            Assert.Contains($"PerformDept=\"{c.PerformDept}\"", drug.Tag);
            // Cell 7 is the category: the exam application shows as an exam and the registration
            // recipe as a registration fee.
            Assert.Equal("检查", Row(page.Html, $"RecipeNo=\"{c.ExamRecipeNo}\"").Cells[7]);
            Assert.Equal("挂号费", Row(page.Html, $"RecipeNo=\"{c.RegistRecipeNo}\"").Cells[7]);

            // 药房：病人在该执行科室的处方及挂号费
            page = await site.Get($"/oDoct/oDoct_Fee_Affirm_Detail.aspx?Flag=Drug&PatientID={c.PatientID}&PerformDept={c.PerformDept}");
            Assert.Equal("药品类", Row(page.Html, $"RecipeNo=\"{c.DrugRecipeNo}\"").Cells[7]);
            Assert.NotNull(Row(page.Html, $"RecipeNo=\"{c.RegistRecipeNo}\"").Tag);
            Assert.Null(Row(page.Html, $"RecipeNo=\"{c.ExamRecipeNo}\"").Tag);

            // 预约挂收费：已就诊的今天的处方，不列已扣费的 DrugRecipeNo 与申请单的 ExamRecipeNo
            Site.Sql($"update oBill_Recipe_Master_Temp set VisitDate=dateadd(dd,-1,getdate()) where VisitNo<>'{c.VisitNo}' and OrderDoctor='1001' and datediff(dd,VisitDate,getdate())=0");
            page = await site.Get("/oDoct/oDoct_Fee_Affirm_Detail.aspx?ModuleFlag=1");
            // Of the three recipes only the registration one remains: the drug recipe is already
            // deducted and the exam recipe is an application.
            Assert.Equal(new[] { c.RegistRecipeNo }, Regex.Matches(page.Html, "RecipeNo=\"(\\w+)\"").Select(m => m.Groups[1].Value));

            // 排序回发沿用原查询
            page = await site.Get("/oDoct/oDoct_Fee_Affirm_Detail.aspx?VisitNo=" + c.VisitNo);
            // Two sort postbacks on `RecipeNo`: the first gives ascending 1…, 2…, 3… and the
            // second reverses it. Each postback uses the page returned by the one before.
            foreach (var expected in new[] { new[] { c.DrugRecipeNo, c.ExamRecipeNo, c.RegistRecipeNo }, new[] { c.RegistRecipeNo, c.ExamRecipeNo, c.DrugRecipeNo } })
            {
                page = await site.PostBack("/oDoct/oDoct_Fee_Affirm_Detail.aspx?VisitNo=" + c.VisitNo, page, new() { ["__EVENTARGUMENT"] = "Sort$RecipeNo" }, "grv");
                Assert.Equal(expected, Regex.Matches(page.Html, "RecipeNo=\"(\\w+)\"").Select(m => m.Groups[1].Value));
            }
        }

        [Theory]
        [InlineData("0", "扣费", "")]
        [InlineData("1", "", "扣费")]
        [InlineData("2", "扣费", "扣费")]
        [InlineData("3", "", "")]
        public async Task DeductCellIsBlankedForTheClassesTheParameterForbids(string para, string drug, string exam)
        {
            var c = Make();
            // The parameter decides which recipe classes keep the deduct link: 0 drug only, 1 exam
            // only, 2 both, 3 neither. The `finally` sets it back to 2.
            Site.Sql($"update G_B_Parameter set ParaValue='{para}' where ParaName=N'门诊医生可扣款的类型'");
            try
            {
                var page = await (await Site.Doctor()).Get("/oDoct/oDoct_Fee_Affirm_Detail.aspx?VisitNo=" + c.VisitNo);
                Assert.Equal(drug, Row(page.Html, $"RecipeNo=\"{c.DrugRecipeNo}\"").Cells[0]);
                Assert.Equal(exam, Row(page.Html, $"RecipeNo=\"{c.ExamRecipeNo}\"").Cells[0]);
            }
            finally { Site.Sql("update G_B_Parameter set ParaValue='2' where ParaName=N'门诊医生可扣款的类型'"); }
        }

        [Fact]
        public async Task DeductionListShowsTodaysOwnDeductionsFilteredAndSortable()
        {
            var c = Make();
            // Extra rows: E is this doctor's own row with `HandleType` 3, F was made by operator
            // 1002, G has `sourceFlag` 1, and H is dated yesterday. All are 5.00.
            Site.Sql($"insert into Prepay_Deduction (HospitalID,DeductionNo,PatientID,VisitNo,RecipeNo,DeductionCost,DeductionDate,OperatorNo,HandleType,sourceFlag) values "
                + $"('1','E{c.Id}','{c.PatientID}','{c.VisitNo}','{c.ExamRecipeNo}',5,getdate(),'1001',3,0),('1','F{c.Id}','{c.PatientID}','{c.VisitNo}','{c.RegistRecipeNo}',5,getdate(),'1002',1,0),('1','G{c.Id}','{c.PatientID}','{c.VisitNo}','{c.RegistRecipeNo}',5,getdate(),'1001',1,1),"
                + $"('1','H{c.Id}','{c.PatientID}','{c.VisitNo}','{c.RegistRecipeNo}',5,dateadd(dd,-1,getdate()),'1001',1,0)");
            var site = await Site.Doctor();
            string url = $"/oDoct/oDoct_PrePay_Deduct_Detail.aspx?CardNo={c.CardNo}&Name=病人{c.Id}&StartDate={DateTime.Now:yyyy-MM-dd}";
            var page = await site.Get(url);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            var deduction = Row(page.Html, $"DeductionNo=\"{c.DeductionNo}\"");
            // Cell 8 is skipped; the rest show status and operator.
            Assert.Equal(new[] { "退费", "作废", c.DeductionNo, c.PatientID, "病人" + c.Id, "男", c.DrugRecipeNo, "10.00" }, deduction.Cells[..8]);
            Assert.Equal(new[] { "已扣费", "张医生" }, deduction.Cells[9..]);
            Assert.Contains("onclick=\"GetDetail()\"", page.Html);
            var refunded = Row(page.Html, $"DeductionNo=\"E{c.Id}\"").Cells;
            // The E row shows no refund or void action and reads as refunded.
            Assert.Equal(new[] { "", "", "已退费" }, new[] { refunded[0], refunded[1], refunded[9] });
            foreach (var other in new[] { "F", "G", "H" })  // 他人的、个人模块的、昨天的
                Assert.DoesNotContain($"DeductionNo=\"{other}{c.Id}\"", page.Html);
            // H appears once the date range is yesterday only, so it was left out above only
            // because of its date.
            Assert.Contains($"DeductionNo=\"H{c.Id}\"", (await site.Get($"/oDoct/oDoct_PrePay_Deduct_Detail.aspx?CardNo={c.CardNo}&StartDate={DateTime.Now.AddDays(-1):yyyy-MM-dd}&EndDate={DateTime.Now.AddDays(-1):yyyy-MM-dd}")).Html);

            var sorted = await site.PostBack(url, page, new() { ["__EVENTARGUMENT"] = "Sort$DeductionCost" }, "grv");
            // Sorting by `DeductionCost` puts E (5.00) before the seeded deduction (10.00).
            var order = Regex.Matches(sorted.Html, "DeductionNo=\"([DE]" + c.Id + ")\"").Select(m => m.Groups[1].Value);
            Assert.Equal(new[] { "E" + c.Id, c.DeductionNo }, order);
        }

        [Fact]
        public async Task RefeeDialogListsTheLinesOfTheDeduction()
        {
            var c = Make();
            var page = await (await Site.Doctor()).Get($"/oDoct/oDoct_PrePay_Deduct_ReFee.aspx?DeductionNo={c.DeductionNo}&PatientID={c.PatientID}&VisitNo={c.VisitNo}&RecipeNo={c.DrugRecipeNo}");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Equal("2", Hidden(page.Html, "h_System_Money"));
            // One row per line of the drug recipe, with lower-case attributes written by the page.
            Assert.Equal(2, Regex.Matches(page.Html, $"recipeno='{c.DrugRecipeNo}'").Count);
            Assert.Contains("id='txt_newAmount1'", page.Html);
            // Quantities and prices are written with four decimals and cost with two: 3 × 2 = 6.00
            // for the first line.
            Assert.Matches($"recipesubno ='1'[^>]*pricename='药甲'[^>]*amount='2.0000'[^>]*price='3.0000'[^>]*cost='6.00'", page.Html);
            Assert.Contains($"<td align='center'>西药费{c.Id}</td>", page.Html);
            Assert.Contains("/ajaxpro/oDOCT.oDoct_Fee_Affirm,Web.ashx", page.Html);
        }

        [Fact]
        public async Task HandlerFindsThePatientByCardAndChecksPharmacyAndInsurance()
        {
            var c = Make();
            // `HandleFlag` is NULL for the drug recipe, '1' for the exam and '2' for the
            // registration recipe. The exam recipe also gets an insurance cost row.
            Site.Sql($"insert into Drug_Presc_Record (HospitalID,VisitNo,RecipeNo,HandleFlag) values ('1','{c.VisitNo}','{c.DrugRecipeNo}',NULL),('1','{c.VisitNo}','{c.ExamRecipeNo}','1'),('1','{c.VisitNo}','{c.RegistRecipeNo}','2');"
                + $"insert into Insurance_Outp_Cost_Detail (HospitalID,InsuranceNo,VisitNo,RecipeNo) values ('1','Y{c.Id}','{c.VisitNo}','{c.ExamRecipeNo}')");
            var site = await Site.Doctor();
            // Flag 1 finds the patient by card and returns pipe-separated fields; the empty fields
            // are values the seed left unset.
            Assert.Equal($"{c.PatientID}|病人{c.Id}|男||自费|||{c.CardNo}", await Handler(site, new() { ["Flag"] = "1", ["CardNo"] = c.CardNo }));
            Assert.Equal("没有该卡号的患者！", await Handler(site, new() { ["Flag"] = "14", ["CardNo"] = "none" + c.Id }));
            // Flag 22 names the drug and exam recipes but not the registration recipe. So a NULL
            // or '1' flag blocks a refund, while '2' does not.
            Assert.Equal($"处方：{c.DrugRecipeNo},{c.ExamRecipeNo} 已经配药或发药，不能退费。", await Handler(site, new() { ["Flag"] = "22", ["VisitNo"] = c.VisitNo, ["RecipeNos"] = $"{c.DrugRecipeNo},{c.ExamRecipeNo},{c.RegistRecipeNo}" }));
            Assert.Equal("", await Handler(site, new() { ["Flag"] = "22", ["VisitNo"] = c.VisitNo, ["RecipeNos"] = c.RegistRecipeNo }));
            // Flag 23 refuses a recipe that has insurance cost rows and names its insurance
            // number; a recipe without one gives "".
            Assert.Equal($"处方：{c.ExamRecipeNo} 已在医保登记（医保结算号 Y{c.Id}），请先撤销医保登记再退费。", await Handler(site, new() { ["Flag"] = "23", ["VisitNo"] = c.VisitNo, ["RecipeNo"] = c.ExamRecipeNo }));
            Assert.Equal("", await Handler(site, new() { ["Flag"] = "23", ["VisitNo"] = c.VisitNo, ["RecipeNo"] = c.DrugRecipeNo }));
        }

        /// <summary>
        /// `DeductionInfo` lists "line,new quantity" pairs separated by ';'.
        /// </summary>
        static Dictionary<string, string> Refund(Case c, string info) => new()
        { ["Flag"] = "21", ["PatientID"] = c.PatientID, ["VisitNo"] = c.VisitNo, ["deductionNo"] = c.DeductionNo, ["RecipeNo"] = c.DrugRecipeNo, ["DeductionInfo"] = info };

        /// <summary>
        /// "1,1;2,1" keeps 1×3 + 1×4 = 7 and refunds 10 − 7 = 3, so the balance becomes 103. The
        /// rows are then a new 7.00 type-1 deduction, a −10.00 type-2 row pointing at the seeded
        /// deduction, and a 10.00 type-3 row. Zeroing both lines refunds all 10 with no new
        /// deduction.
        /// </summary>
        [Theory]
        [InlineData("1,1;2,1", "3.00", 103, "1:7.00:|2:-10.00:D|3:10.00:", 2)]
        [InlineData("1,0;2,0", "10.00", 110, "2:-10.00:D|3:10.00:", 0)]
        public async Task RefundReturnsTheDifferenceAndRedeductsTheRest(string info, string refund, decimal balance, string rows, decimal amount)
        {
            var c = Make();
            var site = await Site.Doctor();
            Assert.Equal($"退费成功，退还预交金 {refund} 元。", await Handler(site, Refund(c, info)));
            Assert.Equal(balance, Site.Sql($"select Balance from Pat_PrePay where PatientID='{c.PatientID}'").Rows[0][0]);
            var dt = Site.Sql($"select HandleType,DeductionCost,ReturnDeductionNo from Prepay_Deduction where PatientID='{c.PatientID}'");
            // Each row becomes "HandleType:cost:ReturnDeductionNo" and the list is sorted, so row
            // order does not matter. ":D" stands for the seeded deduction number.
            Assert.Equal(rows.Replace(":D", ":" + c.DeductionNo), string.Join("|", dt.Rows.Cast<System.Data.DataRow>().Select(r => $"{r[0]}:{r[1]:0.00}:{r[2]}").OrderBy(x => x)));
            // The recipe lines now hold the new quantities: 1 + 1 = 2 in the first case and 0 in
            // the second.
            Assert.Equal(amount, Site.Sql($"select sum(Amount) from oBill_Recipe_Detail_Temp where RecipeNo='{c.DrugRecipeNo}'").Rows[0][0]);
            // 已退费的扣费单不能再退
            Assert.Equal("扣费单不存在或已退费，不能退费！", await Handler(site, Refund(c, info)));
        }

        [Theory]
        [InlineData("1,2;2,1", "没有需要退费的项目！")]
        [InlineData("1,3", "第 1 项（药甲）退费后的数量须在 0 与 2 之间！")]
        [InlineData("9,1", "处方中没有第 9 项！")]
        [InlineData("1,x", "退费信息有误！")]
        public async Task RefundRefusesWrongAmounts(string info, string message)
        {
            var c = Make();
            Assert.Equal(message, await Handler(await Site.Doctor(), Refund(c, info)));
            // A refused refund leaves the balance at 100 and the seeded deduction at `HandleType`
            // 1.
            Assert.Equal(100m, Site.Sql($"select Balance from Pat_PrePay where PatientID='{c.PatientID}'").Rows[0][0]);
            Assert.Equal("1", Site.Sql($"select HandleType from Prepay_Deduction where DeductionNo='{c.DeductionNo}'").Rows[0][0].ToString());
        }
    }
}
