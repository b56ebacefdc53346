/*
 * Drives the outpatient entrance, workstation, waiting queue, work area, registration and
 * patient-list pages in a real browser. Tests seed rows straight into the database with Site.Sql,
 * then read them back to check what the page scripts wrote. Each test builds its own keys with U
 * so that rows from other runs and tests do not collide, and it opens a fresh Browser. Before
 * acting, a test switches into the ifrQueue or ifrWork frame or into a dialog window, and switches
 * back to the main document afterwards. Waits go through Until with a condition on page or
 * database state.
 */
using System;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 接诊入口、工作站、候诊队列与医生工作区的页面脚本，在浏览器中点击
    /// </summary>
    public class EntranceScriptTests
    {
        /// <summary>
        /// Shared counter appended by U; Interlocked keeps increments from concurrent tests
        /// distinct.
        /// </summary>
        static int seq;
        /// <summary>本次运行唯一的键（≤ 12 位）</summary>
        static string U(string p) => p + (DateTime.Now.Ticks / 10000 % 100000000).ToString("D8") + (Interlocked.Increment(ref seq) % 100).ToString("D2");

        /// <summary>今日候诊的就诊记录（转诊、直接就诊队列取 oBillID 为空的）</summary>
        static string Visit(string registID)
        {
            // The visit number doubles as PatientID and is folded into the name 患者{v}, which
            // PatientListShowsTheReferralListAndThePassedVisit looks for.
            string v = U("V");
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,RegistID,RegistDate,VisitDate,RegistStatus,FirstVisitFlag,SerialNo)"
                + $" values ('1','{v}','{v}',N'患者{v}',N'男','30',N'自费','{registID}',getdate(),getdate(),'1','1',1)");
            return v;
        }

        /// <summary>
        /// Reads the visit's RegistStatus as text; Rows[0] throws if the visit row does not exist.
        /// </summary>
        static string Status(string visitNo) => Site.Sql($"select RegistStatus from Regist_Visit where VisitNo='{visitNo}'").Rows[0][0].ToString();

        /// <summary>
        /// Comma-joined option values of a select, so the Assert.Contains and DoesNotContain calls
        /// on it are substring checks on this list.
        /// </summary>
        static string Options(Browser b, string id) => string.Join(",", b.Find(id).FindElements(By.TagName("option")).Select(o => o.GetAttribute("value")));

        /// <summary>
        /// Selects the option with the given value by clicking it, the way a user would.
        /// </summary>
        static void Choose(Browser b, string id, string value) => b.Driver.FindElement(By.CssSelector($"#{id} option[value='{value}']")).Click();

        [Fact]
        public void EntranceRefillsStationsAndRegistIDsForTheChosenTimeSlice()
        {
            // Two stations for doctor 1001, one per time slice; each station name is also its
            // RegistID, so both drop-downs can be checked against the same key.
            string am = U("S"), pm = U("S");
            Site.Sql($"insert into oDisp_Doctor_Station (HospitalID,Doctor,TimeSlice,Station,RegistID) values ('1','1001',N'上午',N'{am}','{am}'),('1','1001',N'下午',N'{pm}','{pm}')");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Entrance.aspx");
            Assert.Contains(am, Options(b, "drop_Station"));
            Choose(b, "drop_TimeSlice", "下午");
            // Waiting for the morning station to disappear ensures the refill after the slice
            // change has finished; checking the afternoon lists at once could read the old
            // options.
            b.Until(() => !Options(b, "drop_Station").Contains(am));
            Assert.Contains(pm, Options(b, "drop_Station"));
            Assert.Contains(pm, Options(b, "drop_RegistID"));
            // The RegistID list must follow the same time slice, so the morning key is gone there
            // too.
            Assert.DoesNotContain(am, Options(b, "drop_RegistID"));
        }

        [Fact]
        public void EntranceMenuOpensTheModesAndTheUpkeepAndStatisticsPages()
        {
            using var b = new Browser();
            // Each pair is a menu link text and the title expected on the page it opens.
            foreach (var (link, title) in new[] { ("挂号接诊", "接诊入口2"), ("会诊就诊", "接诊入口4"), ("转诊", "接诊入口5"), ("医生工作站", "门诊医生工作站"), ("就诊模板", "就诊模板维护"),
                ("药品模板", "药品模板维护"), ("诊疗项目模板", "诊疗项目模板维护"), ("常用药模板", "常用药模板维护"), ("诊断模板", "诊断模板维护"), ("工作统计", "工作统计"), ("门诊日志", "门诊日志查询打印") })
            {
                // The entrance is reopened every round because the previous click navigated away
                // from it.
                b.Open("/oDoct/oDoct_Entrance.aspx");
                b.Driver.FindElement(By.LinkText(link)).Click();
                // Some modes share one page and differ only by the hidden h_EntranceFlag, so the
                // expected title matches either the page title alone or the title with that value
                // appended; a page titled T with flag 2 matches T2.
                b.Until(() => b.Driver.Title == title || b.Driver.Title + b.Find("h_EntranceFlag").GetAttribute("value") == title);
            }
        }

        [Fact]
        public void WorkstationRegistersAWalkInReceivesCancelsAndFinishes()
        {
            // The patient name is made unique as well, so the stored row can be matched exactly.
            string rid = U("D"), name = U("王");
            // A registration type under dept 0101 with DirectFlag '1', chosen below from
            // drop_DirectRegistID.
            Site.Sql($"insert into Regist_ID_Dict (HospitalID,RegistID,RegistName,Dept,DirectFlag) values ('1','{rid}',N'直接','0101','1')");
            using var b = new Browser();   // 登录后到接诊入口，从菜单进入直接就诊
            b.Driver.FindElement(By.LinkText("直接就诊")).Click();
            Choose(b, "drop_DirectRegistID", rid);
            b.Find("btn_DirectButton").Click();
            // btn_Regist appearing shows the workstation has loaded after the direct-visit button.
            b.Until(() => b.Driver.FindElements(By.Id("btn_Regist")).Count == 1);
            // 队列框架载入后才可刷新（Flush 点其中的“刷新”）
            b.Until(() => (bool)b.Js("var d = document.getElementById('ifrQueue').contentDocument; return d.readyState == 'complete' && !!d.getElementById('btn_Reflush');"));

            // 直接就诊登记（Flag 13）：登记区的姓名、性别、年龄、住址
            b.Find("txt_Name").SendKeys(name);
            Choose(b, "drop_Sex", "女");
            b.Find("txt_Age").SendKeys("40");
            b.Find("txtAddress").SendKeys("北京");
            b.Find("btn_Regist").Click();
            // The registration answer comes as an alert whose text carries the new visit number.
            string answer = b.Alert();
            Assert.StartsWith("登记成功！就诊号：Z", answer);
            // The visit number runs from the first 'Z' in the alert to its end; the fixed prefix
            // before it contains no 'Z'.
            string v = answer.Substring(answer.IndexOf('Z'));
            // Everything typed in the registration area must land on the new Regist_Visit row, in
            // the order RegistID, name, sex, age, address.
            Assert.Equal($"{rid}|{name}|女|40|北京", string.Join("|", Site.Sql($"select RegistID,PatientName,Sex,Age,Address from Regist_Visit where VisitNo='{v}'").Rows[0].ItemArray));

            // 队列刷新出该行（状态 status）后点它，接诊（Flag 1）：打开该次就诊的工作区
            void Pick(string status)
            {
                // Queue rows live inside the ifrQueue frame, so the driver switches in first and
                // must switch back out before the main page's buttons can be found.
                b.Driver.SwitchTo().Frame("ifrQueue");
                // The tenth cell of the visit's row holds its status. Waiting on it covers the
                // queue's refresh delay, and FirstOrDefault keeps a missing or short row from
                // throwing.
                b.Until(() => b.Driver.FindElements(By.CssSelector($"tr[VisitNo='{v}'] td")).Skip(9).FirstOrDefault()?.Text == status);
                // Clicking the row's first cell selects the visit for the main page's buttons.
                b.Driver.FindElement(By.CssSelector($"tr[VisitNo='{v}'] td")).Click();
                b.Driver.SwitchTo().DefaultContent();
            }
            Pick("候诊");
            b.Find("btn_Receive").Click();
            // Receiving sets RegistStatus to 4; the check reads the database, not the page.
            b.Until(() => Status(v) == "4");
            // The work area opens in another window; the main handle is kept so the test can
            // return to it.
            string main = b.Driver.CurrentWindowHandle;
            b.LastWindow();
            Assert.Contains("oDoct_OperateDetail.aspx?VisitNo=" + v, b.Driver.Url);
            Assert.Contains(name, b.Find("sp_Patient").Text);
            b.Driver.SwitchTo().Window(main);

            // 取消接诊（Flag 6），再接诊，结束就诊（Flag 31 查挂号状态，Flag 12 结束）
            b.Find("btn_Cancel").Click();
            Assert.Equal("已取消接诊！", b.Alert());
            // Cancelling puts the visit back to status 1, so the queue shows it as waiting again.
            Assert.Equal("1", Status(v));
            Pick("候诊");
            b.Find("btn_Finish").Click();
            // Finishing a visit that has not been received is refused with this message.
            Assert.Equal("该患者不在就诊中，不能结束就诊！", b.Alert());
            b.Find("btn_Receive").Click();
            b.Until(() => Status(v) == "4");
            b.Find("btn_Finish").Click();
            Assert.Equal("就诊结束！", b.Alert());
            // A finished visit ends at status 6.
            Assert.Equal("6", Status(v));
        }

        [Fact]
        public void WorkAreaOpensEachPageOfTheVisitWithItsQueryString()
        {
            string v = Visit(U("R"));
            using var b = new Browser();
            // The query string carries visit, patient, fee type, name and sex; each work-area link
            // must pass the matching value into its page's hidden field.
            b.Open($"/oDoct/oDoct_OperateDetail.aspx?VisitNo={v}&PatientID=P{v}&FeeType=%E8%87%AA%E8%B4%B9&Name=%E5%BC%A0%E4%B8%89&Sex=%E7%94%B7");
            foreach (var (link, field, value) in new[] { ("a_Diag", "hidVisitNo", v), ("a_HosApply", "hidName", "张三"), ("a_FeeAffirm", "hidPatientID", "P" + v), ("a_ConsulOperate", "hidHospitalID", "1") })
            {
                b.Find(link).Click();
                b.Driver.SwitchTo().Frame("ifrWork");
                // The page in ifrWork loads after the click, so the test waits until the field
                // exists and holds the value.
                b.Until(() => b.Driver.FindElements(By.Id(field)).Count == 1 && b.Find(field).GetAttribute("value") == value);
                b.Driver.SwitchTo().DefaultContent();
            }
            Assert.Empty(b.Driver.FindElements(By.Id("a_Referral")));   // 转诊的修改从转诊查询的列表打开
        }

        [Fact]
        public void IndexNewTakesTheDateRangeChoicesAndTheDoctorsSchedule()
        {
            string rid = U("R");
            string yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"), today = DateTime.Now.ToString("yyyy-MM-dd");
            Site.Sql($"insert into Regist_Sche_Doctor (HospitalID,Doctor,RegistDate,TimeSlice,RegistID,ClassCode) values ('1','1001','{yesterday}',N'晚上','{rid}','A')");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Index_New.aspx");
            // Yesterday's evening schedule is not offered before a date range is chosen.
            Assert.DoesNotContain(rid, Options(b, "drp_RegistType"));
            // 挂号有效天数 1：有效期内为昨日至今日
            Choose(b, "sel_DateRange", yesterday + "|" + today);
            // The option value joins start and end dates with '|'. Choosing it reloads the
            // registration types to include yesterday's schedule and fills the start-date field.
            b.Until(() => Options(b, "drp_RegistType").Contains(rid));
            Assert.Equal(yesterday, b.Find("txt_VisitDateStart").GetAttribute("value"));
            Assert.Contains("晚上", Options(b, "drop_TimeSlice"));
        }

        [Fact]
        public void PatientQueueRefreshesItselfWhenAutoRefreshIsChecked()
        {
            string rid = U("R");
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_PatientQueue.aspx?EntranceFlag=3&RegistID={rid}");
            // Auto refresh is ticked before the visit exists, so the row can only appear through a
            // refresh.
            b.Find("ck_Reflush").Click();
            string v = Visit(rid);
            b.Until(() => b.Driver.FindElements(By.CssSelector($"tr[VisitNo='{v}']")).Count == 1);
            // The refresh must leave the box ticked.
            Assert.True(b.Find("ck_Reflush").Selected);
        }

        [Fact]
        public void RegistSavesADirectVisitFromItsOwnFields()
        {
            string rid = U("D"), name = U("李");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Regist.aspx?RegistID=" + rid);
            b.Find("txt_Name").SendKeys(name);
            b.Find("txt_Age").SendKeys("3");
            Choose(b, "drop_AgeUnit", "月");
            b.Find("btn_Save").Click();
            string answer = b.Alert();
            Assert.StartsWith("登记成功！就诊号：Z", answer);
            // Age and its unit are stored together as 3月, and the new visit starts at RegistStatus
            // 1.
            Assert.Equal($"{rid}|{name}|3月|1", string.Join("|", Site.Sql($"select RegistID,PatientName,Age,RegistStatus from Regist_Visit where VisitNo='{answer.Substring(answer.IndexOf('Z'))}'").Rows[0].ItemArray));
        }

        [Fact]
        public void PatientListShowsTheReferralListAndThePassedVisit()
        {
            // Two visits under the same RegistID, a inserted before c.
            string rid = U("R"), a = Visit(rid), c = Visit(rid);
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_Pat_List.htm?refer=1&visitno={c}&registid={rid}");
            b.Until(() => b.Driver.FindElements(By.CssSelector("#tbPat tbody tr")).Count == 2);
            // With refer=1 both visits of the RegistID are listed in insertion order, and the
            // patient panel shows the patient of the visitno passed, c.
            Assert.Equal(new[] { a, c }, b.Driver.FindElements(By.CssSelector("#tbPat tbody tr")).Select(r => r.GetAttribute("VisitNo")));
            Assert.Contains("患者" + c, b.Find("divPat").Text);
        }
    }
}
