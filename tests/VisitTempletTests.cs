/*
 * Tests cover visit templates: their admin page and .ashx handler, the sub-template choosers, the
 * template picker, the item list and one browser-driven edit. Seed writes a template with numbered
 * sub-template rows for hospital '1'. Keys are random GUID fragments, so runs and parallel tests
 * do not share rows. Post sends the same form the admin script sends, including hospital 2, which
 * the handler is expected to ignore in favour of the session hospital. Val and Query read back
 * what the server put into the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 就诊模板：维护页与其处理程序、组套选择、模板选择与明细
    /// </summary>
    public class VisitTempletTests
    {
        const string Admin = "/oDoct/oDoct_Visit_Templet_Admin.aspx", Handler = "/oDoct/oDoct_Templet_Admin.ashx";

        /// <summary>
        /// Takes the first 8 hex digits of a new GUID, so Key("感冒") gives 感冒 followed by eight hex
        /// characters.
        /// </summary>
        static string Key(string prefix = "V") => prefix + Guid.NewGuid().ToString("N")[..8];

        /// <summary>输入框（按 id）的值</summary>
        static string Val(string html, string id)
        {
            // Matches the first input tag whose id equals the given id, in any attribute order.
            // The value is then HTML-decoded, and an input that is missing yields "".
            var tag = Regex.Match(html, "<input[^>]*\\bid=\"" + id + "\"[^>]*>").Value;
            return WebUtility.HtmlDecode(Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>如维护页脚本那样向处理程序提交（所传医院 2 不用，取会话的 1）</summary>
        static async Task<string> Post(Site s, string act, string no, string master, string data, string scope = "Person") =>
            (await s.PostBack(Handler, Site.Blank, new() { ["ActMothed"] = act, ["oDoct_TempletNo"] = no, ["hospitalID"] = "2", ["Dept"] = "0101",
                ["Doctor"] = "1001", ["AddAct"] = scope, ["oDoc_templet_Master"] = master, ["data"] = data })).Html.Trim();

        /// <summary>造一个就诊模板及 n 行组套明细</summary>
        static void Seed(string no, string name, string dept = "", string doctor = "1001", int n = 2) =>
            Site.Sql($"insert into oDoct_Visit_Templet (HospitalID,TempletNo,TempletName,DiagCode,DeptCode,Doctor) values ('1','{no}',N'{name}','J00','{dept}','{doctor}') "
                + string.Concat(Enumerable.Range(1, n).Select(i =>
                    $"insert into oDoct_Visit_Templet_Detail (HospitalID,TempletNo,TSNo,TSClass,STSClass,TSTempletNo,TempletName) values ('1','{no}',{i},N'药品','1','D{i}',N'组套{i}') ")));

        /// <summary>维护页按模板名称（及范围）查询</summary>
        static async Task<Site.Page> Query(Site s, string name, string scope = "")
        {
            // Each query starts from a fresh GET, so no earlier postback state shapes the result.
            var page = await s.Get(Admin);
            return await s.PostBack(Admin, page, new() { ["txtTempletMx"] = name, ["CheckAct"] = scope, ["btnQuery"] = "查询" });
        }

        [Fact]
        public async Task AddedTemplateIsFoundAndLoadedForEditOnTheAdminPage()
        {
            var s = await Site.Doctor();
            // The page's prefilled hidTempletNo is used as the number of the new template.
            string no = Val((await s.Get(Admin)).Html, "hidTempletNo"), name = Key("感冒");
            // The master is name|diag|phonetic|wangcode. The data rows are separated by '^', each
            // being TSNo|class|STSClass|TSTempletNo|name.
            Assert.Equal("数据： 添加操作成功！", await Post(s, "Add", no, name + "|J00|GM|AW", "1|药品|1|D01|感冒<b>药^2|诊断|9|G01|感冒诊断"));

            var found = await Query(s, name);
            Assert.Contains(">" + name + "<", found.Html);
            Assert.Contains("张医生", found.Html);
            // 按诊断查询：诊断框显示名称，选中的诊断编码在隐藏域
            var byDiag = await s.PostBack(Admin, await s.Get(Admin), new() { ["txtTempletMx"] = name, ["txtClinic"] = "感冒", ["hid_DiagnosisCode"] = "J00", ["btnQuery"] = "查询" });
            Assert.Contains(">" + name + "<", byDiag.Html);
            // The edit button's control name is taken from the grid, because its ctl index depends
            // on the row position.
            string edit = Regex.Match(found.Html, "name=\"(GriDViewVisitTemplet\\$ctl\\d+\\$ImgBEdit)\"").Groups[1].Value;

            var form = await s.PostBack(Admin, found, new() { [edit + ".x"] = "3", [edit + ".y"] = "3" });
            Assert.Equal(name, Val(form.Html, "txtTempletMx"));
            Assert.Equal("GM", Val(form.Html, "txtPhonecticCode"));
            Assert.Equal("Update", Val(form.Html, "hid_AddOrUpdate"));
            Assert.Contains("AddtextToHidAct('Person')", form.Html);
            // submitData holds the STSClass of the row, here 1 and 9, and the sub-template name is
            // HTML-encoded.
            Assert.Contains("<tr submitData='1'><td >1</td><td>药品</td><td>D01</td><td><span>感冒&lt;b&gt;药</span>", form.Html);
            Assert.Contains("<tr submitData='9'><td >2</td><td>诊断</td><td>G01</td>", form.Html);
        }

        [Fact]
        public async Task UpdateReplacesMasterAndDetailAndDeleteRemovesBoth()
        {
            var s = await Site.Doctor();
            string no = Key(), name = Key("旧");
            Seed(no, name);
            // Update with scope Dept empties the diagnosis codes and replaces both detail rows
            // with the single M9 row.
            Assert.Equal("更新操作成功！", await Post(s, "Update", no, name + "新|J01||", "1|病历|3|M9|门诊病历", "Dept"));

            var found = await Query(s, name + "新");
            Assert.Contains("内科门诊", found.Html);
            var detail = await s.Ajax("Web.oDOCT.oDoct_Visit_Templet_Admin,Web", "GetData_Detail", new { str_TempletNo = no, Hid = "1" });
            // Assert.Single fails if any of the two seeded detail rows survived the update.
            var row = Assert.Single(detail.GetProperty("value").GetProperty("Rows").EnumerateArray());
            Assert.Equal("M9", row.GetProperty("TSTempletNo").GetString());
            // 他院的模板：传入他院编号也只按本院（会话）取
            string other = Key();
            // Only a detail row is inserted for hospital 2. Asking for it with Hid "2" must still
            // return nothing.
            Site.Sql($"insert into oDoct_Visit_Templet_Detail (HospitalID,TempletNo,TSNo,TSClass,STSClass,TSTempletNo,TempletName) values ('2','{other}',1,N'药品','1','X9',N'他院')");
            Assert.Empty((await s.Ajax("Web.oDOCT.oDoct_Visit_Templet_Admin,Web", "GetData_Detail", new { str_TempletNo = other, Hid = "2" })).GetProperty("value").GetProperty("Rows").EnumerateArray());

            // 删除按钮：记下模板号并调起删除脚本，脚本再向处理程序提交删除
            string del = Regex.Match(found.Html, "name=\"(GriDViewVisitTemplet\\$ctl\\d+\\$ImgBDel)\"").Groups[1].Value;
            // The delete button does not delete. It stores the number in a hidden field and emits
            // the script call that posts the delete to the handler.
            var armed = await s.PostBack(Admin, found, new() { [del + ".x"] = "1", [del + ".y"] = "1" });
            Assert.Equal(no, Val(armed.Html, "hidTempletNoUpOrDelData"));
            Assert.Contains("Delete_Visit_Templet();", armed.Html);
            Assert.Equal("删除操作成功！", await Post(s, "Delete", no, null, null));
            Assert.Equal(0, Convert.ToInt32(Site.Sql($"select count(*) from oDoct_Visit_Templet_Detail where TempletNo='{no}'").Rows[0][0]));
            Assert.DoesNotContain(">" + name + "新<", (await Query(s, name + "新")).Html);
        }

        /// <summary>
        /// The scope decides which of Dept and Doctor the handler keeps: Person keeps the doctor,
        /// Dept keeps the department, and ALL keeps neither.
        /// </summary>
        [Theory]
        [InlineData("Person", "", "1001")]
        [InlineData("Dept", "0101", "")]
        [InlineData("ALL", "", "")]
        public async Task ScopeDecidesDeptAndDoctorAndTheAdminQueryFiltersByIt(string scope, string dept, string doctor)
        {
            var s = await Site.Doctor();
            string no = Key(), name = Key("范围");
            Assert.Equal("数据： 添加操作成功！", await Post(s, "Add", no, name, "", scope));
            var row = Site.Sql($"select DeptCode,Doctor from oDoct_Visit_Templet where TempletNo='{no}'").Rows[0];
            Assert.Equal((dept, doctor), (row[0].ToString(), row[1].ToString()));

            Assert.Contains(">" + name + "<", (await Query(s, name, scope)).Html);
            // The admin query for a different scope must hide the template. For ALL it checks
            // Person, and for the others it checks ALL.
            Assert.DoesNotContain(">" + name + "<", (await Query(s, name, scope == "ALL" ? "Person" : "ALL")).Html);
        }

        /// <summary>
        /// The expected replies with a trailing '$' show that the reason text ends at that
        /// separator.
        /// </summary>
        [Theory]
        [InlineData("Add", "Nobody", "名|J00", "", "请选择模板的使用范围")]
        [InlineData("Add", "Person", "|J00", "", "模板名称不能为空！$")]
        [InlineData("Add", "Person", "名", "x|药品|1|D1|药", "组套明细数据不正确！$")]
        [InlineData("Add", "Person", "名", "exists", "模板编号已存在")]
        [InlineData("Update", "Person", "名", "", "更新操作失败！")]
        [InlineData("Delete", "Person", null, null, "删除操作失败！")]
        public async Task HandlerRefusesBadInputAndMissingTemplates(string act, string scope, string master, string data, string message)
        {
            var s = await Site.Doctor();
            string no = Key();
            bool exists = data == "exists";
            // The exists case seeds a template with the same number first, so the Add must fail
            // and leave exactly that one row.
            if (exists) { Seed(no, Key()); data = ""; }
            Assert.StartsWith(message, await Post(s, act, no, master, data, scope));
            Assert.Equal(exists ? 1 : 0, Convert.ToInt32(Site.Sql($"select count(*) from oDoct_Visit_Templet where TempletNo='{no}'").Rows[0][0]));
        }

        /// <summary>
        /// The last case sends no scope at all. chkAll with a department set does not match,
        /// because an all-hospital template here has an empty department.
        /// </summary>
        [Theory]
        [InlineData("chkAll", "", "", true)]
        [InlineData("chkDept", "0101", "", true)]
        [InlineData("chkAll", "0101", "", false)]
        [InlineData("chkPerson", "", "doctor", true)]
        [InlineData("", "0101", "", true)]
        public async Task SubPageSearchesByNameAndScopeAndReturnsTheTickedTemplets(string radio, string dept, string doctor, bool found)
        {
            var s = await Site.Doctor();
            string no = Key(), name = Key("子");
            Seed(no, name, dept, doctor);
            const string sub = "/oDoct/oDoct_Visit_Templet_Sub.aspx";
            // 未选范围（页面打开时无单选选中）：不按范围筛选
            var scope = radio == "" ? new Dictionary<string, string>() : new() { ["Scope"] = radio };
            // new(scope) copies the scope entries into the form, so each postback carries the same
            // radio state.
            var list = await s.PostBack(sub, await s.Get(sub), new(scope) { ["txtTempletName"] = name, ["btnQuery"] = "查询" });
            Assert.Equal(found, list.Html.Contains(">" + no + "<"));
            if (!found) return;

            // Ticking the first row's checkbox and confirming returns its number followed by '|'.
            var ok = await s.PostBack(sub, list, new(scope) { ["TempletGridView$ctl02$cb_item"] = "on", ["btnSelOK"] = "确定" });
            Assert.Equal(no + "|", Val(ok.Html, "hidReturnMainNO"));
            // The detail link is fired as an event on the grid row, and its response stores the
            // number and opens the sub-template detail window.
            var detail = await s.PostBack(sub, list, scope, "TempletGridView$ctl02$lbDetail");
            Assert.Equal(no, Val(detail.Html, "hidTempletNO"));
            Assert.Contains("OpenZCMXSel();", detail.Html);
        }

        [Fact]
        public async Task SubDetailListsTheSubTempletLinesAndAdminDetailOpens()
        {
            var s = await Site.Doctor();
            string no = Key();
            Seed(no, Key());
            var page = await s.Get("/oDoct/oDoct_Visit_Templet_SubDetail.aspx?DeTemplentNo=" + no);
            Assert.Contains("<td>D1</td><td>组套1</td>", page.Html);
            Assert.Contains("<td>D2</td><td>组套2</td>", page.Html);
            Assert.Equal(HttpStatusCode.OK, (await s.Get("/oDoct/oDoct_Visit_Templet_AdminDetail.aspx")).Status);
        }

        /// <summary>
        /// Each OrderClass lists a different source table in its own grid, and the insert template
        /// fills {0} with the key and {1} with the name.
        /// </summary>
        [Theory]
        [InlineData("1", "GridViewDrug", "insert into Doct_Drug_Templet (HospitalID,TempletNo,TempletName) values ('1',{0},N'{1}')")]
        [InlineData("2", "GridViewClinic", "insert into Doct_Clinic_Templet (HospitalID,TempletNo,TempletName) values ('1',{0},N'{1}')")]
        [InlineData("3", "GridViewFile", "insert into MR_File_Index (HospitalID,SerialNo,FileName) values ('1',{0},N'{1}')")]
        [InlineData("9", "GridViewDiag", "insert into oDoct_Diag_Templet (HospitalID,TempletNo,TempletText) values ('1',{0},N'{1}')")]
        public async Task ZcmxListsTheSubTempletsOfAClassAndDoubleClickPicksOne(string orderClass, string grid, string insert)
        {
            var s = await Site.Doctor();
            // 键排在最前，保证落在第一页（各类模板号与病历流水号为整数）
            string no = "-" + Random.Shared.Next(1, int.MaxValue), name = Key("组套");
            Site.Sql(string.Format(insert, no, name));
            string path = "/oDoct/oDoct_Visit_TempletZCMX.aspx?OrderClass=" + orderClass;
            var page = await s.Get(path);
            // The row id captured here is the index that the DoubleClick event argument needs.
            var row = Regex.Match(page.Html, "<tr id=\"(\\d+)\">\\s*<td>" + no + "</td><td>" + name + "</td>");
            Assert.True(row.Success, page.Html);

            var picked = await s.PostBack(path, page, new() { ["__EVENTARGUMENT"] = "DoubleClick$" + row.Groups[1].Value }, grid);
            Assert.Equal((no, name), (Val(picked.Html, "hidTSZCTempletNo"), Val(picked.Html, "hidTSZCTempletName")));
            Assert.Contains("CloseWin();", picked.Html);
        }

        [Theory]
        [InlineData(0, false)]
        [InlineData(1, true)]
        [InlineData(2, true)]
        public async Task TempleteVisitPicksByOwnerDeptOrAllAndReturnsTheContent(int item, bool found)
        {
            var s = await Site.Doctor();
            string no = Key(), name = Key("就诊");
            // The template is owned by department 0101 and doctor 1002. The personal box (item 0)
            // therefore misses it, and the department and all boxes (items 1 and 2) find it.
            Seed(no, name, "0101", "1002");
            const string path = "/oDoct/oDoct_Templete_Visit.aspx?FeeType=%E8%87%AA%E8%B4%B9";
            var page = await s.Get(path);
            Assert.Equal("自费", Val(page.Html, "h_FeeType"));
            var list = await s.PostBack(path, page, new() { ["h_TempNo"] = no, ["ck_Condition$" + item] = item.ToString() }, "lb_Search");
            Assert.Equal(found, list.Html.Contains("TempletNo=\"" + no + "\""));
            Assert.Equal(found, list.Html.Contains("李医生"));

            // GetTemplateDetail is called without any scope and returns the template's rows as
            // JSON whatever was listed.
            var r = await s.Ajax("Web.oDOCT.oDoct_Templete_Visit,Web", "GetTemplateDetail", new { TempNo = no });
            string json = r.GetProperty("value").GetString();
            Assert.Contains("\"TSTempletNo\":\"D2\"", json);
            Assert.Contains("\"TempletName\":\"" + name + "\"", json);
        }

        [Fact]
        public async Task TemAllItemListsAllItemsPagedAndSorted()
        {
            var s = await Site.Doctor();
            string no = Key();
            // Twelve detail rows are more than the ten the page shows at once, so there is a
            // second page.
            Seed(no, Key(), n: 12);
            string path = "/oDoct/oDoct_TemAll_item.aspx?TempletNo=" + no;
            var page = await s.Get(path);
            Assert.Equal(10, Regex.Matches(page.Html, "<td>药品</td>").Count);
            Assert.Matches("<td>1</td><td>药品</td><td>D1</td>", page.Html);

            // 点两次“序号”表头（升序→降序），再翻到第一页：按序号降序
            page = await s.PostBack(path, page, new() { ["__EVENTARGUMENT"] = "Sort$TSNo" }, "sgv1");
            page = await s.PostBack(path, page, new() { ["__EVENTARGUMENT"] = "Sort$TSNo" }, "sgv1");
            Assert.Equal("12", Regex.Match(page.Html, "<td>(\\d+)</td><td>药品</td>").Groups[1].Value);
            // Page 2 of the descending order holds the last two rows, 2 and 1.
            page = await s.PostBack(path, page, new() { ["__EVENTARGUMENT"] = "Page$2" }, "sgv1");
            Assert.Equal(new[] { "2", "1" }, Regex.Matches(page.Html, "<td>(\\d+)</td><td>药品</td>").Select(m => m.Groups[1].Value));
        }

        [Fact]
        public async Task BrowserShowsAClickedTemplatesLinesAndSavesAChangedOne()
        {
            string no = Key(), name = Key("浏览");
            Seed(no, name, n: 3);
            // Browser drives a real page, so this test also covers the admin script and not only
            // the server side.
            using var b = new Browser();
            b.Open(Admin);
            b.Find("txtTempletMx").SendKeys(name);
            // Reload waits for the page reload that the query button's click triggers.
            b.Reload(b.Find("btnQuery").Click);
            // 未选范围就保存：只提示原因（不带 $ 后的细节），页面不重载，已输入的留着
            b.Find("btnSave").Click();
            Assert.Equal("请选择模板的使用范围（个人、科室或全院）！", b.Alert());
            Assert.Equal(name, b.Find("txtTempletMx").GetAttribute("value"));
            // 点击模板行：列出其组套
            b.Driver.FindElement(OpenQA.Selenium.By.XPath($"//table[@id='GriDViewVisitTemplet']//td[text()='{no}']")).Click();
            b.Until(() => b.Find("tbDetail").Text.Contains("组套3"));
            Assert.Equal(3, b.Driver.FindElements(OpenQA.Selenium.By.CssSelector("#tbDetail tbody tr")).Count);

            // 修改：删去第一行、改写诊断后保存，明细按次序重编号，诊断取改写的
            b.Driver.FindElement(OpenQA.Selenium.By.XPath($"//table[@id='GriDViewVisitTemplet']//tr[td[text()='{no}']]//input[contains(@name,'ImgBEdit')]")).Click();
            b.Until(() => b.Find("hid_AddOrUpdate").GetAttribute("value") == "Update");
            // Deleting the first row removes D1, so D2 and D3 remain in that order.
            b.Driver.FindElement(OpenQA.Selenium.By.CssSelector("#tbDetail tbody tr img[onclick='DeleteTable()']")).Click();
            // 改一行：组套类别、组套号、名称回到录入处，再添加到末尾
            b.Driver.FindElement(OpenQA.Selenium.By.CssSelector("#tbDetail tbody tr img[onclick='Edit()']")).Click();
            // Editing the new first row, D2, puts its class 1 and number D2 back in the inputs,
            // and btnAdd appends it after D3.
            Assert.Equal("1|D2", b.Find("DrpZCClass").GetAttribute("value") + "|" + b.Find("txtZCTempletNo").GetAttribute("value"));
            b.Find("btnAdd").Click();
            b.Find("txtClinic").Clear();
            b.Find("txtClinic").SendKeys("J01");
            b.Find("btnSave").Click();
            Assert.Equal("更新操作成功！", b.Alert().Trim());
            // Saving renumbers the rows by table order, so D3 becomes TSNo 1 and D2 becomes TSNo
            // 2, both with STSClass 1.
            Assert.Equal("1:D3:1|2:D2:1", string.Join("|", Site.Sql($"select TSNo,TSTempletNo,STSClass from oDoct_Visit_Templet_Detail where TempletNo='{no}' order by TSNo").Rows.Cast<System.Data.DataRow>().Select(r => r[0] + ":" + r[1] + ":" + r[2])));
            Assert.Equal("J01", Site.Sql($"select DiagCode from oDoct_Visit_Templet where TempletNo='{no}'").Rows[0][0]);
        }
    }
}
