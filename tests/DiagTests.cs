/*
 * HTTP-level tests, with no browser, of the diagnosis handler, template pages and handler,
 * diagnosis pane, complaint and fever handlers, outpatient log, previous-visit and original-visit
 * pickers, and the fee-and-diagnosis SOAP service. `Visit` and `Templet` insert the test rows
 * directly, requests go through a `Site` (from `Site.Doctor()` where a doctor's session is needed,
 * otherwise `new Site()`), and `Col` reads the resulting rows back. Several tests post a different
 * hospital or operator and check that the stored row uses hospital 1 and operator 1001 instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 诊断、诊断模板、主诉与就诊记录
    /// </summary>
    public class DiagTests
    {

        // 一次就诊（医生 1001，内科门诊 0101）及其诊断 "序号:名称"，返回就诊号
        internal static string Visit(string patientId = null, string status = "2", string date = "2024-03-05 09:00", params string[] diags)
        {
            // "V5" plus 10 hex digits gives a visit number unique to this call.
            string v = "V5" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // With no patient ID, the visit number doubles as the patient ID. The name is "王" plus
            // the visit number, so log and page output can be matched to this visit.
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,RegistType,VisitDate,Dept,Doctor,RegistStatus,FirstVisitFlag) " +
                     $"values ('1','{v}','{patientId ?? v}','王{v}','男','30',N'医保',N'普通','{date}','0101','1001','{status}','1')");
            foreach (var d in diags)
                Site.Sql($"insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc,Dept,Doctor) values ('1','{v}',{d.Split(':')[0]},'J0{d.Split(':')[0]}',N'{d.Split(':')[1]}','0101','1001')");
            return v;
        }

        // 诊断模板（个人：Doctor=1001；科室：Dept=0101；全院：皆空），返回模板号
        static int Templet(string text, string dept, string doctor, params string[] diags)
        {
            // Next template number for hospital 1: the highest plus one, or 1 when none exist.
            int no = Convert.ToInt32(Site.Sql("select isnull(max(TempletNo),0)+1 as n from oDoct_Diag_Templet where HospitalID='1'").Rows[0]["n"]);
            Site.Sql($"insert into oDoct_Diag_Templet (HospitalID,TempletNo,TempletText,Dept,Doctor,PhoneticCode,WangCode) values ('1',{no},N'{text}','{dept}','{doctor}','PY','WB')");
            for (int i = 0; i < diags.Length; i++)
                Site.Sql($"insert into oDoct_Diag_Templet_Detail (HospitalID,TempletNo,DiagNo,DiagCode,DiagText) values ('1',{no},{i + 1},'K{i + 1}',N'{diags[i]}')");
            return no;
        }

        /// <summary>
        /// Fields are joined with commas and rows with "|"; no rows gives "".
        /// </summary>
        static string Col(string sql) => string.Join("|", Site.Sql(sql).Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));

        [Fact]
        public async Task DiagnoseHandlerNumbersSavesAndListsDiagnoses()
        {
            var site = await Site.Doctor();
            string v = Visit();
            // Every post carries this visit and hospital 2, so the assertions can show that the
            // handler uses the logged-in hospital instead.
            async Task<string> Post(Dictionary<string, string> f) { f["VisitNo"] = v; f["HospitalID"] = "2"; return (await site.PostBack("/oDoct/oDoct_Diagnose.ashx", Site.Blank, f)).Html; }

            // 医院取登录者的（1），不取所传的（2）
            Assert.Equal("1", await Post(new() { ["Flag"] = "1" }));
            // Rows are "number,code,desc,dept,doctor" joined by "|". Row 1 leaves dept and doctor
            // empty and is stored with 0101 and 1001 (252); row 2 keeps the values it sent.
            Assert.StartsWith(" 操作成功！", await Post(new() { ["oDoct_DiagInfo"] = "1,J01,上感,,|2,J02,发热,0102,1002|" }));
            Assert.Equal("1,J01,上感,0101,1001|2,J02,发热,0102,1002", Col($"select DiagNo,DiagCode,DiagDesc,Dept,Doctor from oDoct_Diag where VisitNo='{v}' and HospitalID='1' order by DiagNo"));
            Assert.Equal("3", await Post(new() { ["Flag"] = "1" }));
            // 同序号覆盖
            Assert.EndsWith("2,J03,&lt;b&gt;咳嗽,,", await Post(new() { ["oDoct_DiagInfo"] = "2,J03,<b>咳嗽,," }));
            Assert.Equal("J03,<b>咳嗽", Col($"select DiagCode,DiagDesc from oDoct_Diag where VisitNo='{v}' and DiagNo=2"));
            // A non-numeric diagnosis number is rejected with a format message.
            Assert.StartsWith("诊断数据格式错误", await Post(new() { ["oDoct_DiagInfo"] = "x,J01" }));
            // 插入失败（编码过长）时同序号的原诊断不丢
            await Post(new() { ["oDoct_DiagInfo"] = "2," + new string('J', 31) + ",咳嗽,," });
            // The 31-character code makes the post fail, and diagnosis 2 still holds the value
            // saved at 255.
            Assert.Equal("J03,<b>咳嗽", Col($"select DiagCode,DiagDesc from oDoct_Diag where VisitNo='{v}' and DiagNo=2"));

            // 选择列表：科室常用诊断（1）与个人诊断模板（2）
            string t = "模板" + v;
            int no = Templet(t, "0101", "1001", "胃炎");
            // Type 1 lists code/desc items, including J03 saved above, with its text HTML-encoded.
            var list = await Post(new() { ["xml"] = "<root><dept>0101</dept><doctor>1001</doctor><type>1</type><hospitalid>2</hospitalid><nums>500</nums></root>" });
            Assert.Contains("<item><code>J03</code><desc>&lt;b&gt;咳嗽</desc></item>", list);
            // Type 2 lists template items with template number, template text, code and
            // description.
            list = await Post(new() { ["xml"] = "<root><dept>0101</dept><doctor>1001</doctor><type>2</type><hospitalid>2</hospitalid></root>" });
            Assert.Contains($"<item><templetno>{no}</templetno><templettext>{t}</templettext><code>K1</code><desc>胃炎</desc></item>", list);
            Site.Sql($"delete from oDoct_Diag_Templet where TempletNo={no} delete from oDoct_Diag_Templet_Detail where TempletNo={no}");
        }

        [Theory]
        [InlineData("3", "0101", "")]   // 科室模板
        [InlineData("4", "", "")]       // 全院模板
        [InlineData("5", null, null)]   // 本科室出院诊断
        public async Task DiagnoseHandlerListsTempletsByScopeAndDischargeDiagnoses(string type, string dept, string doctor)
        {
            var site = await Site.Doctor();
            string t = "范" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int no = 0;
            // A non-null dept seeds a template for types 3 and 4; null seeds an admission
            // discharged from 0101 with one diagnosis, for type 5.
            if (dept != null) no = Templet(t, dept, doctor, t);
            else
            {
                Site.Sql($"insert into Pat_Admission_Info (HospitalID,PatientID,AdmissionID,DischargeDept) values ('1','{t}',1,'0101')");
                Site.Sql($"insert into Pat_Diagnosis (HospitalID,PatientID,AdmissionID,DiagnosisNo,DiagnosisCode,DiagnosisDesc) values ('1','{t}',1,1,'{t}',N'{t}')");
            }
            // Asks as doctor 1002 for dept 0101, which differs from the seeded templates' empty
            // doctor.
            var list = (await site.PostBack("/oDoct/oDoct_Diagnose.ashx", Site.Blank, new() { ["xml"] = $"<root><dept>0101</dept><doctor>1002</doctor><type>{type}</type><hospitalid>1</hospitalid><nums>1000</nums></root>" })).Html;
            // Templates answer with detail code K1; the discharge diagnosis answers with its own
            // code, `t`.
            Assert.Contains($"<code>{(dept != null ? "K1" : t)}</code><desc>{t}</desc>", list);
            if (dept != null) Site.Sql($"delete from oDoct_Diag_Templet where TempletNo={no} delete from oDoct_Diag_Templet_Detail where TempletNo={no}");
        }

        [Fact]
        public async Task DiagPaneShowsTheVisitsDiagnosesAndFeeType()
        {
            var site = await Site.Doctor();
            string v = Visit(diags: new[] { "1:高血压", "2:<b>糖尿病" });
            var page = await site.Get("/oDoct/oDoct_Diag_InIclinic.aspx?VisitNo=" + v);
            // The pane shows department and doctor names in place of codes 0101 and 1001.
            Assert.Contains("<td>1</td><td>J01</td><td>高血压</td><td>内科门诊</td><td>张医生</td>", page.Html);
            Assert.Contains("<td>2</td><td>J02</td><td>&lt;b&gt;糖尿病</td>", page.Html);
            Assert.Contains("name=\"h_FeeType\" value=\"医保\"", page.Html);
            Assert.Matches("name=\"hidInsuranceFeeType\" value=\"[^\"]*医保", page.Html);
            Assert.DoesNotContain("病人的就诊号错误", page.Html);
            // An unknown visit number brings up the visit-number error text.
            Assert.Contains("病人的就诊号错误", (await site.Get("/oDoct/oDoct_Diag_InIclinic.aspx?VisitNo=NONE" + v)).Html);
        }

        [Theory]
        [InlineData(true, 2, "成功", 1)]
        [InlineData(true, 1, "必须保留一条诊断，如此诊断错误请修改", 1)]
        [InlineData(false, 1, "成功", 0)]
        public async Task DeletingADiagnosisKeepsTheLastOneForInsuredPatients(bool insur, int count, string answer, int left)
        {
            var site = await Site.Doctor();
            // `Take(count)` seeds one or two diagnoses. Cases: insured with two rows deletes one;
            // insured with one row is refused; uninsured with one row deletes it, leaving 0.
            string v = Visit(diags: new[] { "1:甲", "2:乙" }.Take(count).ToArray());
            // Calls the page's Ajax method; the JSON property `value` carries the answer text.
            var r = await site.Ajax("Web.oDOCT.WebForm1,Web", "oDoctDiag_Delete", new { VisitNo = v, DiagNo = "1", InsurFlag = insur });
            Assert.Equal(answer, r.GetProperty("value").GetString());
            Assert.Equal(left.ToString(), Col($"select count(*) from oDoct_Diag where VisitNo='{v}'"));
        }

        [Theory]
        [InlineData("/oDoct/oDoct_DiagIndex.aspx", "form1")]
        [InlineData("/oDoct/oDoct_VisitSymptom.aspx", "name=\"hid_Operator\" value=\"1001\"")]
        [InlineData("/oDoct/oDoct_VisitExtenData.aspx", "txt_TimeStart")]
        public async Task ShellPagesOpenForADoctor(string path, string text)
        {
            var page = await (await Site.Doctor()).Get(path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains(text, page.Html);
        }

        [Fact]
        public async Task SymptomPageSendsACallerWithoutASessionToLogin() =>
            Assert.EndsWith("/Login.aspx", (await new Site().Get("/oDoct/oDoct_VisitSymptom.aspx")).Location);

        [Fact]
        public async Task DiagSelReturnsTheTickedTempletsDiagnosesAndOpensADetail()
        {
            var site = await Site.Doctor();
            string t = "选" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int no = Templet(t, "0101", "1001", "肺炎", "支气管炎");
            // A department template with a similar name, used to check which scope is listed.
            int other = Templet(t + "科", "0101", "", "鼻炎");
            try
            {
                var page = await site.Get("/oDoct/oDoct_DiagSel.aspx");
                Assert.Contains(t, page.Html);
                Assert.DoesNotContain(t + "科", page.Html); // 默认只列个人模板
                // Captures the checkbox name of the grid row whose cell text equals the template
                // number. The tempered `(?!\$chk)` token stops the match from running past another
                // row's checkbox, so the name belongs to the same row.
                var row = Regex.Match(page.Html, "name=\"(gvInfo\\$ctl\\d+)\\$chk\"(?:(?!\\$chk).)*?>" + no + "<", RegexOptions.Singleline);
                var sel = await site.PostBack("/oDoct/oDoct_DiagSel.aspx", page, new() { [row.Groups[1].Value + "$chk"] = "on", ["btnSelect"] = "选择", ["chkPer"] = "on" });
                // `closeWin` receives "number,code,text,PY,WB,dept,doctor|" for each detail row of
                // the ticked template.
                Assert.Contains($"closeWin('1,K1,肺炎,PY,WB,0101,1001|2,K2,支气管炎,PY,WB,0101,1001|')", sel.Html);

                // 科室模板
                var dept = await site.PostBack("/oDoct/oDoct_DiagSel.aspx", page, new() { ["chkDept"] = "on", ["btnsSearches"] = "查询" });
                Assert.Contains(t + "科", dept.Html);

                var detail = await site.Get("/oDoct/oDoct_DiagSelDetail.aspx?TempletNo=" + no);
                Assert.Contains("<td>K2</td><td>支气管炎</td>", detail.Html);
            }
            finally { Site.Sql($"delete from oDoct_Diag_Templet where TempletNo in ({no},{other}) delete from oDoct_Diag_Templet_Detail where TempletNo in ({no},{other})"); }
        }

        [Fact]
        public async Task DiagMaintenanceEditsAndDeletesATemplet()
        {
            var site = await Site.Doctor();
            string t = "维" + Guid.NewGuid().ToString("N").Substring(0, 8);
            int no = Templet(t, "0101", "", "<b>胆囊炎");
            // The default list holds personal templates, so this department template is absent.
            var page = await site.Get("/ClinicBase/ClinicBase_DiagMaintenance.aspx");
            Assert.DoesNotContain(t, page.Html); // 个人模板中没有此科室模板
            page = await site.PostBack("/ClinicBase/ClinicBase_DiagMaintenance.aspx", page, new() { ["Scope"] = "rbtnDept", ["txtTempletText"] = t, ["btnsSearches"] = "查询" });
            Assert.Contains(t, page.Html);
            // The edit link's postback target is captured; the quote may be HTML-encoded as &#39;,
            // so both forms are accepted.
            string target = Regex.Match(page.Html, @"__doPostBack\((?:&#39;|')(gvInfo\$ctl\d+\$lbtnEdit)").Groups[1].Value;
            var edit = await site.PostBack("/ClinicBase/ClinicBase_DiagMaintenance.aspx", page, new() { ["Scope"] = "rbtnDept" }, target);
            Assert.Contains("<td>1</td><td>&lt;b&gt;胆囊炎</td><td>K1</td>", edit.Html);
            Assert.Matches("id=\"rbtnDept\"[^>]*checked", edit.Html);
            // The edit postback carries the template number in a hidden field.
            Assert.Contains($"name=\"hidTempletNo\" value=\"{no}\"", edit.Html);

            // The same row's delete link differs only in its control name, so the edit target is
            // rewritten.
            await site.PostBack("/ClinicBase/ClinicBase_DiagMaintenance.aspx", page, new() { ["Scope"] = "rbtnDept" }, target.Replace("lbtnEdit", "lbtnDel"));
            // The sum of the counts from both tables is 0 only when the header and all its detail
            // rows are gone.
            Assert.Equal("0", Col($"select (select count(*) from oDoct_Diag_Templet where TempletNo={no})+(select count(*) from oDoct_Diag_Templet_Detail where TempletNo={no})"));
        }

        [Fact]
        public async Task DiagTempletHandlerInsertsAndUpdates()
        {
            // Posts with a plain `Site`, without calling `Site.Doctor`.
            var site = new Site();
            string t = "存" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // An empty `TempletNo` inserts a template; a number updates that template.
            async Task<string> Save(string no, string detail) => (await site.PostBack("/ClinicBase/ClinicBase_DiagMaintenance1.ashx", Site.Blank, new()
            { ["TempletNo"] = no, ["TempletText"] = t, ["Dept"] = "0101", ["Doctor"] = "1001", ["PhoneticCode"] = "C", ["WangCode"] = "D", ["HospitalID"] = "1", ["templetDetail"] = detail })).Html;

            Assert.Equal(" 操作成功！", await Save("", "1,I10,高血压|2,E11,糖尿病|"));
            // The unique text finds the number the insert assigned.
            string no = Col($"select TempletNo from oDoct_Diag_Templet where TempletText=N'{t}'");
            Assert.Equal("1,I10,高血压|2,E11,糖尿病", Col($"select DiagNo,DiagCode,DiagText from oDoct_Diag_Templet_Detail where TempletNo={no} order by DiagNo"));
            // An update replaces the whole detail list, going from two rows to one.
            Assert.Equal(" 操作成功！", await Save(no, "1,J45,哮喘"));
            Assert.Equal("1,J45,哮喘", Col($"select DiagNo,DiagCode,DiagText from oDoct_Diag_Templet_Detail where TempletNo={no}"));
            // Two rows numbered 1 make the save fail, and the earlier detail stays as it was
            // (394).
            Assert.DoesNotContain("操作成功", await Save(no, "1,J46,鼻炎|1,J47,咽炎")); // 序号重复，明细不动
            Assert.Equal("1,J45,哮喘", Col($"select DiagNo,DiagCode,DiagText from oDoct_Diag_Templet_Detail where TempletNo={no}"));
            Assert.StartsWith("模板明细格式错误", await Save(no, "a,b"));
            // A non-numeric template number is rejected before anything is saved.
            Assert.StartsWith("模板号错误", await Save("x", "1,J45,哮喘"));
            Site.Sql($"delete from oDoct_Diag_Templet where TempletNo={no} delete from oDoct_Diag_Templet_Detail where TempletNo={no}");
        }

        /// <summary>
        /// Calls the named method of the fee-and-diagnosis web service with an XML argument and
        /// returns the response text.
        /// </summary>
        static Task<string> Soap(string method, string xml) => new Site().Soap("/oDoct/oDoct_Pat_FeeAndDiag.asmx", method, xml);

        [Fact]
        public async Task FeeAndDiagServiceReturnsAPatientsHistory()
        {
            string v = Visit(diags: new[] { "1:肺炎" });
            // Seeds a complaint, an order, a fee line and a lab request with one billed item, all
            // for the same visit.
            Site.Sql($"insert into oDoct_VisitSymptom (HospitalID,VisitNo,SerialNo,PatientID,SymptomName,SymptomDesc,Dept,Operator) values ('1','{v}',1,'{v}',N'咳嗽',N'三天','0101','1001')");
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,PatientID,RecipeNo,OrderClass,OrderCode,OrderText,Dosage,OrderFlag,BillFlag) values ('1','{v}',1,1,'{v}','R1','A','D1',N'阿莫西林',0.5,'1','1')");
            Site.Sql($"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PatientID,RecipeNo,RecipeSubNo,PriceClass,PriceName,Price,Amount,Cost,Fee,PerformDept,FeeFlag) values ('1','{v}',1,1,1,'{v}','R1',1,'A',N'阿莫西林&胶囊',2,3,6,6,'0101','1')");
            Site.Sql($"insert into Lis_Apply (HospitalID,LisNo,VisitNo,PatientID,ResultFlag,BillFlag) values ('1','L{v}','{v}','{v}',0,1)");
            Site.Sql($"insert into Lis_Bill_Item (HospitalID,LisNo,ItemNo,PriceClass,PriceName,Amount,Cost,Fee,PerformDept) values ('1','L{v}',1,'D',N'血常规',2,30,30,'0101')");
            // The same visit filter is reused in each query, prefixed with a table name where the
            // service's query needs one.
            string w = $"VisitNo='{v}'";

            Assert.Contains("<DiagDesc>肺炎</DiagDesc><Doctor>1001</Doctor><Dept>0101</Dept><DeptName>内科门诊</DeptName><Name>张医生</Name>",
                await Soap("GetPat_Odoct_Diag_returnXmlInfo", $"<root><where>diag.{w}</where><orderfield>DiagNo</orderfield><ordertype>asc</ordertype></root>"));
            Assert.Contains("<SymptomName>咳嗽</SymptomName><SymptomDesc>三天</SymptomDesc>",
                await Soap("GetPat_Odoct_VisitSymptom_returnXmlInfo", $"<root><where>{w}</where><orderfield>SerialNo</orderfield><ordertype>asc</ordertype></root>"));
            Assert.Contains("<OrderText>阿莫西林</OrderText>",
                await Soap("GetPat_oDoct_Order_returnXmlInfo", $"<root><where>{w}</where><orderfield>OrderNo</orderfield><ordertype>asc</ordertype></root>"));
            var fee = await Soap("GetPat_Fee_Detail_ReturnXmlInfo", $"<root><wherefee>{w}</wherefee><wherelis>Lis_Apply.{w}</wherelis><whereExam>Exam_Apply.{w}</whereExam><orderfield>PriceName</orderfield><ordertype>asc</ordertype></root>");
            // The ampersand in the stored name comes back escaped as &amp;.
            Assert.Contains("<PriceName>阿莫西林&amp;胶囊</PriceName>", fee);
            // No price was inserted for the lab item; the expected 15.0000 equals its cost of 30
            // divided by its amount of 2.
            Assert.Matches("<PriceName>血常规</PriceName>.*<Price>15.0000</Price>.*<FeeFlagName>正常缴费</FeeFlagName>", fee);
        }

        [Fact]
        public async Task SymptomHandlerAddsRefusesADuplicateUpdatesAndDeletes()
        {
            var site = new Site();
            string v = Visit();
            // One helper posts Add, Update or Delete with the given serial number and name.
            async Task<string> Act(string flag, string serial, string name) => (await site.PostBack("/oDoct/oDoct_VisitSymptom_Add.ashx", Site.Blank, new()
            { ["PatientID"] = v, ["VisitNo"] = v, ["serialno"] = serial, ["SymptomID"] = "S1", ["SymptomName"] = name, ["SymptomDesc"] = "两天", ["Dept"] = "0101", ["OperatorNo"] = "1001", ["HospitalID"] = "1", ["Flag"] = flag })).Html;

            Assert.Equal("添加成功！", await Act("Add", "1", "头痛"));
            // A second Add with serial 1 is refused with a message naming the serial.
            Assert.Equal("此病人此次就诊下存在相同序号的就诊记录！此序号为：【1】", await Act("Add", "1", "头痛"));
            Assert.Equal("更新成功！", await Act("Update", "1", "头晕"));
            Assert.Equal("S1,头晕,两天,1001", Col($"select SymptomID,SymptomName,SymptomDesc,Operator from oDoct_VisitSymptom where VisitNo='{v}'"));
            // Updating serial 2, which was never added, fails.
            Assert.Equal("更新失败！", await Act("Update", "2", "头晕"));
            Assert.StartsWith("序号必须为整数！", await Act("Add", "a", "头晕"));
            Assert.Equal("删除成功！", await Act("Delete", "1", ""));
            // Deleting serial 1 again fails because the row is already gone.
            Assert.Equal("删除失败！", await Act("Delete", "1", ""));
        }

        [Theory]
        [InlineData("2024-03-01 08:30", "信息添加成功！", 1)]
        [InlineData("昨天", "日期时间格式错误：昨天", 0)]
        public async Task ExtenDataHandlerSavesTheFeverScreening(string start, string answer, int rows)
        {
            var site = await Site.Doctor();
            string v = Visit();
            // Operator 1002 and hospital 2 are posted, but the stored row has 1001 and 1 (452).
            var r = await site.PostBack("/oDoct/oDoct_VisitExtenData_Add.ashx", Site.Blank, new()
            { ["PatientID"] = v, ["VisitNo"] = v, ["HeatStartDate"] = start, ["VisitHeat"] = "38.5", ["LaxDesc"] = "正常", ["ContactDesc"] = "无", ["Memo"] = "", ["OperatorNo"] = "1002", ["HospitalID"] = "2", ["Flag"] = "Add" });
            // The reply starts with its message before the first '$'.
            Assert.Equal(answer, r.Html.Split('$')[0]);
            // An unparsable start time leaves no row behind.
            Assert.Equal(rows == 1 ? "2024-03-01 08:30,38.5,1001,1" : "", Col($"select convert(varchar(16),HeatStartDate,120),VisitHeat,Operator,HospitalID from oDoct_VisitExtenData where VisitNo='{v}'")); // 登录者的医院与操作员
        }

        [Fact]
        public async Task OutpatientLogListsTheDoctorsVisitsWithSymptoms()
        {
            var site = await Site.Doctor();
            // Two visits on the same day; `bare` has no complaint row.
            string v = Visit(date: "2031-01-02 10:00", diags: new[] { "1:胃炎" }), bare = Visit(date: "2031-01-02 11:00");
            Site.Sql($"insert into oDoct_VisitSymptom (HospitalID,VisitNo,SerialNo,SymptomName,SymptomDesc) values ('1','{v}',1,N'腹痛',N'一天')");
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderText,OrderFlag) values ('1','{v}',1,1,N'奥美拉唑','1')");
            var page = await site.Get("/oDoct/oDoct_VisitSymptom_Print.aspx");
            Assert.Contains("var strPrtMPath = ''", page.Html); // 无打印模板文件，不种路径
            // Posts hospital 2 together with the query fields, so the query must still return this
            // hospital-1 visit.
            var fields = new Dictionary<string, string> { ["Txt_StartDate"] = "2031-01-02", ["Txt_StopDate"] = "2031-01-02", ["ddl_Dept"] = "0101", ["ddl_Doctor"] = "1001", ["hid_HospitalID"] = "2" };
            var log = await site.PostBack("/oDoct/oDoct_VisitSymptom_Print.aspx", page, fields, "btn_Query");
            Assert.Contains($"<患者姓名>王{v}</患者姓名>", log.Html);
            // Complaint name and description are joined as "name：desc" inside CDATA.
            Assert.Contains("<症状和描述><![CDATA[腹痛：一天]]></症状和描述>", log.Html);
            Assert.Contains("<诊断><![CDATA[胃炎]]></诊断>", log.Html);
            Assert.Contains("<处理措施><![CDATA[奥美拉唑]]>", log.Html);
            Assert.DoesNotContain(bare, log.Html); // 只列有主诉的就诊
            // `cb_HaveAll` also lists visits without a complaint, so `bare` appears.
            fields["cb_HaveAll"] = "on";
            Assert.Contains(bare, (await site.PostBack("/oDoct/oDoct_VisitSymptom_Print.aspx", page, fields, "btn_Query")).Html);

            var doctors = await site.Ajax("Web.oDOCT.oDoct_VisitSymptom_Print,Web", "GetDoctor", new { strDeptID = "0102", strHospitalID = "2" }); // 按登录者的医院
            Assert.Contains("李医生", doctors.GetProperty("value").ToString());
        }

        [Fact]
        public async Task PreVisitListsThePatientsOtherFinishedVisits()
        {
            var site = await Site.Doctor();
            string p = "P5" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The current visit and the open visit have status 2; the finished one has status 6.
            string cur = Visit(p), done = Visit(p, "6", diags: new[] { "1:痛风" }), open = Visit(p, "2");
            var page = await site.Get($"/oDoct/oDoct_Templet_PreVisit.aspx?PatientID={p}&VisitNo={cur}");
            Assert.Contains($"VisitNo=\"{done}\"", page.Html);
            Assert.Contains("痛风", page.Html);
            Assert.Contains("<td>内科门诊</td><td>无</td><td>张医生</td>", page.Html);
            // The current visit and the other open visit are both left out, so only status-6
            // visits other than the current one are listed.
            Assert.DoesNotContain($"VisitNo=\"{cur}\"", page.Html);
            Assert.DoesNotContain($"VisitNo=\"{open}\"", page.Html);
        }

        [Fact]
        public async Task OriginalVisitPickerListsEarlierVisitsWithTheirMainDiagnosis()
        {
            // A visit with an empty patient ID, status 3, dated 1990, with a unique main diagnosis
            // text.
            string d = "原" + Guid.NewGuid().ToString("N").Substring(0, 8), v = Visit("", "3", "1990-01-01", "1:" + d);
            try
            {
                var page = await (await Site.Doctor()).Get("/oDoct/oDoct_SelectOriginalVisit.aspx");
                // The row shows the department name, the doctor code, a status label, the date and
                // the main diagnosis.
                Assert.Matches($"<td>内科门诊</td><td>1001</td><td>已就诊</td><td>[^<]*1990[^<]*</td><td>{d}</td>", page.Html);
            }
            finally { Site.Sql($"delete from Regist_Visit where VisitNo='{v}'"); }
        }
    }
}
