/*
 * Integration tests that drive the referral registration, list and search pages of a running site
 * through a logged-in Site session, then read the database directly to check what each page wrote.
 * Each test makes a random key and builds it into patient IDs, visit numbers, names and hospital
 * names, so its rows can be told apart from other tests' data. Seed inserts a matching
 * Regist_Visit and oDoct_Transfer pair for the edit, list and search tests. Searched posts the
 * search page and then reads the list page, so the list only shows the narrowed result if the
 * search conditions persist on the server between those two requests.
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
    /// 转诊登记：登记与修改、填表的 AjaxPro 方法、转诊查询与转诊列表（删除）
    /// </summary>
    public class ReferralTests
    {
        /// <summary>
        /// Type is the AjaxPro type string in the form "namespace.class,assembly", which Site.Ajax
        /// turns into the handler URL.
        /// </summary>
        const string Page = "/oDoct/oDoct_ReferralRegistration.aspx", Type = "Web.oDOCT.oDoct_ReferralRegistration,Web", List = "/oDoct/oDoct_ReferRegist_List.aspx";

        /// <summary>
        /// Gives the first eight hex digits of a dash-free GUID; for example, key "a1b2c3d4" yields
        /// patient "Pa1b2c3d4" and registration "Ra1b2c3d4".
        /// </summary>
        static string Key() => Guid.NewGuid().ToString("N")[..8];

        /// <summary>
        /// Fields for the registration form; date sets txt_ReceiveDate so the edit test can post a
        /// different value, and btnConfrim names the submit button so the postback counts as its
        /// click.
        /// </summary>
        static Dictionary<string, string> Form(string k, string date = "2026-12-10") => new()
        {
            ["txt_TransferHospital"] = "转出院" + k, ["txt_TransferDoctor"] = "王医生", ["txt_TransferDate"] = "2026-12-01", ["txt_TransferAim"] = "进一步治疗",
            ["txt_DiagCode"] = "J18", ["txt_DiagDesc"] = "肺炎", ["txt_ReceiveHospital"] = "示例人民医院", ["txt_ReceiveDate"] = date, ["txt_PatientID"] = "P" + k,
            ["drop_FeeType"] = "医保", ["txt_Name"] = "转诊" + k, ["drop_Sex"] = "男", ["txt_Age"] = "30", ["drop_AgeUnit"] = "岁", ["txt_Birthday"] = "1996-01-01",
            ["drop_Nation"] = "回族", ["txt_Address"] = "幸福路" + k, ["btnConfrim"] = "确定"
        };

        /// <summary>造一条已接收的转诊登记及其挂号记录</summary>
        static void Seed(string v, string k, int registStatus = 1, int receiveFlag = 1) =>
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,RegistID,RegistStatus,NationName,Address) values ('1','{v}','P{k}',N'病人{v}',N'女','40',N'自费','R{k}','{registStatus}',N'汉族',N'旧址') "
                + $"insert into oDoct_Transfer (HospitalID,VisitNo,PatientID,TransferHospital,TransferDoctor,TransferDate,TransferAim,DiagDesc,RegistDept,RegistDoctor,ReceiveDate,ReceiveFlag) "
                + $"values ('1','{v}','P{k}',N'列表院{k}',N'赵医生','2026-11-01',N'会诊',N'高血压','0101','1001','2026-11-02','{receiveFlag}')");

        /// <summary>
        /// An AjaxPro reply is a JSON object whose "value" property holds the method's result;
        /// GetString throws if that value is neither a string nor null.
        /// </summary>
        static string Ajax(System.Text.Json.JsonElement r) => r.GetProperty("value").GetString();

        /// <summary>转诊查询（btn_Fresh）按所给条件查，答其后的转诊列表</summary>
        internal static async Task<string> Searched(Site s, Dictionary<string, string> fields)
        {
            const string Search = "/oDoct/oDoct_ReferRegistSearcht.aspx";
            // The search fields are posted with btn_Fresh as the event target, over the search
            // page's own hidden fields; the response itself is discarded.
            await s.PostBack(Search, await s.Get(Search), fields, "btn_Fresh");
            return (await s.Get(List)).Html;
        }

        [Fact]
        public async Task ReferredPatientIsRegisteredWithVisitAndTransferAndNumberedWithinTheDay()
        {
            // The URL carries the registration ID, visit date and time slice that the saved visit
            // must take on.
            var s = await Site.Doctor();
            string k = Key(), url = $"{Page}?do=ReferRegist&PatientRegistID=R{k}&VisitDate=2026-12-10&TimeSlice=AM";
            var page = await s.Get(url);
            // Before posting, the page must already be prefilled with the nation and fee-type
            // options, a default receiving hospital and the receiving doctor.
            Assert.Matches("<option value=\"回族\"[^>]*>回族</option>", page.Html);
            Assert.Contains("<option value=\"医保\">医保</option>", page.Html);
            Assert.Contains("value=\"示例人民医院\"", page.Html);
            Assert.Matches("value=\"张医生\" name=\"txt_ReceiveDoctor\"", page.Html);

            var visits = new List<string>();
            // The same page and form are posted twice; each post must redirect and create a new
            // visit, which is what lets serial numbers be compared.
            foreach (var _ in new[] { 1, 2 })
            {
                var done = await s.PostBack(url, page, Form(k));
                Assert.Equal(HttpStatusCode.Found, done.Status);
                Assert.Contains("oDoct_Pat_List.htm?refer=1", done.Location);
                // The new visit number is read from the visitno query parameter of the redirect
                // Location.
                visits.Add(Regex.Match(done.Location, "visitno=([^&]+)").Groups[1].Value);
            }
            var rows = Site.Sql($"select v.SerialNo,v.RegistStatus,v.FeeType,v.NationName,v.TimeSlice,t.TransferHospital,t.RegistDoctor,t.RegistDept,t.ReceiveFlag from Regist_Visit v inner join oDoct_Transfer t on t.HospitalID=v.HospitalID and t.VisitNo=v.VisitNo where v.HospitalID='1' and v.VisitNo in ('{visits[0]}','{visits[1]}') order by v.SerialNo");
            // The two visits must get serial numbers 1 then 2, so nothing else may already be
            // numbered in their scope for 2026-12-10.
            Assert.Equal(new[] { "1", "2" }, rows.Rows.Cast<System.Data.DataRow>().Select(r => r["SerialNo"].ToString()));
            // SerialNo is compared as the integer 1, while every other column is compared as a
            // string; the registering doctor and department do not come from the form.
            Assert.Equal(new object[] { 1, "1", "医保", "回族", "AM", "转出院" + k, "1001", "0101", "1" }, rows.Rows[0].ItemArray);

            Assert.StartsWith($"转出院{k},王医生,", Ajax(await s.Ajax(Type, "Get_oDoct_Transfer", new { VisitNO = visits[0] })));
            Assert.EndsWith(",张医生", Ajax(await s.Ajax(Type, "Get_oDoct_Transfer", new { VisitNO = visits[0] })));
            // The reply is comma-joined: registration ID, patient ID, fee type, name, sex, age,
            // one field matched only as non-empty, nation and address.
            Assert.Matches($"^R{k},P{k},医保,转诊{k},男,30,[^,]+,回族,幸福路{k}$", Ajax(await s.Ajax(Type, "Get_regist_visit", new { VisitNO = visits[0] })));
            Assert.Equal("1", Ajax(await s.Ajax(Type, "Get_RegistStatus", new { VisitNO = visits[1] })));
        }

        [Fact]
        public async Task NothingIsRegisteredWhenTheClientCheckFails()
        {
            var s = await Site.Doctor();
            string k = Key(), url = $"{Page}?do=ReferRegist&PatientRegistID=R{k}&VisitDate=2026-12-10&TimeSlice=AM";
            var form = Form(k);
            // A hid_flag of "false" stands for a failed client-side check; the server must answer
            // 200 with no redirect and insert no visit.
            form["hid_flag"] = "false";
            var done = await s.PostBack(url, await s.Get(url), form);
            Assert.Equal(HttpStatusCode.OK, done.Status);
            Assert.Equal("0", Site.Sql($"select count(*) from Regist_Visit where PatientID='P{k}'").Rows[0][0].ToString());
        }

        [Fact]
        public async Task EditModeUpdatesVisitAndTransferAndReturnsToTheSearch()
        {
            var s = await Site.Doctor();
            // In edit mode the page is opened by visit number, so Seed must create that visit
            // first.
            string k = Key(), v = "F" + k, url = $"{Page}?do=RegistReferSearch&VisitNo={v}";
            Seed(v, k);
            var page = await s.Get(url);
            Assert.Contains($"name=\"hid_VisitNo\" value=\"{v}\"", page.Html);
            Assert.DoesNotContain("btnCancel", page.Html);
            var done = await s.PostBack(url, page, Form(k, "2026-12-11"));
            Assert.Contains("修改成功", done.Html);
            Assert.Contains("转诊转出查询", done.Html);
            var row = Site.Sql($"select v.PatientName,v.FeeType,t.TransferHospital,t.DiagDesc,v.SerialNo from Regist_Visit v inner join oDoct_Transfer t on t.HospitalID=v.HospitalID and t.VisitNo=v.VisitNo where v.VisitNo='{v}'").Rows[0];
            // The posted form overwrites the patient and transfer fields, but SerialNo stays null
            // because Seed set none and editing assigns none.
            Assert.Equal(new object[] { "转诊" + k, "医保", "转出院" + k, "肺炎", DBNull.Value }, row.ItemArray);
        }

        [Fact]
        public async Task PatientInfoFillsNationAndAddress()
        {
            var s = await Site.Doctor();
            string k = Key();
            // Get_Pat_Info must join the nation from Pat_Master_Info and the address from
            // Pat_Extension_Info as "nation,address".
            Site.Sql($"insert into Pat_Master_Info (HospitalID,PatientID,Name,Nation) values ('1','P{k}',N'病人{k}',N'回族') insert into Pat_Extension_Info (PatientID,Address) values ('P{k}',N'长江路{k}')");
            Assert.Equal($"回族,长江路{k}", Ajax(await s.Ajax(Type, "Get_Pat_Info", new { PatientID = "P" + k })));
        }

        /// <summary>列表：默认为已接收的转诊，挂号状态大于 2 的不能删除（末行亦然）；删除去掉转诊与挂号记录</summary>
        [Fact]
        public async Task ListShowsReceivedReferralsAndDeletesTheDeletableOnes()
        {
            string k = Key();
            // Clears transfer rows that earlier runs seeded with the same hospital prefix and a
            // visit number starting with "0".
            Site.Sql("delete from oDoct_Transfer where TransferHospital like N'列表院%' and VisitNo like '0%'");
            // Visit 1 has registration status 3 (not deletable), visit 2 is deletable, visit 3 is
            // not yet received (hidden by default), and visit 4 is deletable.
            Seed($"0{k}1", k, registStatus: 3); Seed($"0{k}2", k); Seed($"0{k}3", k, receiveFlag: 0); Seed($"0{k}4", k);
            // Visit 4 is left with a transfer row but no Regist_Visit row; it must still be listed
            // with a delete button.
            Site.Sql($"delete from Regist_Visit where VisitNo='0{k}4'");
            var s = await Site.Doctor();
            var list = await s.Get(List);
            Assert.Contains("btnDel", Tr(list.Html, $"0{k}4"));
            // Matches exactly one table row with a cell equal to the visit number; the (?!</tr>)
            // guard keeps the match inside that row, and no match gives "".
            string Tr(string html, string v) => Regex.Match(html, $"<tr>(?:(?!</tr>).)*<td>{v}</td>(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Value;
            Assert.DoesNotContain("btnDel", Tr(list.Html, $"0{k}1"));
            Assert.Contains("<td>列表院" + k + "</td>", Tr(list.Html, $"0{k}1"));
            string del = Regex.Match(Tr(list.Html, $"0{k}2"), "name=\"([^\"]*btnDel)\"").Groups[1].Value;
            Assert.NotEqual("", del);
            Assert.Equal("", Tr(list.Html, $"0{k}3"));

            // An image button's click is posted as its name plus ".x" and ".y" coordinates, which
            // is why the button's full name was captured from the row.
            var after = await s.PostBack(List, list, new() { [del + ".x"] = "2", [del + ".y"] = "2" });
            Assert.Contains("删除成功！", after.Html);
            Assert.Equal("", Tr(after.Html, $"0{k}2"));
            // The two counts are summed, so "0" means both the visit and the transfer row are
            // gone.
            Assert.Equal("0", Site.Sql($"select (select count(*) from Regist_Visit where VisitNo='0{k}2')+(select count(*) from oDoct_Transfer where VisitNo='0{k}2')").Rows[0][0].ToString());

            // 查询只找到已就诊的那一条：它是列表的末行，同样不能删除
            string only = Tr(await Searched(s, new() { ["txt_VisitNo"] = $"0{k}1", ["drop_ReceiveFlag"] = "" }), $"0{k}1");
            Assert.Contains("<td>列表院" + k + "</td>", only);
            Assert.DoesNotContain("btnDel", only);

            // 点列头“就诊号”按就诊号倒序重列
            await Searched(s, new() { ["txt_TransferHospital"] = "列表院" + k, ["drop_ReceiveFlag"] = "" });
            // The sort postback targets the grid sgv1 with argument Sort$VisitNo; visit 2 is
            // already deleted, and visit 3 appears because the empty receive flag lifted the
            // default filter.
            var sorted = await s.PostBack(List, await s.Get(List), new() { ["__EVENTARGUMENT"] = "Sort$VisitNo" }, "sgv1");
            Assert.Matches($"<td>0{k}4</td>[\\s\\S]*<td>0{k}3</td>[\\s\\S]*<td>0{k}1</td>", sorted.Html);
        }

        /// <summary>转诊查询的条件：医院、目的、接收状态与日期范围</summary>
        [Theory]
        [InlineData("txt_TransferHospital", "列表院", true)]
        [InlineData("txt_TransferAim", "会诊", true)]
        [InlineData("drop_ReceiveFlag", "0", false)]
        [InlineData("txt_TransferDate1", "2026-11-02", false)]
        [InlineData("ReceiveDate2", "2026-11-03", true)]
        public async Task SearchNarrowsTheList(string field, string value, bool found)
        {
            // Each case seeds its own visit, searches by that visit number plus one condition, and
            // checks whether the row survives; the seeded transfer date is 2026-11-01 and the
            // receive date is 2026-11-02.
            string k = Key(), v = "S" + k;
            Seed(v, k);
            var s = await Site.Doctor();
            // Only the hospital value gets the key appended, because Seed names the hospital "列表院"
            // plus the key.
            string list = await Searched(s, new() { ["txt_VisitNo"] = v, ["drop_ReceiveFlag"] = "", [field] = value + (field == "txt_TransferHospital" ? k : "") });
            Assert.Equal(found, list.Contains($"<td>{v}</td>"));
        }
    }
}
