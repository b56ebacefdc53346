/*
 * Integration tests that drive a running outpatient web site through Site. Each test seeds rows
 * with raw SQL, then opens or posts back pages, calls the .ashx handlers, an AjaxPro method or the
 * oDoct_C.asmx SOAP service. It then checks the returned HTML, text, JSON or XML and the database
 * rows left behind. Helpers make unique keys with U, insert today's visits with Visit and read a
 * visit's status with Status, so each test works on its own rows. Most tests use Site.Doctor(),
 * which GetPageData shows to be worker 1001, or Site.Doctor("doctor2"), which handles doctor
 * 1002's schedule and consultations. Page tests fetch a page first and pass it to PostBack.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 接诊入口、工作站与候诊队列
    /// </summary>
    public class EntranceQueueTests
    {
        /// <summary>
        /// Shared counter for U; Interlocked.Increment gives each concurrent call its own value.
        /// </summary>
        static int seq;
        /// <summary>本次运行唯一的键（≤ 12 位）</summary>
        static string U(string p) => p + (DateTime.Now.Ticks / 10000 % 100000000).ToString("D8") + (Interlocked.Increment(ref seq) % 100).ToString("D2");
        /// <summary>
        /// Computed once when the type initialises, so every test compares against the same
        /// yyyy-MM-dd string.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// Posts a form straight to a handler, passing Site.Blank where the page tests pass a page
        /// fetched earlier.
        /// </summary>
        static Task<Site.Page> Post(Site site, string path, Dictionary<string, string> form) => site.PostBack(path, Site.Blank, form);

        /// <summary>就诊记录（今日），可带分诊队列行</summary>
        static string Visit(string status = "1", string doctor = "", string registID = "R4", string patient = "", string queue = null, string feeType = "自费")
        {
            // The visit number is a fresh key prefixed V, and it doubles as the patient ID when
            // none is given.
            string v = U("V");
            // Inserts a hospital-1 visit dated now in the morning slice, named 患者 plus the visit
            // number, which the queue tests search for. An empty doctor is stored as SQL null
            // rather than an empty string.
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,RegistID,RegistDate,VisitDate,TimeSlice,Doctor,RegistStatus,FirstVisitFlag,SerialNo,Birthday,NationName)"
                + $" values ('1','{v}','{(patient == "" ? v : patient)}',N'患者{v}',N'男','30',N'{feeType}','{registID}',getdate(),getdate(),N'上午',{(doctor == "" ? "null" : "'" + doctor + "'")},'{status}','1',1,'1990-05-01',N'汉族')");
            // A queue name adds an oDisp_Pat_Queue row at that station with doctor 1001, queue
            // number 1, priority 0 and VisitFlag 1. The start and finish test reads VisitFlag
            // moving on to 2 and 3.
            if (queue != null)
                Site.Sql($"insert into oDisp_Pat_Queue (HospitalID,VisitNo,Station,VisitDate,TimeSlice,RegistID,Doctor,QueueNo,PriorityFlag,VisitFlag) values ('1','{v}',N'{queue}',getdate(),N'上午','{registID}','1001',1,0,'1')");
            return v;
        }

        /// <summary>
        /// Reads the visit's RegistStatus as text; the state tests compare it with codes 1, 4 and 6
        /// as visits are started, cancelled and finished. The visit row must exist.
        /// </summary>
        static string Status(string visitNo) => Site.Sql($"select RegistStatus from Regist_Visit where VisitNo='{visitNo}'").Rows[0][0].ToString();

        static async Task<XmlDocument> Soap(Site site, string method, string xml)
        {
            var doc = new XmlDocument();
            // A reply that isn't well-formed XML makes LoadXml throw, which fails the calling
            // test.
            doc.LoadXml(await site.Soap("/oDoct/oDoct_C.asmx", method, xml));
            return doc;
        }

        /// <summary>
        /// Each shell page must answer 200 for the default doctor and contain its marker: a hidden
        /// field name, a form ID, an option text or a hidden value.
        /// </summary>
        [Theory]
        [InlineData("/oDoct/oDoct_OperateDetail.aspx", "hidXMLEMR")]
        [InlineData("/oDoct/Regist_Visit_Child.aspx", "form1")]
        [InlineData("/oDoct/oDoct_Regist.aspx", "城镇职工医保")]
        [InlineData("/oDoct/oDoct_Index_New.aspx", "value=\",医嘱,\"")]
        public async Task ShellPagesOpenForADoctor(string path, string text)
        {
            var page = await (await Site.Doctor()).Get(path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains(text, page.Html);
        }

        [Fact]
        public async Task EntranceTriageListsTheDoctorsStationsAndRegistIDs()
        {
            // Unique keys keep these assertions from matching rows that other tests seeded.
            string st = U("S"), rid = U("R");
            // Station row for doctor 1001 in the morning slice; the entrance page must render both
            // the station and the regist ID as option values.
            Site.Sql($"insert into oDisp_Doctor_Station (HospitalID,Doctor,TimeSlice,Station,RegistID) values ('1','1001',N'上午',N'{st}','{rid}')");
            var page = await (await Site.Doctor()).Get("/oDoct/oDoct_Entrance.aspx");
            Assert.Contains($"value=\"{st}\"", page.Html);
            Assert.Contains($"value=\"{rid}\"", page.Html);
            // The afternoon option and today's date come from the page itself, not from the seeded
            // row.
            Assert.Contains("value=\"下午\"", page.Html);
            Assert.Contains($"value=\"{Today}\"", page.Html);
        }

        [Fact]
        public async Task EntranceServesItsAjaxScriptAndClosesToTheBlankPage()
        {
            var site = await Site.Doctor();
            var page = await site.Get("/oDoct/oDoct_Entrance.aspx");
            // Pulls out the src of the AjaxPro script generated for the entrance class; Groups[1]
            // is the path without its quotes.
            string script = System.Text.RegularExpressions.Regex.Match(page.Html, "src=\"([^\"]*ajaxpro/Web\\.oDOCT\\.oDoct_Entrance[^\"]*)\"").Groups[1].Value;
            Assert.Equal(HttpStatusCode.OK, (await site.Get(script)).Status);
            // An image button click is posted as name.x and name.y coordinates, which is how the
            // server sees img_btn_Close pressed.
            var closed = await site.PostBack("/oDoct/oDoct_Entrance.aspx", page, new() { ["img_btn_Close.x"] = "5", ["img_btn_Close.y"] = "5" });
            Assert.Equal(HttpStatusCode.OK, closed.Status);
            // Closing answers with a page whose body is empty.
            Assert.Contains("<body></body>", closed.Html);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task EntranceRegistModeTakesTheDoctorsScheduleElseTheDeptWeekSchedule(bool doctorSchedule)
        {
            string rid = U("R");
            // True seeds a same-day afternoon schedule for doctor 1002. False deletes every
            // Regist_Sche_Doctor row of 1002 and seeds an evening week schedule for dept 0102,
            // keyed by today's DayOfWeek name such as Monday, so the page has to fall back to it.
            if (doctorSchedule)
                Site.Sql($"insert into Regist_Sche_Doctor (HospitalID,Doctor,RegistDate,TimeSlice,RegistID,ClassCode) values ('1','1002','{Today}',N'下午','{rid}','A')");
            else // 无当日医生排班时取科室周排班
                Site.Sql($"delete from Regist_Sche_Doctor where Doctor='1002';insert into Regist_Sche_Dept (HospitalID,Dept,WeekDay,TimeSlice,RegistID) values ('1','0102','{DateTime.Now.DayOfWeek}',N'晚上','{rid}')");
            // EntranceFlag=2 selects the registration mode; the doctor2 session is the one that
            // reads 1002's schedule and dept 0102.
            var page = await (await Site.Doctor("doctor2")).Get("/oDoct/oDoct_Entrance.aspx?EntranceFlag=2");
            Assert.Contains($"value=\"{rid}\"", page.Html);
            Assert.Contains(doctorSchedule ? "value=\"下午\"" : "value=\"晚上\"", page.Html);
        }

        [Theory]
        [InlineData("3", "接 诊")]
        [InlineData("5", "转诊登记")]
        public async Task EntranceDirectAndReferralModes(string flag, string button)
        {
            string rid = U("D");
            // A regist ID with DirectFlag 1 in dept 0101. Direct mode 3 must list it and referral
            // mode 5 must not; the boolean comparison on the next lines checks both directions.
            Site.Sql($"insert into Regist_ID_Dict (HospitalID,RegistID,RegistName,Dept,DirectFlag) values ('1','{rid}',N'直接','0101','1')");
            var page = await (await Site.Doctor()).Get("/oDoct/oDoct_Entrance.aspx?EntranceFlag=" + flag);
            Assert.Contains($"value=\"{button}\"", page.Html);
            Assert.Equal(flag == "3", page.Html.Contains($"value=\"{rid}\""));
            // The mode is echoed into the hidden field h_EntranceFlag.
            Assert.Contains($"name=\"h_EntranceFlag\" value=\"{flag}\"", page.Html);
        }

        [Theory]
        [InlineData("btn_Disp", "转诊登记", "id=\"txt_TransferHospital\"")]
        [InlineData("btn_RegistSearch", "转诊查询", "id=\"txt_ReceiveHospital\"")]
        public async Task ReferralModeOpensTheRegistrationOrTheSearch(string button, string text, string mark)
        {
            var site = await Site.Doctor();
            const string url = "/oDoct/oDoct_Entrance.aspx?EntranceFlag=5";
            // Posting the button's name with its caption as the value tells the server which
            // submit button was pressed; the chosen visit date goes along in the same form.
            var page = await site.PostBack(url, await site.Get(url), new() { [button] = text, ["txt_VisitDate"] = "2026-01-02" });
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains(mark, page.Html);
            // 所选的就诊日期带到转诊登记
            if (button == "btn_Disp") Assert.Contains("value=\"2026-01-02\"", page.Html);
        }

        [Theory]
        [InlineData("1", "btn_Disp", "分诊接诊", "oDoct_PatientQueue.aspx?EntranceFlag=1&Station=")]
        [InlineData("3", "btn_DirectButton", "直接就诊", "oDoct_PatientQueue.aspx?EntranceFlag=3&RegistID=")]
        public async Task ReceivingFromTheEntranceOpensTheWorkstationWithItsQueue(string flag, string button, string title, string src)
        {
            // One key pair serves both modes: the station row feeds triage mode 1, and the
            // DirectFlag dict row feeds direct mode 3.
            string st = U("S"), rid = U("R");
            Site.Sql($"insert into oDisp_Doctor_Station (HospitalID,Doctor,TimeSlice,Station,RegistID) values ('1','1001',N'上午',N'{st}','{rid}')");
            Site.Sql($"insert into Regist_ID_Dict (HospitalID,RegistID,RegistName,Dept,DirectFlag) values ('1','{rid}',N'直接','0101','1')");
            var site = await Site.Doctor();
            var entrance = await site.Get("/oDoct/oDoct_Entrance.aspx?EntranceFlag=" + flag);
            // Mode 1 posts slice, station and regist ID; mode 3 posts only the direct regist ID.
            // In both modes the submit button carries the caption 接 诊.
            var fields = flag == "1" ? new Dictionary<string, string> { ["drop_TimeSlice"] = "上午", ["drop_Station"] = st, ["drop_RegistID"] = rid }
                : new Dictionary<string, string> { ["drop_DirectRegistID"] = rid };
            fields[button] = "接 诊";
            var page = await site.PostBack("/oDoct/oDoct_Entrance.aspx?EntranceFlag=" + flag, entrance, fields);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains(title, page.Html);
            Assert.Contains(src, page.Html);
            // Triage builds the queue URL from station, today's date and slice; direct mode builds
            // it from the regist ID.
            Assert.Contains(flag == "1" ? $"Station={st}&VisitDate={Today}&TimeSlice=" : "RegistID=" + rid, page.Html);
            // The workstation also renders the fee type options and hidden settings; for the
            // default doctor FeeRights is 1 and System_Money is 2.
            Assert.Contains("<option value=\"医保\">城镇职工医保</option>", page.Html);
            Assert.Contains("name=\"h_FeeRights\" value=\"1\"", page.Html);
            Assert.Contains("name=\"h_System_Money\" value=\"2\"", page.Html);
        }

        [Theory]
        [InlineData("/oDoct/oDoct_Index.aspx?h_EntranceFlag=5&RegistID=R9&VisitNo=V9&VisitDate=2026-01-02&TimeSlice=AM", "转诊登记", "EntranceFlag=5&VisitDate=2026-01-02&TimeSlice=AM&RegistID=R9", "1")]
        [InlineData("/oDoct/oDoct_Index.aspx?EntranceFlag=4", "会诊就诊", "oDoct_PatientQueue.aspx?EntranceFlag=4&\"", "0")]
        public async Task WorkstationByQueryStringForReferralAndConsultation(string path, string title, string src, string feeRight)
        {
            // FeeRights follows the logged-in doctor: 1 for the default session, 0 for doctor2.
            var site = await Site.Doctor(feeRight == "1" ? "doctor" : "doctor2");
            var page = await site.Get(path);
            Assert.Contains(title, page.Html);
            // For referral, the queue URL takes date, slice and regist ID from the query in that
            // order. For consultation, the closing quote in the expected text shows that nothing
            // follows EntranceFlag=4&.
            Assert.Contains(src, page.Html);
            Assert.Contains($"name=\"h_FeeRights\" value=\"{feeRight}\"", page.Html);
            // 回发（刷新）时队列地址取自 ViewState
            page = await site.PostBack(path, page, new(), "btn_Reflush");
            Assert.Contains(src, page.Html);
        }

        [Fact]
        public async Task EntranceHandlerReturnsTheStationsOfATimeSlice()
        {
            // The slice is itself a unique key, so exactly one station matches and the JSON can be
            // compared whole.
            string st = U("S"), slice = U("T");
            Site.Sql($"insert into oDisp_Doctor_Station (HospitalID,Doctor,TimeSlice,Station,RegistID) values ('1','1001',N'{slice}',N'{st}','R1')");
            var site = await Site.Doctor();
            var page = await Post(site, "/oDoct/oDoct_EntranceHandler.ashx", new() { ["TimeSlice"] = slice });
            Assert.Equal("{\"RegistStation\":[{\"Station\":\"" + st + "\",\"RegistID\":\"R1\"}]}", page.Html);
            // An unknown slice yields an empty body; an empty slice yields a prompt text instead
            // of JSON.
            Assert.Equal("", (await Post(site, "/oDoct/oDoct_EntranceHandler.ashx", new() { ["TimeSlice"] = U("N") })).Html);
            Assert.Equal("请选择出诊时段！", (await Post(site, "/oDoct/oDoct_EntranceHandler.ashx", new() { ["TimeSlice"] = "" })).Html);
        }

        [Theory]
        [InlineData("3C03", "", "[{\"TimeName\":\"上午\",\"SortNo\":\"1\"},{\"TimeName\":\"下午\"")]
        [InlineData("3C03", "xml", "<documentElement><TimeSlice><TimeName>上午</TimeName>")]
        [InlineData("3C02", "", "[{\"Station\":\"{st}\"}]")]
        [InlineData("3C01", "", "[{\"RegistID\":\"{rid}\"}]")]
        [InlineData("2B01", "", "{\"RegistID\":\"{rid}\",\"RegistDate\":\"{today}\",\"TimeSlice\":\"上午\",\"ClassCode\":\"B\"}")]
        [InlineData("2B02", "", "[{\"TimeSlice\":\"上午\"}]")]
        [InlineData("4D01", "", "\"RegistID\":\"{rid}\"")]
        public async Task TimeHandlerReturnsNumberSourcesStationsAndTimeSlices(string flag, string type, string expected)
        {
            // rid serves as both doctor ID and regist ID. The 3C02 and 3C01 cases expect an exact
            // one-element array, so the X-prefixed rows of the other doctor must not appear.
            string st = U("S"), rid = U("R");
            // 另一医生的诊室与排班不列出
            Site.Sql($"insert into oDisp_Doctor_Station (HospitalID,Doctor,TimeSlice,Station,RegistID) values ('1','{rid}',N'上午',N'{st}','{rid}'),('1','X{rid}',N'上午',N'X{st}','X{rid}')");
            Site.Sql($"insert into Regist_Sche_Doctor (HospitalID,Doctor,RegistDate,TimeSlice,RegistID,ClassCode) values ('1','{rid}','{Today}',N'上午','{rid}','B'),('1','X{rid}','{Today}',N'{st}','X{rid}','B')");
            Site.Sql($"insert into Regist_ID_Dict (HospitalID,RegistID,RegistName,Dept,DirectFlag) values ('1','{rid}',N'直接','0102','1')");
            // The handler is switched by Flag over a one-day range of today; type=xml makes 3C03
            // answer in XML instead of JSON.
            var page = await Post(await Site.Doctor(), "/oDoct/oDoct_Time_New.ashx?type=" + type, new()
            { ["Flag"] = flag, ["DoctorID"] = rid, ["TimeStart"] = Today, ["TimeEnd"] = Today });
            // Placeholders are filled with this run's keys and date before the containment check,
            // which for 3C03 only covers the start of the list.
            Assert.Contains(expected.Replace("{st}", st).Replace("{rid}", rid).Replace("{today}", Today), page.Html);
        }

        [Theory]
        [InlineData("/oDoct/New_Time_ValidTime.ashx", "1A", "{n}|{t}")]
        [InlineData("/oDoct/oDoct_Defind_Time.ashx", "1A", "本日|{t}|{t}@挂号有效期内|{n}|{t}")]
        [InlineData("/oDoct/oDoct_Defind_Time.ashx", "2B", "")]
        public async Task DateRangeHandlers(string path, string flag, string expected)
        {
            // RegistDate is a day count here: with 3, {n} is three days before today. A new Site
            // is used rather than a doctor session.
            var page = await Post(new Site(), path, new() { ["Flag"] = flag, ["RegistDate"] = "3" });
            // Exact match. ValidTime answers start|end. Defind_Time for 1A answers two @-separated
            // entries, one for today alone and one for the three-day range. For 2B it answers an
            // empty body.
            Assert.Equal(expected.Replace("{t}", Today).Replace("{n}", DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd")), page.Html);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        [InlineData("3")]
        [InlineData("4")]
        [InlineData("5")]
        public async Task PatientQueueListsTheVisitsOfEachMode(string flag)
        {
            string st = U("S"), rid = U("R");
            // Only mode 1 gets a queue row at station st; the URL below carries station, date,
            // slice and regist ID for every mode.
            string v = Visit(registID: rid, queue: flag == "1" ? st : null);
            // Mode 4 lists the consultations requested of doctor 1002. Earlier rows for 1002 are
            // deleted first, and the new row is applied for by 1001.
            if (flag == "4")
                Site.Sql($"delete from oDoct_Consultation where RequiredDoctor='1002';insert into oDoct_Consultation (HospitalID,VisitNo,SerialNo,RequiredDept,RequiredDoctor,RequiredDate,ApplyDoctor) values ('1','{v}',1,'0102','1002',getdate(),'1001')");
            var site = await Site.Doctor(flag == "4" ? "doctor2" : "doctor");
            string path = $"/oDoct/oDoct_PatientQueue.aspx?EntranceFlag={flag}&Station={st}&VisitDate={Today}&TimeSlice=上午&RegistID={rid}";
            var page = await site.Get(path);
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains($"VisitNo=\"{v}\"", page.Html);
            // Mode 4 shows the applying doctor's name where the other modes show the patient's
            // name.
            Assert.Contains(flag == "4" ? "张医生" : "患者" + v, page.Html);
            if (flag != "5") return;
            // 转诊方式：排序、刷新仍列该号别的就诊
            page = await site.PostBack(path, page, new() { ["__EVENTARGUMENT"] = "Sort$VisitNo" }, "grv");
            Assert.Contains($"VisitNo=\"{v}\"", page.Html);
            Assert.Contains($"VisitNo=\"{v}\"", (await site.PostBack(path, page, new(), "btn_Reflush")).Html);
        }

        [Fact]
        public async Task PatientQueueFiltersByVisitStatus()
        {
            string rid = U("R");
            // Both visits share the regist ID: waiting has status 1 and no doctor, done has status
            // 6 under doctor 1001. The unfiltered list therefore shows both.
            string waiting = Visit(registID: rid), done = Visit("6", "1001", rid);
            var site = await Site.Doctor();
            string path = $"/oDoct/oDoct_PatientQueue.aspx?EntranceFlag=2&VisitDate={Today}&TimeSlice=上午&RegistID={rid}";
            var page = await site.Get(path);
            Assert.Contains(waiting, page.Html);
            Assert.Contains(done, page.Html);
            // The event target rad_VisitCondition$2 is the third radio item, with the value 3
            // selected. Afterwards the waiting visit is gone and the finished one is listed.
            page = await site.PostBack(path, page, new() { ["rad_VisitCondition"] = "3" }, "rad_VisitCondition$2");
            Assert.DoesNotContain(waiting, page.Html);
            Assert.Contains($"VisitNo=\"{done}\"", page.Html);
            // 排序保留所选的过滤条件
            page = await site.PostBack(path, page, new() { ["rad_VisitCondition"] = "3", ["__EVENTARGUMENT"] = "Sort$VisitNo" }, "grv");
            Assert.DoesNotContain(waiting, page.Html);
            Assert.Contains($"VisitNo=\"{done}\"", page.Html);
        }

        [Fact]
        public async Task PatientQueueSortsByAGridColumnAndGivesTheServerTime()
        {
            string rid = U("R"), a = Visit(registID: rid), b = Visit(registID: rid);
            var site = await Site.Doctor();
            string path = $"/oDoct/oDoct_PatientQueue.aspx?EntranceFlag=2&VisitDate={Today}&TimeSlice=上午&RegistID={rid}";
            var page = await site.Get(path);
            // The first sort click must put a before b and the second must reverse it, so each
            // click on the same column toggles the direction.
            foreach (bool asc in new[] { true, false })
            {
                page = await site.PostBack(path, page, new() { ["__EVENTARGUMENT"] = "Sort$VisitNo" }, "grv");
                Assert.Equal(asc, page.Html.IndexOf($"VisitNo=\"{a}\"") < page.Html.IndexOf($"VisitNo=\"{b}\""));
            }
            // AjaxPro call of GetDate on the queue page class; its value must be today's date, a
            // space and then the time.
            var time = await site.Ajax("Web.oDOCT.oDoct_PatientQueue,Web", "GetDate", new { });
            Assert.StartsWith(Today + " ", time.GetProperty("value").GetString());
        }

        [Fact]
        public async Task StartingCancellingAndFinishingAVisit()
        {
            var site = await Site.Doctor();
            // The visit is queued at a fresh station so its VisitFlag can be read from its own
            // queue row.
            string st = U("S"), v = Visit(queue: st);
            // One form is reused for every step, and each step expects the status the step before
            // left behind, so the order of the steps matters.
            var f = new Dictionary<string, string> { ["Flag"] = "1", ["VisitNo"] = v, ["EntranceFlag"] = "1" };
            // Flag 1 starts the visit: the reply is empty, the status goes from 1 to 4 and
            // VisitFlag goes from 1 to 2.
            Assert.Equal("", (await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", f)).Html);
            Assert.Equal("4", Status(v));
            Assert.Equal("2", Site.Sql($"select VisitFlag from oDisp_Pat_Queue where VisitNo='{v}'").Rows[0][0]);
            f["Flag"] = "31";
            // Flag 31 answers the current status, here 4.
            Assert.Equal("4", (await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", f)).Html);
            f["Flag"] = "6";
            // Flag 6 cancels the start and answers 1, the status the visit returns to.
            Assert.Equal("1", (await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", f)).Html);
            Assert.Equal("1", Status(v));
            // Flag 12 finishes the visit without prepayment (PrePayFlag 0) and with an empty begin
            // date. The status becomes 6 and VisitFlag becomes 3.
            f["Flag"] = "12"; f["PatientID"] = v; f["EntrFlag"] = "1"; f["PrePayFlag"] = "0"; f["RegistID"] = "R4"; f["BeginVisitDate"] = "";
            Assert.Equal("1", (await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", f)).Html);
            Assert.Equal("6", Status(v));
            Assert.Equal("3", Site.Sql($"select VisitFlag from oDisp_Pat_Queue where VisitNo='{v}'").Rows[0][0]);
            // A second finish is refused with a message instead of being applied again.
            Assert.Equal("该患者已就诊结束！", (await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", f)).Html);
        }

        [Theory]
        [InlineData("1", "6", "", "该患者已就诊结束，不能接诊！")]
        [InlineData("1", "4", "1002", "该患者正在由其他医生就诊！")]
        [InlineData("1", "1", "nosuch", "没有该就诊记录！")]
        [InlineData("6", "4", "1001", "该患者已开医嘱，不能取消接诊！")]
        public async Task VisitStateRulesRefuse(string flag, string status, string doctor, string message)
        {
            // NOSUCH has no visit row, so the status check at the end is skipped for it.
            string v = doctor == "nosuch" ? "NOSUCH" : Visit(status, doctor);
            // In the cancel case, an order row makes the visit count as already having orders.
            if (flag == "6")
                Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo) values ('1','{v}',1,1)");
            var page = await Post(await Site.Doctor(), "/oDoct/oDoct_OperatorHandler.ashx", new() { ["Flag"] = flag, ["VisitNo"] = v, ["EntranceFlag"] = "2" });
            Assert.Equal(message, page.Html);
            // Each refusal must leave the status exactly as seeded.
            if (v != "NOSUCH") Assert.Equal(status, Status(v));
        }

        [Theory]
        [InlineData("12", "1", "100.00", "1", "60.00", "1")]
        [InlineData("16", "0", "100.00", "60.00", "60.00", "1")]
        [InlineData("17", "0", "100.00", "60.00", "60.00", "1")]
        [InlineData("12", "1", "30.00", "预交金余额不足！余额30.00，本次费用40.00", "30.00", "1")]
        [InlineData("16", "0", "100.00", "100.00", "100.00", "0")]
        public async Task FinishingDeductsTheVisitsFeesFromThePrepayment(string flag, string prePay, string balance, string answer, string left, string unpaid)
        {
            var site = await Site.Doctor();
            string v = Visit("4", "1001");
            // Because the patient ID equals the visit number, this prepayment belongs to the
            // visit's patient.
            Site.Sql($"insert into Pat_PrePay (HospitalID,PatientID,Balance) values ('1','{v}',{balance})");
            // 未交费（FeeFlag 1）的费用才扣款；0 正常交费、2 已退费不扣
            Site.Sql($"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,Fee,FeeFlag) values ('1','{v}',1,1,1,25,'{unpaid}'),('1','{v}',1,1,2,15,'{unpaid}'),('1','{v}',1,1,3,9,'0'),('1','{v}',1,1,4,7,'2')");
            // With unpaid 1 the chargeable total is 25 + 15 = 40, while 9 and 7 are skipped. A
            // balance of 100 leaves 60; a balance of 30 is refused and stays 30. With unpaid 0
            // nothing is charged and 100 stays.
            var page = await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", new()
            { ["Flag"] = flag, ["VisitNo"] = v, ["PatientID"] = v, ["EntrFlag"] = "2", ["PrePayFlag"] = prePay, ["RegistID"] = "R4", ["BeginVisitDate"] = Today + " 08:00:00" });
            // Flag 12 with PrePayFlag 1 answers 1; flags 16 and 17 answer the remaining balance.
            Assert.Equal(answer, page.Html);
            // Flag 15 reads the patient's balance back.
            Assert.Equal(left, (await Post(site, "/oDoct/oDoct_OperatorHandler.ashx", new() { ["Flag"] = "15", ["PatientID"] = v })).Html);
            // Flag 16 and the refused case leave the visit in progress (4); the other cases finish
            // it (6).
            Assert.Equal(flag == "16" || left == "30.00" ? "4" : "6", Status(v));
            // Item 1's FeeFlag becomes 0 when money was taken. When the balance is unchanged it
            // keeps the seeded value: 1 in the refused case, 0 when there was nothing to charge.
            Assert.Equal(left == balance ? unpaid : "0", Site.Sql($"select FeeFlag from oDoct_Fee_Detail where VisitNo='{v}' and OrderItemNo=1").Rows[0][0]);
        }

        [Fact]
        public async Task DirectVisitRegistrationCreatesThePatientAndTheVisit()
        {
            // Flag 13's str is pipe-separated with an empty first field, then name, sex and age.
            // The reply is the new visit number, starting with Z.
            var page = await Post(await Site.Doctor(), "/oDoct/oDoct_OperatorHandler.ashx", new()
            { ["Flag"] = "13", ["str"] = "|王五|女|40", ["RegistID"] = "R13", ["FeeType"] = "自费", ["Birthday"] = "1986-02-03", ["Nation"] = "汉族", ["Address"] = "北京" });
            Assert.StartsWith("Z", page.Html);
            // Joins the new visit to its patient row to check the stored status 1, doctor 1001,
            // regist ID, name and address.
            var r = Site.Sql($"select v.RegistStatus,v.Doctor,v.RegistID,p.Name,p.Address from Regist_Visit v inner join Pat_Master_Info p on p.PatientID=v.PatientID where v.VisitNo='{page.Html}'").Rows[0];
            Assert.Equal("1|1001|R13|王五|北京", string.Join("|", r.ItemArray));
            // With every field empty, the missing name is answered with a prompt text instead of a
            // visit number.
            page = await Post(await Site.Doctor(), "/oDoct/oDoct_OperatorHandler.ashx", new()
            { ["Flag"] = "13", ["str"] = "|||", ["RegistID"] = "R13", ["FeeType"] = "", ["Birthday"] = "", ["Nation"] = "", ["Address"] = "" });
            Assert.Equal("请输入患者姓名！", page.Html);
        }

        [Theory]
        [InlineData("14", "CardNo", "{card}", "{p}|赵六|男|1980-01-02|医保|汉族|上海|{card}")]
        [InlineData("14", "CardNo", "NOCARD", "没有该卡号的患者！")]
        [InlineData("21", "PatientID", "{p}", "{p}|赵六|男|1980-01-02|医保|汉族|上海|{card}")]
        [InlineData("21", "PatientID", "NOPAT", "没有该患者的信息！")]
        public async Task PatientByCardAndById(string flag, string key, string value, string expected)
        {
            string p = U("P"), card = U("C");
            Site.Sql($"insert into Pat_Master_Info (HospitalID,PatientID,CardNo,Name,Sex,Birthday,FeeType,Nation,Address) values ('1','{p}','{card}',N'赵六',N'男','1980-01-02',N'医保',N'汉族',N'上海')");
            // Flag 14 looks a patient up by card number, flag 21 by patient ID. A hit answers ID,
            // name, sex, birthday, fee type, nation, address and card joined by pipes; a miss
            // answers a prompt text.
            var page = await Post(await Site.Doctor(), "/oDoct/oDoct_OperatorHandler.ashx", new() { ["Flag"] = flag, [key] = value.Replace("{p}", p).Replace("{card}", card) });
            Assert.Equal(expected.Replace("{p}", p).Replace("{card}", card), page.Html);
        }

        [Theory]
        [InlineData("自费", "-1,-1,C,{c},C,{c},血常规,次,次,20,1,20,20,0301,门诊收费处,|")]
        [InlineData("{c}", "-1,-1,C,{c},C,{c},血常规,次,次,20,1,20,10,0301,门诊收费处,|")]
        [InlineData("无此项", "")]
        public async Task PriceLookupAppliesTheFeeTypeRatio(string feeType, string expected)
        {
            string c = U("I");
            feeType = feeType.Replace("{c}", c);
            // The fee type is named by the key and has price ratio 1/2; the price item costs 20
            // under class C with the same code.
            Site.Sql($"insert into G_B_Fee_Type (HospitalID,FeeType,No,PriceNumerator,PriceDenominator) values ('1','{c}',99,1,2)");
            Site.Sql($"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price,PerformDept) values ('1','C','{c}',N'血常规',N'次',N'次',20,'0301')");
            // Self-pay keeps 20 in the thirteenth field, while the seeded type halves it: 20 × 1 /
            // 2 = 10. An unknown item code answers empty.
            var page = await Post(await Site.Doctor(), "/oDoct/oDoct_OperatorHandler.ashx", new()
            { ["Flag"] = "10", ["DefaultID"] = "C", ["IDClass"] = feeType == "无此项" ? "NOITEM" : c, ["FeeType"] = feeType });
            // The fee type row is removed before asserting, so it is gone even when the assertion
            // fails.
            Site.Sql($"delete from G_B_Fee_Type where FeeType='{c}'");
            Assert.Equal(expected.Replace("{c}", c), page.Html);
        }

        [Fact]
        public async Task ServiceGivesPageDataPatientInfoAndVisitOrders()
        {
            var site = await Site.Doctor();
            // GetPageData takes no parameters and reports the session's fee right and worker ID.
            var data = await Soap(site, "GetPageData", "<root/>");
            Assert.Equal("1", data.SelectSingleNode("//root/feeright").InnerText);
            Assert.Equal("1001", data.SelectSingleNode("//root/workerid").InnerText);
            string v = Visit("4", "1001");
            // 医院取登录会话的，不取请求中的
            var pat = await Soap(site, "GetPatInfo", $"<root><visitno>{v}</visitno><hospitalid>2</hospitalid></root>");
            Assert.Equal("患者" + v, pat.SelectSingleNode("//pat/PatientName").InnerText);
            // AgeFomat is a formatted age ending in 岁.
            Assert.EndsWith("岁", pat.SelectSingleNode("//pat/AgeFomat").InnerText);
            // Two orders (by 1001 and by 1002), a lab request and an exam request are seeded;
            // GetVisitInfo must answer a count of 2.
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,Doctor) values ('1','{v}',1,1,'1001'),('1','{v}',2,1,'1002')");
            Site.Sql($"insert into Lis_Apply (HospitalID,LisNo,VisitNo,ReqDoctor,ResultFlag) values ('1','{v}','{v}','1001',0)");
            Site.Sql($"insert into Exam_Apply (HospitalID,ExamNo,VisitNo,ReqDoctor,ResultFlag) values ('1','{v}','{v}','1001',9)");
            var count = await Soap(site, "GetVisitInfo", $"<root><visitno>{v}</visitno><hospitalid>2</hospitalid></root>");
            Assert.Equal("2", count.SelectSingleNode("//result").InnerText);
        }

        [Theory]
        [InlineData("1")]
        [InlineData("2")]
        [InlineData("3")]
        [InlineData("4")]
        public async Task ServicePagesThePatientLists(string flag)
        {
            // Two visits on one regist ID, both queued at station Q and both with a consultation
            // for doctor 1001, so each list mode has the same two rows.
            string rid = U("R"), a = Visit(registID: rid, queue: "Q"), b = Visit(registID: rid, queue: "Q");
            foreach (var v in new[] { a, b })
                Site.Sql($"insert into oDoct_Consultation (HospitalID,VisitNo,SerialNo,RequiredDept,RequiredDoctor,RequiredDate) values ('1','{v}',1,'0101','1001',getdate())");
            // Sorted by visit number descending with one row per page, there are 2 pages and page
            // 2 must hold a.
            var doc = await Soap(await Site.Doctor(), "GetoPatList",
                $"<root><entrflag>{flag}</entrflag><orderfield>Regist_Visit.VisitNo</orderfield><ordertype>desc</ordertype><pageindex>2</pageindex><pagesize>1</pagesize><registid>{rid}</registid></root>");
            Assert.Equal("2", doc.SelectSingleNode("//root/tpage").InnerText);
            var pats = doc.SelectNodes("//root/pat");
            Assert.Equal(1, pats.Count);
            Assert.Equal(a, pats[0].SelectSingleNode("visitno").InnerText);
            // The prioflag text for these rows is 普通.
            Assert.Equal("普通", pats[0].SelectSingleNode("prioflag").InnerText);
        }

        [Fact]
        public async Task ServiceBuildsTheChronicXmlFromTheVisit()
        {
            // A visit in progress under doctor 1001 with one diagnosis. GetoChronicXml must carry
            // the hospital name and doctor name, plus the diagnosis code as an attribute with its
            // description as the element's text.
            string v = Visit("4", "1001");
            Site.Sql($"insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc) values ('1','{v}',1,'I10',N'高血压')");
            var doc = await Soap(await Site.Doctor(), "GetoChronicXml", $"<root><visitno>{v}</visitno><patientid>{v}</patientid></root>");
            Assert.Equal("示例人民医院", doc.SelectSingleNode("//root/hospital").InnerText);
            Assert.Equal("张医生", doc.SelectSingleNode("//root/doctor").InnerText);
            Assert.Equal("I10", doc.SelectSingleNode("//root/diags/diag/@code").Value);
            Assert.Equal("高血压", doc.SelectSingleNode("//root/diags/diag").InnerText);
        }
    }
}
