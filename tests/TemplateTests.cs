/*
 * Integration tests drive the order-template pages, AJAX methods and .ashx handlers of the running
 * site as a logged-in doctor, then check both the answer and the rows left in the database. Each
 * test takes fresh template numbers from Key and seeds drug, clinic or daily-drug templates, with
 * the Price_List rows the fee lookups read, through Site.Sql. It then reads them back through the
 * page or call under test. By default the seeds belong to hospital '1', department '0101' and
 * doctor '1001', and the scope and hospital assertions depend on that. Post, Value and Count wrap
 * a raw handler POST, the AJAX "value" property and a scalar count query.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 医嘱模板：药品模板、诊疗模板、常用药模板的维护、选择与带入
    /// </summary>
    [Collection("Templates")]
    public class TemplateTests
    {
        /// <summary>
        /// The seconds count is reduced modulo 20,000,000 before the multiplication by 100, so the
        /// largest start, 1,999,999,900, still fits in an int. For example, 12,345 seconds modulo
        /// gives 1,234,500, and the first Key returns 1,234,501. Runs started in different seconds
        /// begin 100 numbers apart, so they stay apart while each run takes fewer than 100 keys.
        /// </summary>
        static int seq = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 20_000_000) * 100;  // 每次运行各用一段模板号
        /// <summary>
        /// Interlocked.Increment returns the incremented value, so two tests calling Key at once
        /// can never get the same number.
        /// </summary>
        static int Key() => Interlocked.Increment(ref seq);

        /// <summary>药品模板：主表一行、明细一行（药品 D{no}，单价 2.5）；dept/doctor 为 null 时写 NULL</summary>
        static void DrugTemplet(int no, string name, string dept = "'0101'", string doctor = "'1001'", int outIn = 1) => Site.Sql(
            $"insert into Doct_Drug_Templet (HospitalID,TempletNo,TempletName,OrderClass,DiagCode,DeptCode,Doctor,ListNo,OutInFlag,PhoneticCode,WangCode) values ('1',{no},N'{name}','A','I10',{dept},{doctor},1,{outIn},'PY{no}','WB{no}');" +
            $"insert into Doct_Drug_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet) values ('1',{no},1,1,'A','D{no}',N'药品{no}','0.25g','盒',0.5,'g',N'口服','tid',3,1,N'日',1);" +
            $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','D{no}',N'药品{no}','0.25g','盒',2.5)");

        /// <summary>诊疗模板：主表一行、明细一项（项目 C{no}，单价 30）</summary>
        static void ClinicTemplet(int no, string name) => Site.Sql(
            $"insert into Doct_Clinic_Templet (HospitalID,TempletNo,TempletName,ItemClass,DiagCode,DeptCode,Doctor,OutInFlag) values ('1',{no},N'{name}','C','I10','0101','1001',1);" +
            $"insert into Doct_Clinic_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemClass,ItemCode) values ('1',{no},1,'C','C{no}');" +
            $"insert into Clinic_Item (HospitalID,ClinicClass,ClinicCode,ClinicName) values ('1','C','C{no}',N'检查{no}');" +
            $"insert into Price_List (HospitalID,Class,Code,Name,Unit,Price) values ('1','C','C{no}',N'检查{no}',N'次',30)");

        /// <summary>常用药模板一条（药品 Y{no}，单价 4）</summary>
        static void DailyTemplet(int no, string doctor = "'1001'", string dept = "NULL") => Site.Sql(
            $"insert into Doct_Drug_Templet_Daily (HospitalID,ItemNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet,DiagCode,DeptCode,Doctor,ListNo,OutInFlag,PhoneticCode,WangCode) " +
            $"values ('1',{no},'A','Y{no}',N'常用药{no}','10mg','片',1,'mg',N'口服',3,N'日','bid',2,1,N'日',1,'I10',{dept},{doctor},1,1,'CY{no}','WY{no}');" +
            $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','Y{no}',N'常用药{no}','10mg','片',4)");

        /// <summary>向处理程序 POST 表单（如页面脚本所为）</summary>
        static async Task<string> Post(Site s, string path, Dictionary<string, string> form) =>
            (await s.PostBack(path, new Site.Page(HttpStatusCode.OK, "", ""), form)).Html;

        /// <summary>
        /// AJAX replies wrap their result in a "value" property, and this reads it as a string.
        /// Calls that return tables read "value" directly instead.
        /// </summary>
        static string Value(JsonElement r) => r.GetProperty("value").GetString();

        /// <summary>
        /// Takes the first column of the first row, so the query must return at least one row.
        /// </summary>
        static int Count(string sql) => Convert.ToInt32(Site.Sql(sql).Rows[0][0]);

        [Fact]
        public async Task ShellAndTreePagesOpenForADoctor()
        {
            // Site.Doctor gives a session logged in as the doctor that the seeded templates belong
            // to.
            var s = await Site.Doctor();
            var shell = await s.Get("/oDoct/oDoct_Templete.aspx?SrcFlag=1");
            Assert.Equal(HttpStatusCode.OK, shell.Status);
            // The shell page is expected to carry its SrcFlag query value into the HTML it
            // renders.
            Assert.Contains("SrcFlag=1", shell.Html);
            Assert.Equal(HttpStatusCode.OK, (await s.Get("/oDoct/oDoct_TempleteListTree.aspx")).Status);
        }

        [Fact]
        public async Task TemplateDialogListsTheDoctorsTemplatesAndBringsDetailWithFee()
        {
            // The template name carries the number, so the assertions below match only this run's
            // row.
            int no = Key(); DrugTemplet(no, "选择模板" + no);
            var s = await Site.Doctor();
            string url = "/oDoct/oDoct_Drug_Template.aspx?FeeType=" + Uri.EscapeDataString("自费");
            // The GET supplies the form state. The postback then fires lb_Search with the template
            // number and only the personal-template box ticked.
            var page = await s.PostBack(url, await s.Get(url), new() { ["h_TempNo"] = no.ToString(), ["ck_Condition$0"] = "个人模板" }, "lb_Search");
            Assert.Contains("选择模板" + no, page.Html);
            // The TempletNo attribute on the row is what the page script uses when the row is
            // picked.
            Assert.Contains("TempletNo=\"" + no + "\"", page.Html);

            // DefaultDrugStock and TempFeeFlag are passed as the page script would send them, and
            // FeeType is sent unencoded here.
            var r = await s.Ajax("Web.oDOCT.oDoct_Drug_Template,Web", "GetTemplateDetail",
                new { TabFlag = "1", TempNo = no.ToString(), TempDetailNo = "", FeeType = "自费", TempFeeFlag = "1", DefaultDrugStock = "1,2,4,7" });
            // The answer is split on '@': part 0 holds the template lines and part 1 the fee rows,
            // each comma-separated.
            string[] parts = Value(r).Split('@');
            Assert.Contains("药品" + no, parts[0]);
            // The fee row is class, code, name, spec, unit and price, as seeded by DrugTemplet: A,
            // D{no}, 药品{no}, 0.25g, 盒, 2.5.
            Assert.Contains($",A,D{no},药品{no},0.25g,盒,2.5,", parts[1]);
        }

        /// <summary>
        /// TabFlag "1" selects drug templates and "2" clinic templates. itemName is the prefix of
        /// the seeded item name.
        /// </summary>
        [Theory]
        [InlineData("1", "药品")]
        [InlineData("2", "检查")]
        public async Task TemplateTreeBringsDrugOrClinicTemplateDetailAndFee(string tabFlag, string itemName)
        {
            int no = Key();
            if (tabFlag == "1") DrugTemplet(no, "树" + no); else ClinicTemplet(no, "树" + no);
            var s = await Site.Doctor();
            await s.Get("/oDoct/oDoct_TempleteListTree.aspx");
            var r = await s.Ajax("Web.oDOCT.oDoct_TempleteListTree,Web", "GetTemplateDetail",
                new { TabFlag = tabFlag, TempNo = no.ToString(), TempDetailNo = "1", FeeType = "自费", TempFeeFlag = "1", DefaultDrugStock = "" });
            // TempDetailNo "1" asks for the single seeded detail line.
            string[] parts = Value(r).Split('@');
            Assert.Contains(itemName + no, parts[0]);
            // Drug fees carry class A with code D{no}, and clinic fees carry class C with code
            // C{no}.
            Assert.Contains("," + (tabFlag == "1" ? "A,D" : "C,C") + no + ",", parts[1]);
        }

        [Fact]
        public async Task TemplateTreeBringsDailyDrugAndItsFee_AndABadNumberComesBackAsAMessage()
        {
            // Daily templates have no master and detail split, so a separate call,
            // GetDailyOrderDetail, serves them.
            int no = Key(); DailyTemplet(no);
            var s = await Site.Doctor();
            var r = await s.Ajax("Web.oDOCT.oDoct_TempleteListTree,Web", "GetDailyOrderDetail", new { TempNo = no.ToString(), FeeType = "自费", DefaultDrugStock = "" });
            Assert.Contains("常用药" + no, Value(r).Split('@')[0]);
            // The price 4 and spec 10mg come from the Price_List row that DailyTemplet inserts.
            Assert.Contains($",A,Y{no},常用药{no},10mg,片,4,", Value(r).Split('@')[1]);

            // A template number that is not an integer is expected back as a prompt text in
            // "value", not as a failed call.
            r = await s.Ajax("Web.oDOCT.oDoct_TempleteListTree,Web", "GetDailyOrderDetail", new { TempNo = "x1", FeeType = "自费", DefaultDrugStock = "" });
            Assert.StartsWith("中科友情提示：模板号或序号不是整数！", Value(r));
        }

        /// <summary>
        /// The title and item prefix differ by tab: drug details versus clinic details.
        /// </summary>
        [Theory]
        [InlineData("1", "药品模板明细", "药品")]
        [InlineData("2", "诊疗模板明细", "检查")]
        public async Task DetailPopupShowsTheTemplateLines(string tabFlag, string title, string itemName)
        {
            int no = Key();
            if (tabFlag == "1") DrugTemplet(no, "明细" + no); else ClinicTemplet(no, "明细" + no);
            var s = await Site.Doctor();
            var page = await s.Get($"/oDoct/oDoct_Drug_TemplateDetail.aspx?TempletNo={no}&TempletName=T%3Cb%3E{no}&TabFlag={tabFlag}");
            Assert.Contains(title, page.Html);
            Assert.Contains($"T&lt;b&gt;{no}", page.Html);
            Assert.Contains(itemName + no, page.Html);
        }

        [Fact]
        public async Task DoctorSavesOrdersAsDrugAndClinicTemplates()
        {
            // This test seeds nothing, so the key only makes the saved template names unique.
            int no = Key();
            var s = await Site.Doctor();
            await s.Get("/oDoct/oDoct_Templete_Add.aspx?EntrFlag=1");
            // strMaster holds comma-separated master fields. strDetail holds detail rows separated
            // by '|', with a trailing '|' after the last row. Both rows share item number 1 and
            // differ in sub number.
            var r = await s.Ajax("Web.oDOCT.oDoct_Templete_Add,Web", "SaveTemplet", new
            {
                strMaster = $"存药{no},A,I10,1,,PY,WB,0101,1001",
                strDetail = $"1,1,A,D{no},药品{no},0.25g,盒,0.5,g,口服,3,日,tid,3,1,日,1|1,2,A,E{no},药品E{no},,,1,g,口服,,,tid,3,1,日,1|",
                EntrFlag = "1"
            });
            Assert.Equal("1", Value(r));
            // Both detail rows are expected to join to the one new master that the session doctor
            // 1001 owns.
            Assert.Equal(2, Count($"select count(*) from Doct_Drug_Templet t inner join Doct_Drug_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'存药{no}' and t.Doctor='1001'"));

            // With EntrFlag "0" the same call saves a clinic template. The empty doctor field
            // leaves Doctor as '' and DeptCode as 0101.
            r = await s.Ajax("Web.oDOCT.oDoct_Templete_Add,Web", "SaveTemplet", new { strMaster = $"存诊{no},C,,1,,,,0101,", strDetail = $"1,C,C{no},,次", EntrFlag = "0" });
            Assert.Equal("1", Value(r));
            Assert.Equal(1, Count($"select count(*) from Doct_Clinic_Templet t inner join Doct_Clinic_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'存诊{no}' and t.DeptCode='0101' and t.Doctor=''"));
        }

        /// <summary>
        /// The cases are an empty template name, a detail row with too few fields, and a master
        /// whose fourth field is text where the saved templates carry 1.
        /// </summary>
        [Theory]
        [InlineData(",A,,1", "1,C,C1,,次", "请输入模板名称！")]
        [InlineData("名", "1,C,C1", "模板明细格式错误")]
        [InlineData("名,C,,门诊", "1,C,C1,,次", "模板数据格式错误")]
        public async Task SavingATemplateRefusesBadInputAndSavesNothing(string master, string detail, string message)
        {
            var s = await Site.Doctor();
            // The check compares a table-wide count before and after the call. It holds only
            // because the tests in this collection run one at a time, so nothing else adds clinic
            // templates between the two counts.
            int before = Count("select count(*) from Doct_Clinic_Templet");
            var r = await s.Ajax("Web.oDOCT.oDoct_Templete_Add,Web", "SaveTemplet", new { strMaster = master, strDetail = detail, EntrFlag = "0" });
            Assert.StartsWith("中科友情提示：" + message, Value(r));
            Assert.Equal(before, Count("select count(*) from Doct_Clinic_Templet"));
        }

        [Fact]
        public async Task SaveDialogLoadsTheVisitOrdersWithTheirSpecAndUnit()
        {
            // The visit number is made unique per run from the same key sequence.
            string visit = "T7" + Key();
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderClass,OrderCode) values ('1','{visit}',1,1,'A','X1');" +
                     $"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PriceClass,PriceCode,PriceSpec,Unit) values ('1','{visit}',1,1,1,'A','X1','10mg',N'片')");
            var s = await Site.Doctor();
            var r = await s.Ajax("Web.oDOCT.oDoct_Templete_Add,Web", "GetSaveTempletSpec", new { VisitNo = visit });
            // dtorder joins the order row with its fee detail to add PriceSpec and Unit, and every
            // value is serialized as a string.
            Assert.Contains("{\"dtorder\":[{\"OrderNo\":\"1\",\"OrderSubNo\":\"1\",\"OrderClass\":\"A\",\"OrderCode\":\"X1\",\"PriceSpec\":\"10mg\",\"Unit\":\"片\"}]}", Value(r));
            // An unknown visit gives an empty string, not an empty JSON list.
            Assert.Equal("", Value(await s.Ajax("Web.oDOCT.oDoct_Templete_Add,Web", "GetSaveTempletSpec", new { VisitNo = visit + "none" })));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public async Task OrderTemplatePickerFindsTemplatesByCodeAndScope(int kind)
        {
            // kind 0 seeds a drug template and kind 1 a clinic template. rad_TempDrug below picks
            // the matching list.
            int no = Key();
            if (kind == 0) DrugTemplet(no, "选" + no); else ClinicTemplet(no, "选" + no);
            // The phonetic code is set to PK{no} so a search by code can only hit this template.
            Site.Sql($"update {(kind == 0 ? "Doct_Drug_Templet" : "Doct_Clinic_Templet")} set PhoneticCode='PK{no}' where TempletNo={no} and HospitalID='1'");
            var s = await Site.Doctor();
            var page = await s.Get("/oDoct/oDoct_OrderTemplateSel.aspx?Flag=1");
            var form = new Dictionary<string, string> { ["txt_DrugName"] = "PK" + no, ["h_Flag"] = "1", ["rad_TempDrug"] = kind == 0 ? "药品" : "项目", ["rad_TempHos"] = "1", ["ck_Condition$0"] = "个人模板", ["btn_Search"] = "查询" };
            var found = await s.PostBack("/oDoct/oDoct_OrderTemplateSel.aspx?Flag=1", page, form);
            Assert.Contains("选" + no, found.Html);
            Assert.Contains("ondblclick=\"SetOrder()\"", found.Html);
            // I10 is the diagnosis code that both seed helpers store.
            Assert.Contains(">I10</td>", found.Html);
            // 按计算列（别名）排序
            foreach (var col in new[] { "Class", "DeptName" })
                Assert.Contains("选" + no, (await s.PostBack("/oDoct/oDoct_OrderTemplateSel.aspx?Flag=1", found, new() { ["__EVENTARGUMENT"] = "Sort$" + col }, "TempGridView")).Html);

            // 住院模板中没有它
            form["rad_TempHos"] = "3";
            // The form is posted from the first page with only the hospital scope changed, so this
            // checks the filter and not any leftover grid state.
            Assert.DoesNotContain("选" + no, (await s.PostBack("/oDoct/oDoct_OrderTemplateSel.aspx?Flag=1", page, form)).Html);
        }

        [Theory]
        [InlineData("oDoct_OrderDrugTemSel.aspx", "submitData=\"A,Y{0},2,1,日\"")]
        [InlineData("oDoct_OrderDrugTempsSel.aspx?Flag=1", "ondblclick=\"GetDrug()\"")]
        public async Task DailyDrugPickersFindTheDoctorsTemplateByCode(string url, string rowMark)
        {
            // Two daily templates are seeded, and the second is then moved out of hospital '1'.
            int no = Key(), other = Key(); DailyTemplet(no); DailyTemplet(other);
            // The other template gets the same search code, CY{no}, so only the hospital filter
            // can keep it out of the result.
            Site.Sql($"update Doct_Drug_Templet_Daily set HospitalID='2',PhoneticCode='CY{no}' where ItemNo={other}");  // 外院的
            var s = await Site.Doctor();
            var page = await s.Get("/oDoct/" + url);
            var form = new Dictionary<string, string> { ["txt_DrugName"] = "CY" + no, ["h_Flag"] = "1", ["rad_Out"] = "门诊", ["ck_Condition$0"] = "个人模板", ["ck_Condition$1"] = "科室模板", ["btn_Search"] = "查询" };
            var found = await s.PostBack("/oDoct/" + url, page, form);
            Assert.Contains("常用药" + no, found.Html);
            Assert.DoesNotContain("常用药" + other, found.Html);
            // For the first picker, rowMark becomes submitData="A,Y{no},2,1,日": class, code,
            // FreqCounter, FreqInterval and FreqIntervalUnit from DailyTemplet.
            Assert.Contains(string.Format(rowMark, no), found.Html);

            form["rad_Out"] = "住院";
            // The seeded row has OutInFlag 1, and switching the radio to 住院 must drop it.
            var inpatient = await s.PostBack("/oDoct/" + url, found, form);
            Assert.DoesNotContain("常用药" + no, inpatient.Html);
            // 再排序：按后一次查询的条件
            Assert.DoesNotContain("常用药" + no, (await s.PostBack("/oDoct/" + url, inpatient, new() { ["__EVENTARGUMENT"] = "Sort$ItemNo" }, "DrugTempGridView")).Html);
        }

        /// <summary>
        /// Here Type "0" means drug and "1" clinic, unlike TabFlag, where drug is "1".
        /// </summary>
        [Theory]
        [InlineData("0", "药品")]
        [InlineData("1", "检查")]
        public async Task OrderTemplateDetailViewShowsDrugOrTreatmentLines(string type, string itemName)
        {
            int no = Key();
            if (type == "0") DrugTemplet(no, "看" + no); else ClinicTemplet(no, "看" + no);
            var s = await Site.Doctor();
            var page = await s.Get($"/oDoct/oDoct_RegBook.aspx?Type={type}&TempletNo={no}");
            Assert.Contains(itemName + no, page.Html);
            Assert.Contains(type == "0" ? "一次剂量" : "医嘱名称", page.Html);
            // 排序后各列仍只一份
            var sorted = await s.PostBack($"/oDoct/oDoct_RegBook.aspx?Type={type}&TempletNo={no}", page, new() { ["__EVENTARGUMENT"] = "Sort$ItemNo" }, "TempDetailGridView");
            Assert.Contains(itemName + no, sorted.Html);
            // Splitting on the header text gives exactly 2 parts when the header appears once, so
            // sorting must not add a second copy of the columns.
            Assert.Equal(2, sorted.Html.Split(type == "0" ? "一次剂量" : "医嘱名称").Length);
        }

        [Fact]
        public async Task DrugTemplateAdminQueriesAndOpensATemplateForEditing()
        {
            int no = Key(); DrugTemplet(no, "维护" + no, "''", "'1001'");
            Site.Sql($"update Doct_Drug_Templet_Detail set OrderText=N'<b>药品{no}' where TempletNo={no}");
            var s = await Site.Doctor();
            var page = await s.Get("/oDoct/oDoct_Drug_Templet_Admin.aspx?entr=0");
            Assert.Contains("门诊药品模板维护", page.Html);
            Assert.Contains(">tid</option>", page.Html);
            // The query filters by name together with the diagnosis text and the diagnosis code in
            // the hidden field.
            var list = await s.PostBack("/oDoct/oDoct_Drug_Templet_Admin.aspx?entr=0", page, new() { ["TempletName"] = "维护" + no, ["txtClinicCode"] = "高血压", ["hid_DiagnosisCode"] = "I10", ["btnQuery"] = "查询" });
            Assert.Contains("维护" + no, list.Html);

            // An image-button click posts its .x and .y coordinates. ctl02 is the first data row
            // of the grid.
            var edit = await s.PostBack("/oDoct/oDoct_Drug_Templet_Admin.aspx?entr=0", list, new() { ["GriDViewDrugTemplet$ctl02$ImgBEdit.x"] = "1", ["GriDViewDrugTemplet$ctl02$ImgBEdit.y"] = "1" });
            // submitData lists FreqCounter 3, FreqInterval 1, unit 日, code, class, spec and unit,
            // as seeded by DrugTemplet.
            Assert.Contains("<tr submitData='3,1,日,D" + no + ",A,0.25g,盒'>", edit.Html);
            Assert.Contains("AddtextToHidAct('Person')", edit.Html);
            Assert.Contains($"<td>&lt;b&gt;药品{no}</td>", edit.Html);

            var r = await s.Ajax("Web.oDOCT.oDoct_Drug_Templet_Admin,Web", "GetData_Master", new { TempletNo = no.ToString(), HospitalID = "2" });  // 医院取自会话
            Assert.Equal("维护" + no, r.GetProperty("value").GetProperty("Rows")[0].GetProperty("TempletName").GetString());
            r = await s.Ajax("Web.oDOCT.oDoct_Drug_Templet_Admin,Web", "Get_Data_HZ", new { Fid = "bid" });
            // Get_Data_HZ looks up a frequency code. For bid the test expects a FreqCounter of 2.
            Assert.Equal(2, r.GetProperty("value").GetProperty("Rows")[0].GetProperty("FreqCounter").GetInt32());
        }

        [Fact]
        public async Task DrugTemplateHandlerAddsUpdatesAndDeletes()
        {
            int no = Key();
            var s = await Site.Doctor();
            // Each action on this handler is chosen by ActMothed, and the same form is reused
            // through Add, Update and Delete.
            const string url = "/oDoct/oDoct_DrugTemplet_Admin.ashx";
            var form = new Dictionary<string, string>
            {
                ["ActMothed"] = "Add", ["oDoct_TempletNo"] = no.ToString(), ["hospitalID"] = "2", ["Dept"] = "0101", ["Doctor"] = "",  // 医院取自会话（1）
                ["oDoc_templet_Master"] = $"科室药{no},A,I10,2,3,KS,WB", ["data"] = $"1,1,A,D{no},药{no},,,1,g,口服,,,qd,1,1,日,1"
            };
            // The Add answer carries leading and trailing spaces and a 数据： prefix, so it is
            // compared exactly.
            Assert.Equal(" 数据：添加操作成功！ ", await Post(s, url, form));
            // The fourth master field, 2, is stored as OutInFlag, and the posted Dept and empty
            // Doctor become the scope.
            Assert.Equal("科室药" + no, Site.Sql($"select TempletName from Doct_Drug_Templet where TempletNo={no} and DeptCode='0101' and Doctor='' and OutInFlag=2").Rows[0][0]);

            // Update replaces the master with a shorter field list and the detail with two rows.
            form["ActMothed"] = "Update"; form["oDoc_templet_Master"] = $"改药{no},A,I10,1"; form["data"] = $"1,1,A,D{no},药{no},,,1,g,口服,,,qd,1,1,日,1|2,1,A,E{no},药E,,,2,g,口服,,,bid,2,1,日,1";
            Assert.Equal(" 更新操作成功！ ", await Post(s, url, form));
            // Two detail rows under hospital '1' show that the old row was replaced, not kept
            // alongside the new ones, and that the posted hospital 2 was not used.
            Assert.Equal(2, Count($"select count(*) from Doct_Drug_Templet_Detail where TempletNo={no} and HospitalID='1'"));
            Assert.Equal("改药" + no, Site.Sql($"select TempletName from Doct_Drug_Templet where TempletNo={no}").Rows[0][0]);

            form["ActMothed"] = "Delete";
            Assert.Equal(" 删除操作成功！ ", await Post(s, url, form));
            // Summing both counts checks that the master and the detail are both gone.
            Assert.Equal(0, Count($"select count(*) from Doct_Drug_Templet_Detail where TempletNo={no}") + Count($"select count(*) from Doct_Drug_Templet where TempletNo={no}"));

            // 已不存在的模板：更新、删除皆失败
            Assert.Equal("删除操作失败！", await Post(s, url, form));
            form["ActMothed"] = "Update";
            Assert.Equal("更新操作失败！", await Post(s, url, form));
            // An Update on a missing template must also not write any detail rows.
            Assert.Equal(0, Count($"select count(*) from Doct_Drug_Templet_Detail where TempletNo={no}"));
        }

        [Fact]
        public async Task DrugTemplateHandlerAnswersTheErrorAndKeepsNothingWhenADetailRowIsBad()
        {
            int no = Key();
            var s = await Site.Doctor();
            // The two detail rows repeat the same item and sub number, 1,1. The test expects the
            // whole add to fail.
            string answer = await Post(s, "/oDoct/oDoct_DrugTemplet_Admin.ashx", new()
            {
                ["ActMothed"] = "Add", ["oDoct_TempletNo"] = no.ToString(), ["hospitalID"] = "1", ["Dept"] = "", ["Doctor"] = "1001",
                ["oDoc_templet_Master"] = $"坏{no},A", ["data"] = $"1,1,A,D{no},药,,,1,g,口服,,,qd,1,1,日,1|1,1,A,D{no},重复,,,1,g,口服,,,qd,1,1,日,1"
            });
            Assert.DoesNotContain("成功", answer);
            // No master row may remain, so a failed detail insert leaves nothing behind.
            Assert.Equal(0, Count($"select count(*) from Doct_Drug_Templet where TempletNo={no}"));
        }

        [Fact]
        public async Task ClinicTemplateAdminOpensAndReadsATemplateThroughAjax()
        {
            int no = Key(); ClinicTemplet(no, "诊维" + no);
            var s = await Site.Doctor();
            var page = await s.Get("/oDoct/oDoct_Clinic_Templet_Admin.aspx?entr=1&Admin_Flag=1");
            Assert.Contains("住院诊疗项目模板维护", page.Html);
            // Opening the admin page is expected to prefill hidTempletNo with a numeric template
            // number.
            Assert.Matches("name=\"hidTempletNo\" value=\"\\d+\"", page.Html);
            var r = await s.Ajax("Web.oDOCT.oDoct_Clinic_Templet_Admin,Web", "GetData_Detail", new { str_TempletNo = no.ToString(), Hid = "2" });  // 医院取自会话，不取所传
            var row = r.GetProperty("value").GetProperty("Rows")[0];
            // ItemCodeName is the Clinic_Item name seeded by ClinicTemplet.
            Assert.Equal("检查" + no, row.GetProperty("ItemCodeName").GetString());
            Assert.Equal("检查", row.GetProperty("ItemclassName").GetString());
            r = await s.Ajax("Web.oDOCT.oDoct_Clinic_Templet_Admin,Web", "GetData_Master", new { TempletNo = no.ToString(), HospitalID = "2" });
            Assert.Equal("诊维" + no, r.GetProperty("value").GetProperty("Rows")[0].GetProperty("TempletName").GetString());
        }

        [Fact]
        public async Task ClinicTemplateHandlerAddsUpdatesAndDeletes()
        {
            int no = Key();
            var s = await Site.Doctor();
            // The clinic handler takes the same ActMothed form as the drug handler.
            const string url = "/oDoct/oDoct_ClinicTemplet_Admin.ashx";
            var form = new Dictionary<string, string>
            {
                ["ActMothed"] = "Add", ["oDoct_TempletNo"] = no.ToString(), ["hospitalID"] = "1", ["Dept"] = "", ["Doctor"] = "",
                ["oDoc_templet_Master"] = $"全院诊{no},C,,1", ["data"] = $"1,C,C{no},,次|2,D,B{no},,次"
            };
            // Unlike the drug handler, the Add answer here has no leading space or prefix.
            Assert.Equal("添加操作成功！ ", await Post(s, url, form));
            Assert.Equal(2, Count($"select count(*) from Doct_Clinic_Templet_Detail where TempletNo={no} and HospitalID='1'"));

            form["ActMothed"] = "Update"; form["data"] = $"1,E,Z{no},,次";
            Assert.Equal(" 更新操作成功！ ", await Post(s, url, form));
            Assert.Equal("Z" + no, Site.Sql($"select ItemCode from Doct_Clinic_Templet_Detail where TempletNo={no}").Rows[0][0]);

            form["ActMothed"] = "Delete";
            Assert.Equal(" 删除操作成功！ ", await Post(s, url, form));
            Assert.Equal(0, Count($"select count(*) from Doct_Clinic_Templet where TempletNo={no}"));
        }

        [Fact]
        public async Task DailyTemplateAdminListsPersonalTemplatesAndDeletesOne()
        {
            int no = Key(); DailyTemplet(no);
            var s = await Site.Doctor();
            var page = await s.Get("/oDoct/oDoct_DrugDaily_Templet_Admin.aspx?useflag=0");
            Assert.Contains("常用药模板维护", page.Html);
            // The list is filtered by drug code in the hidden field and by the personal scope
            // radio, and is searched through the btnQuery event.
            var list = await s.PostBack("/oDoct/oDoct_DrugDaily_Templet_Admin.aspx?useflag=0", page, new() { ["hid_OrderCode_Drug"] = "Y" + no, ["UseFlag"] = "radPerson" }, "btnQuery");
            Assert.Contains("常用药" + no, list.Html);

            // ImageButton6 of the first data row is the row's delete button, and the click posts
            // its coordinates.
            var del = await s.PostBack("/oDoct/oDoct_DrugDaily_Templet_Admin.aspx?useflag=0", list,
                new() { ["GriDViewVisitTemplet$ctl02$ImageButton6.x"] = "1", ["GriDViewVisitTemplet$ctl02$ImageButton6.y"] = "1", ["UseFlag"] = "radPerson" });
            Assert.Contains("常用药模板删除成功！", del.Html);
            Assert.Equal(0, Count($"select count(*) from Doct_Drug_Templet_Daily where ItemNo={no}"));
        }

        [Fact]
        public async Task DailyTemplateHandlerAddsUpdatesAndDeletes()
        {
            int no = Key();
            var s = await Site.Doctor();
            // The daily handler takes flat fields, one per column, keyed by ItemNo and not by a
            // template master.
            const string url = "/oDoct/oDoct_DrugDaily_Templet_Admin.ashx";
            var form = new Dictionary<string, string>
            {
                ["ActMothed"] = "Add", ["ItemNo"] = no.ToString(), ["OrderClass"] = "A", ["OrderCode"] = "Y" + no, ["OrderText"] = "新常用" + no, ["Dosage"] = "1.5",
                ["DosageUnit"] = "mg", ["Administration"] = "口服", ["Duration"] = "3", ["DurationUnit"] = "日", ["Frequecy"] = "tid", ["FreqCounter"] = "3",
                ["FreqInterVal"] = "1", ["FreqIntervalUnit"] = "日", ["ItemSet"] = "1", ["DiagCode"] = "", ["DeptCode"] = "0101", ["Doctor"] = "", ["ListNo"] = "1",
                ["OutInFlag"] = "1", ["Specification"] = "10mg", ["Unit"] = "片", ["PhoneticCode"] = "XCY", ["WangCode"] = "UIW", ["HospitalID"] = "1"
            };
            Assert.Equal(" 数据：添加操作成功！ ", await Post(s, url, form));
            form["ActMothed"] = "Update"; form["Dosage"] = "2"; form["FreqInterVal"] = "2";
            Assert.Equal(" 更新操作成功！ ", await Post(s, url, form));
            var row = Site.Sql($"select Dosage,FreqInterval,DeptCode from Doct_Drug_Templet_Daily where ItemNo={no} and HospitalID='1'").Rows[0];
            // The department 0101 from the Add must survive the Update.
            Assert.Equal((2m, 2, "0101"), (Convert.ToDecimal(row[0]), Convert.ToInt32(row[1]), (string)row[2]));
            form["ActMothed"] = "Delete";
            Assert.Equal(" 删除操作成功！ ", await Post(s, url, form));
            // A second Delete finds nothing left and reports failure without the surrounding
            // spaces.
            Assert.Equal("删除操作失败！", await Post(s, url, form));
            // 剂量不是数：答出异常信息
            form["ActMothed"] = "Add"; form["Dosage"] = "x";
            Assert.DoesNotContain("成功", await Post(s, url, form));
        }

        [Fact]
        public async Task DailyDrugChooserListsTemplatesAndBringsTheirFee()
        {
            // The second template belongs to doctor 1002, so it is someone else's personal
            // template.
            int no = Key(), other = Key(); DailyTemplet(no); DailyTemplet(other, "'1002'");
            var s = await Site.Doctor();
            string url = "/oDoct/oDoct_Drug_DailyTemplete.aspx?FeeType=" + Uri.EscapeDataString("自费");
            var page = await s.PostBack(url, await s.Get(url), new() { ["h_TempNo"] = no.ToString(), ["ck_Condition$0"] = "个人模板" }, "lb_Search");
            Assert.Contains("OrderCode=\"Y" + no + "\"", page.Html);
            // 只勾个人模板：别的医生的不列出
            Assert.DoesNotContain("OrderCode=\"Y" + other + "\"", (await s.PostBack(url, page, new() { ["h_TempNo"] = other.ToString(), ["ck_Condition$0"] = "个人模板" }, "lb_Search")).Html);
            var r = await s.Ajax("Web.oDOCT.oDoct_Drug_DailyTemplete,Web", "GetTemplateDetail", new { TempNo = no.ToString(), FeeType = "自费" });
            // The fee lookup is expected to return the daily drug's class and code.
            Assert.Contains($",A,Y{no},", Value(r));
        }
    }
}
