/*
 * Exercises the work-statistics pages against seeded rows: Make inserts two doctors, three visits,
 * their orders and fees, and two consultations under a random year. Each test then drives the
 * summary page through Stat, or opens a drill-down page directly, and reads the sgv1 table back
 * through Grid. The expected figures follow from that one seeded scenario. The scenario is
 * filtered by either the status-9 checkbox or a status query value, so changing any amount in Make
 * means re-deriving every expected string below.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using OpenQA.Selenium;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 工作统计：工作量总表与接诊/会诊的人数、医嘱、费用、会诊申请明细
    /// </summary>
    public class StatisticTests
    {
        // 各场景用随机的年份，使总表（按页显示）只含本场景的医生
        static string Range(Scenario s) => $"start_date={s.Year}-03-01&stop_date={s.Year}-03-31";

        /// <summary>
        /// Doctor and Consultant are worker IDs and the two Name fields are their display names. Id
        /// prefixes the visit numbers (Id+"1" to Id+"3"), and Year is the March that holds all the
        /// rows.
        /// </summary>
        record Scenario(string Doctor, string DoctorName, string Consultant, string ConsultantName, string Id, int Year);

        /// <summary>
        /// 造数：医生 Doctor 接诊 V1（状态 9：两条医嘱 10/8、5/4，向 Consultant 申请会诊）、V2（状态 6：一条医嘱 7/7）；
        /// 医生 Consultant 接诊 V3（状态 9：Consultant 的医嘱 1/1，向 Doctor 申请会诊，Doctor 会诊并开医嘱 3/3）。返回 Doctor、Consultant 的编号与姓名
        /// </summary>
        static Scenario Make()
        {
            // Ten hex characters of a fresh GUID keep IDs apart between runs. The worker IDs
            // become "D"+id and "R"+id, and every row goes to hospital "1".
            string id = Guid.NewGuid().ToString("N")[..10], d = "D" + id, r = "R" + id, hospital = "1";
            // Random.Next excludes its upper bound, so the year falls in 1800–1999. This is what
            // lets the year-bounded queries mostly see only this scenario.
            int year = Random.Shared.Next(1800, 2000);
            // Builds one Regist_Visit insert. The patient ID is "P" plus the visit number, which
            // the drill-down tests later expect in the second column.
            string Visit(string no, string doctor, string status, string day, string name) =>
                $"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Dept,Doctor,RegistStatus,VisitDate) values ('{hospital}','{no}','P{no}',N'{name}','0101','{doctor}','{status}','{year}-03-{day} 09:00');";
            // Each order gets exactly one fee line with the same visit, order and sub-number keys.
            // The cost/fee pair written here is what the cost columns sum, e.g. orders 10/8 and
            // 5/4 give 15.00/12.00.
            string Order(string no, int orderNo, string doctor, decimal cost, decimal fee) =>
                $"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,Dept,Doctor,OrderText) values ('{hospital}','{no}',{orderNo},1,'0101','{doctor}',N'医嘱');"
                + $"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,Cost,Fee) values ('{hospital}','{no}',{orderNo},1,1,{cost},{fee});";
            // The requested doctor is stored as both RequiredDoctor and ConsultDoctor, so every
            // seeded consultation counts as already done. Its ConsultDate falls one hour after
            // ApplyDate on the same day.
            string Consult(string no, string apply, string required, string day) =>
                $"insert into oDoct_Consultation (HospitalID,VisitNo,SerialNo,RequiredDept,RequiredDoctor,ApplyDate,ApplyDoctor,ConsultDoctor,ConsultDate) values ('{hospital}','{no}',1,'0101','{required}','{year}-03-{day} 10:00','{apply}','{required}','{year}-03-{day} 11:00');";
            // Everything goes in one batch. The workers come first, then V1 (Doctor, status 9), V2
            // (Doctor, status 6) and V3 (Consultant, status 9, with order 2 written by Doctor as
            // the consultant).
            Site.Sql($"insert into G_B_Worker (HospitalID,WorkerID,Name,DeptID,DeptIDServe,job) values ('{hospital}','{d}',N'甲{id}','0101','0101','ys'),('{hospital}','{r}',N'乙{id}','0101','0101','ys');"
                + Visit(id + "1", d, "9", "10", "B" + id) + Order(id + "1", 1, d, 10, 8) + Order(id + "1", 2, d, 5, 4) + Consult(id + "1", d, r, "10")
                + Visit(id + "2", d, "6", "11", "A" + id) + Order(id + "2", 1, d, 7, 7)
                + Visit(id + "3", r, "9", "12", "C" + id) + Order(id + "3", 1, r, 1, 1) + Order(id + "3", 2, d, 3, 3) + Consult(id + "3", r, d, "12"));
            return new Scenario(d, "甲" + id, r, "乙" + id, id, year);
        }

        /// <summary>表 sgv1 的各行（单元格去掉标签）</summary>
        static List<string[]> Grid(string html)
        {
            // Singleline lets "." cross newlines, and the lazy ".*?" stops at the first closing
            // tag after the sgv1 table opens.
            var table = Regex.Match(html, "<table[^>]*id=\"sgv1\".*?</table>", RegexOptions.Singleline);
            if (!table.Success) return new();  // 无数据时不输出表格
            // Returns one string array per tr, including the header row of th cells. That is why
            // the drill-down tests Skip(1). Inner tags are stripped and entities decoded before
            // trimming, so link cells compare as plain text.
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline)
                .Select(tr => Regex.Matches(tr.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline)
                    .Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]+>", "")).Trim()).ToArray())
                .ToList();
        }

        /// <summary>
        /// GETs the summary page first and hands it to PostBack together with the March date range,
        /// so the button click posts back from a freshly rendered page.
        /// </summary>
        static async Task<Site.Page> Stat(Site site, Scenario s, string button, bool finished)
        {
            var page = await site.Get("/oDoct/oDoct_Statistic_Index.aspx");
            var fields = new Dictionary<string, string> { ["txtGHStartTime"] = s.Year + "-03-01", ["txtGHStopTime"] = s.Year + "-03-31" };
            // "on" is the value a checked HTML checkbox posts. Leaving the key out is how the
            // unchecked case is sent.
            if (finished) fields["ckb_isused"] = "on";
            return await site.PostBack("/oDoct/oDoct_Statistic_Index.aspx", page, fields, button);
        }

        /// <summary>
        /// With the box checked, Doctor's row counts V1 only: 1 patient, 2 orders, 15.00/12.00, 1
        /// consultation applied, plus V3 consulted with 3.00/3.00, for totals of 2, 3, 18.00 and
        /// 15.00. Unchecked, the row counts V2 only (7.00), and V1's application drops to 0.
        /// </summary>
        [Theory]
        [InlineData(true, "1,2,15.00,12.00,1,1,1,3.00,3.00,2,3,18.00,15.00", "1,1,1.00,1.00,1,1,0,0.00,0.00,2,1,1.00,1.00")]
        [InlineData(false, "1,1,7.00,7.00,0,1,1,3.00,3.00,2,2,10.00,10.00", "0,0,0.00,0.00,0,1,0,0.00,0.00,1,0,0.00,0.00")]
        public async Task WorkloadGridCountsVisitsOfTheCheckedStatusAndConsultations(bool finished, string d, string r)
        {
            var s = Make();
            var site = await Site.Doctor();
            var page = await Stat(site, s, "LinkButton1", finished);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            var rows = Grid(page.Html);
            // rows[0] is the header row, whose th cells are kept by Grid.
            Assert.Contains("接诊", rows[0]);
            // Single also fails if the doctor's name shows on two rows, so each doctor must be
            // summed into one line.
            Assert.Equal(s.DoctorName + "," + d, string.Join(",", rows.Single(x => x[0] == s.DoctorName)));
            Assert.Equal(s.ConsultantName + "," + r, string.Join(",", rows.Single(x => x[0] == s.ConsultantName)));
            Assert.DoesNotContain("接诊病人工作量表", page.Html);
            // 点两次表头（升序→降序）：按医生编号降序重新绑定
            for (int i = 0; i < 2; i++)
                page = await site.PostBack("/oDoct/oDoct_Statistic_Index.aspx", page, new() { ["__EVENTARGUMENT"] = "Sort$WorkerID" }, "sgv1");
            rows = Grid(page.Html);
            // In descending WorkerID order, "R"+id sorts ahead of "D"+id, so the Consultant row
            // must come first.
            Assert.True(rows.FindIndex(x => x[0] == s.ConsultantName) < rows.FindIndex(x => x[0] == s.DoctorName));
        }

        [Fact]
        public async Task PrintShowsTheReportAndResetHidesIt()
        {
            var s = Make();
            var site = await Site.Doctor();
            // LinkButton2 renders the printable report instead of the grid. The cell sequence
            // checks Doctor's checked-status figures 1, 2 and 15.00.
            var page = await Stat(site, s, "LinkButton2", true);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Matches(@"<caption>\s*接诊病人工作量表\s*</caption>", page.Html);
            Assert.Contains("<td>" + s.DoctorName + "</td><td>1</td><td>2</td><td>15.00</td>", page.Html);
            Assert.DoesNotContain("id=\"sgv1\"", page.Html);

            // An empty field set with LinkButton4 resets the page. The report, the grid and the
            // posted start date must all be gone from the response.
            page = await site.PostBack("/oDoct/oDoct_Statistic_Index.aspx", page, new(), "LinkButton4");
            Assert.DoesNotContain("接诊病人工作量表", page.Html);
            Assert.DoesNotContain("id=\"sgv1\"", page.Html);
            Assert.DoesNotContain(s.Year + "-03-01", page.Html);
        }

        /// <summary>
        /// The expected strings use placeholders that Fill replaces from the scenario, and "*"
        /// skips a cell such as a date. A null expected value means the page lists no data rows:
        /// V1, which holds the application, is status 9 and not 6.
        /// </summary>
        [Theory]
        [InlineData("oDoct_jz_yz", "&isused=9&Doctor={D}", "内科门诊,{DName},1,2")]
        [InlineData("oDoct_jz_fy", "&isused=9&Doctor={D}", "内科门诊,{DName},1,15.00,12.00")]
        [InlineData("oDoct_jz_fzsq", "&isused=9&Doctor={D}", "{Id}1,P{Id}1,B{Id},{DName},*,内科门诊,{RName},*")]
        [InlineData("oDoct_jz_fzsq", "&isused=6&Doctor={D}", null)]
        [InlineData("oDoct_fz_rs", "&Doctor={D}", "内科门诊,{DName},1,1")]
        [InlineData("oDoct_fz_fy", "&Doctor={D}", "内科门诊,{DName},1,3.00,3.00")]
        [InlineData("oDoct_fz_yz", "&Doctor={D}", "{DName},1,2,1")]
        [InlineData("oDoct_fz_yz", "&Doctor={R}", "{RName},1,1,0")]
        public async Task DrillDownGridsShowOneDoctorsFigures(string page, string query, string expected)
        {
            var s = Make();
            // 同一就诊再请 Doctor 会诊一次：人数、医嘱与费用不重计
            if (page == "oDoct_fz_fy" || page == "oDoct_fz_yz")
                Site.Sql($"insert into oDoct_Consultation (HospitalID,VisitNo,SerialNo,RequiredDept,RequiredDoctor,ApplyDate,ApplyDoctor,ConsultDoctor,ConsultDate) values ('1','{s.Id}3',2,'0101','{s.Doctor}','{s.Year}-03-12 10:30','{s.Consultant}','{s.Doctor}','{s.Year}-03-12 11:30')");
            string Fill(string t) => t.Replace("{DName}", s.DoctorName).Replace("{RName}", s.ConsultantName).Replace("{D}", s.Doctor).Replace("{R}", s.Consultant).Replace("{Id}", s.Id);
            var site = await Site.Doctor();
            var r = await site.Get("/oDoct/" + page + ".aspx?" + Range(s) + Fill(query));
            Assert.Equal(HttpStatusCode.OK, r.Status);
            // Skip(1) drops the header row. A page with no data yields an empty list, because Grid
            // returns nothing when sgv1 is absent.
            var rows = Grid(r.Html).Skip(1).ToList();
            if (expected == null) { Assert.Empty(rows); return; }
            var want = Fill(expected).Split(',');
            var row = Assert.Single(rows);
            // Comparing lengths first makes an extra or missing column fail, not just a changed
            // value.
            Assert.Equal(want.Length, row.Length);
            for (int i = 0; i < want.Length; i++)
                if (want[i] != "*") Assert.Equal(want[i], row[i]);
        }

        [Fact]
        public async Task PatientsReceivedListIsSortedBothWaysOnPostBack()
        {
            var s = Make();
            var site = await Site.Doctor();
            string url = "/oDoct/oDoct_jz_rs.aspx?" + Range(s) + "&Doctor=" + s.Doctor;
            var page = await site.Get(url);
            // Without a status filter both of Doctor's visits are listed, V1 before V2.
            Assert.Equal(new[] { s.Id + "1", s.Id + "2" }, Grid(page.Html).Skip(1).Select(r => r[0]));
            page = await site.PostBack(url, page, new() { ["__EVENTARGUMENT"] = "Sort$姓名" }, "sgv1");
            // V2's patient name is "A"+id and V1's is "B"+id, so sorting by name puts Id+"2"
            // first. The second post reverses it back.
            Assert.Equal(new[] { s.Id + "2", s.Id + "1" }, Grid(page.Html).Skip(1).Select(r => r[0]));
            page = await site.PostBack(url, page, new() { ["__EVENTARGUMENT"] = "Sort$姓名" }, "sgv1");
            Assert.Equal(new[] { s.Id + "1", s.Id + "2" }, Grid(page.Html).Skip(1).Select(r => r[0]));
        }

        [Fact]
        public async Task PatientsReceivedListPagesByTwenty()
        {
            string id = Guid.NewGuid().ToString("N")[..10];
            // Enumerable.Range(10, 21) yields 10 to 30, i.e. 21 visits on January 10–30 with
            // numbers id10 to id30. That is one more than a page holds.
            Site.Sql(string.Concat(Enumerable.Range(10, 21).Select(i =>
                $"insert into Regist_Visit (HospitalID,VisitNo,PatientName,Doctor,RegistStatus,VisitDate) values ('1','{id}{i}',N'病人','P{id}','9','1999-01-{i:00}');")));
            var site = await Site.Doctor();
            string url = "/oDoct/oDoct_jz_rs.aspx?start_date=1999-01-01&stop_date=1999-01-31&Doctor=P" + id;
            var page = await site.Get(url);
            // The regex counts cells whose whole text is a visit number of this run: 20 on the
            // first page.
            Assert.Equal(20, Regex.Matches(page.Html, ">" + id + @"\d\d<").Count);
            page = await site.PostBack(url, page, new() { ["__EVENTARGUMENT"] = "Page$2" }, "sgv1");
            // Page$2 holds only the 21st visit, id30.
            Assert.Equal(id + "30", Regex.Match(page.Html, ">(" + id + @"\d\d)<").Groups[1].Value);
            Assert.Single(Regex.Matches(page.Html, ">" + id + @"\d\d<"));
        }

        [Fact]
        public async Task AnotherHospitalSeesNoneOfTheseRowsAndNeedsItsReportPath()
        {
            var s = Make();
            string h = "H" + s.Id[..8];
            // Creates hospital h, a worker in h with Doctor's ID, and an account named h that
            // copies its password from the existing "doctor" account. This lets Login(h) succeed
            // with the same credentials.
            Site.Sql($"insert into G_B_Hospital (HospitalID,HospitalName) values ('{h}',N'分院');"
                + $"insert into G_B_Worker (HospitalID,WorkerID,Name,DeptID,DeptIDServe,job) values ('{h}','{s.Doctor}',N'分院医生','0101','0101','ys');"
                + $"insert into G_B_Account (HospitalID,AccountID,Password,WorkerID) select '{h}','{h}',Password,'{s.Doctor}' from G_B_Account where AccountID='doctor'");
            var site = new Site();
            // A successful login answers with a redirect (302 Found).
            Assert.Equal(HttpStatusCode.Found, (await site.Login(h)).Status);
            foreach (var p in new[] { "oDoct_jz_rs", "oDoct_fz_rs" })
            {
                var r = await site.Get("/oDoct/" + p + ".aspx?" + Range(s) + "&Doctor=" + s.Doctor);
                Assert.Equal(HttpStatusCode.OK, r.Status);
                // All seeded rows belong to hospital "1", so a user of hospital h sees no sgv1
                // table even with Doctor's ID and the same dates.
                Assert.Empty(Grid(r.Html));
            }
            var page = await Stat(site, s, "LinkButton2", true);
            // Printing for hospital h is expected to fail with a 500 whose page reports that no
            // report template path is set.
            Assert.Equal(HttpStatusCode.InternalServerError, page.Status);
            Assert.Contains("未设置报表模板路径", page.Html);
        }

        [Fact]
        public void AFigureOfTheGridOpensItsDrillDownForThatDoctor()
        {
            var s = Make();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Statistic_Index.aspx");
            b.Find("txtGHStartTime").Clear();
            b.Find("txtGHStartTime").SendKeys(s.Year + "-03-01");
            b.Find("txtGHStopTime").Clear();
            b.Find("txtGHStopTime").SendKeys(s.Year + "-03-31");
            b.Find("ckb_isused").Click();
            // The click is wrapped in Reload, so the next lookups see the page rendered after the
            // postback.
            b.Reload(() => b.Find("LinkButton1").Click());
            // 医生 Doctor 一行的接诊人数：接诊病人清单只列状态 9 的 V1
            b.Driver.FindElement(By.XPath($"//table[@id='sgv1']//tr[td='{s.DoctorName}']/td[2]")).Click();
            b.LastWindow();
            Assert.Contains("/oDoct/oDoct_jz_rs.aspx", b.Driver.Url);
            // With the status box checked only V1 is listed; its first three cells are visit
            // number, patient ID and patient name.
            Assert.Equal(new[] { s.Id + "1", "P" + s.Id + "1", "B" + s.Id }, Assert.Single(Grid(b.Driver.PageSource).Skip(1)).Take(3));
        }

        [Theory]
        [InlineData("Regist_Load_Statistic", true)]
        [InlineData("oDoct_Statistic_Index", true)]
        [InlineData("oDoct_fz_rs", false)]
        [InlineData("oDoct_jz_fy", false)]
        public async Task PagesOpenForADoctorAndStatisticsSendOthersToLogin(string page, bool loggedIn)
        {
            // The logged-in cases must load with 200. The anonymous cases must answer with a
            // Location that ends in the login page.
            var site = loggedIn ? await Site.Doctor() : new Site();
            var r = await site.Get("/oDoct/" + page + ".aspx");
            if (loggedIn) Assert.Equal(HttpStatusCode.OK, r.Status);
            else Assert.EndsWith("/Login.aspx", r.Location);
        }
    }
}
