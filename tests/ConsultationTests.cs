/*
 * Tests the outpatient consultation workflow over HTTP: requesting a consultation, replying to it,
 * deleting a request, and filing a transfer record. Each test seeds its own visit, department and
 * worker through `Seed`, using a fresh `Key` suffix. It then posts forms to the `.ashx` handlers
 * the way the page scripts do, or calls AjaxPro methods. Results are checked in three places: the
 * rendered apply and reply pages, the Ajax return values, and the database rows. Requests are sent
 * from the default doctor session (worker 1001), and most replies from the "doctor2" session for
 * department 0102 and worker 1002.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 会诊申请、会诊回复与转诊记录：申请页、回复页，它们的处理程序与 AjaxPro 方法
    /// </summary>
    public class ConsultationTests
    {
        /// <summary>
        /// Both pages take the visit as `VisitNo` in the query string; the apply page also takes
        /// `PatientID`.
        /// </summary>
        const string Apply = "/oDoct/oDoct_ConsulApplication.aspx", Operate = "/oDoct/oDoct_ConsulOperate.aspx";

        /// <summary>
        /// The first 8 hex characters of a new GUID. Each test's rows get their own suffix, so
        /// repeated runs against the same database do not reuse keys.
        /// </summary>
        static string Key() => Guid.NewGuid().ToString("N")[..8];

        /// <summary>张医生（1001，内科门诊）接诊的就诊；可会诊的科室 C{k} 及其主治医师 W{k}</summary>
        static string Seed(string k)
        {
            // One batch of three inserts: a visit V{k} for patient P{k} under worker 1001 in
            // department 0101, a clinic department C{k}, and a worker W{k} serving C{k} with
            // `TitleGrade` 3. That grade is the one the apply page lists as the
            // attending-physician option.
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Doctor,Dept,RegistStatus) values ('1','V{k}','P{k}',N'病人{k}','1001','0101','2') "
                + $"insert into G_B_Dept (HospitalID,DeptID,DeptName,ClinicFlag,OutInFlag) values ('1','C{k}',N'会诊科{k}','1',2) "
                + $"insert into G_B_Worker (HospitalID,WorkerID,Name,DeptID,DeptIDServe,TitleGrade,job) values ('1','W{k}',N'会诊医{k}','C{k}','C{k}','3','ys')");
            // Only the visit number is returned; callers rebuild P{k}, C{k} and W{k} from the same
            // `k`.
            return "V" + k;
        }

        /// <summary>如申请页脚本那样提交会诊申请（Flag 1）</summary>
        static async Task<string> Request(Site s, string v, string data, string remote = "0") =>
            (await s.PostBack("/oDoct/oDoct_ConsulApplication1.ashx", Site.Blank, new() { ["Flag"] = "1", ["VisitNo"] = v, ["HospitalID"] = "1", ["consultationData"] = data, ["Remote"] = remote })).Html;

        /// <summary>如回复页脚本那样提交会诊回复</summary>
        static async Task<string> Reply(Site s, string v, string dept, string doctor, string flag, string memo = "") =>
            (await s.PostBack("/oDoct/oDoct_ConsulOperate.ashx", Site.Blank, new() { ["VisitNo"] = v, ["RequiredDept"] = dept, ["RequiredDoctor"] = doctor, ["ConsultRspFlag"] = flag, ["Memo"] = memo, ["HospitalID"] = "1" })).Html;

        /// <summary>
        /// One consultation record in the pipe-separated form the handler reads: department, title
        /// grade 3, doctor, two fixed dates, requesting worker 1001, memo. Several records are
        /// joined with '^' (see the second request in
        /// `RequestingTheSameDepartmentAgainReplacesTheRequest`).
        /// </summary>
        static string Row(string dept, string doctor, string memo) => $"{dept}|3|{doctor}|2026-12-20|2026-12-10|1001|{memo}";

        /// <summary>
        /// Reads the first cell of the first row, so it suits aggregate queries such as count, max
        /// or isnull(max), which always return one row.
        /// </summary>
        static string Sql1(string sql) => Site.Sql(sql).Rows[0][0].ToString();

        /// <summary>
        /// Before any request, the apply page must already offer the seeded department, the grade-3
        /// title and the logged-in doctor in the hidden `h_Doctor` field.
        /// </summary>
        [Fact]
        public async Task RequestedConsultationIsListedOnTheApplicationPage()
        {
            var s = await Site.Doctor();
            string k = Key(), v = Seed(k);
            var page = (await s.Get($"{Apply}?VisitNo={v}&PatientID=P{k}")).Html;
            Assert.Contains($"<option value=\"C{k}\">会诊科{k}</option>", page);
            Assert.Contains("<option value=\"3\">主治医师</option>", page);
            Assert.Contains("name=\"h_Doctor\" value=\"1001\"", page);

            // The success text starts with a space and is compared exactly.
            Assert.Equal(" 操作成功！", await Request(s, v, Row("C" + k, "W" + k, "<b>请会诊" + k)));
            page = (await s.Get($"{Apply}?VisitNo={v}&PatientID=P{k}")).Html;
            // The new row shows department, title, doctor and the two dates, two empty cells for
            // the reply, and the not-yet-consulted status.
            Assert.Contains($"<td>会诊科{k}</td><td>主治医师</td><td>会诊医{k}</td><td>2026-12-20</td><td>2026-12-10</td><td>&nbsp;</td><td>&nbsp;</td><td>未会诊</td>", page);
            // The memo was sent with a literal `<b>` and comes back HTML-encoded, so the page
            // shows it as text.
            Assert.Contains("&lt;b&gt;请会诊" + k, page);
            // The delete button carries no disabled attribute while the request is unanswered;
            // after a reply it does (see the reply test).
            Assert.Contains("onclick='DelData() '/>", page);
        }

        /// <summary>
        /// Sending a department again replaces its earlier request instead of adding a second row,
        /// and the `Remote` value is stored on every row of that request.
        /// </summary>
        [Fact]
        public async Task RequestingTheSameDepartmentAgainReplacesTheRequest()
        {
            var s = await Site.Doctor();
            string k = Key(), v = Seed(k);
            Assert.Equal(" 操作成功！", await Request(s, v, Row("C" + k, "W" + k, "初次")));
            // The second request holds two records: C{k} again with an empty doctor and a new
            // memo, and a new one for department 0102 and worker 1002, sent with `Remote` "1".
            Assert.Equal(" 操作成功！", await Request(s, v, Row("C" + k, "", "修改") + "^" + Row("0102", "1002", "外科"), "1"));
            var rows = Site.Sql($"select RequiredDept,RequiredDoctor,Memo,RemoteFlag from oDoct_Consultation where VisitNo='{v}' order by SerialNo");
            // Rows are flattened in `SerialNo` order, so the expected list is the replaced C{k}
            // row and then the 0102 row, both with `RemoteFlag` 1; the first memo no longer
            // exists.
            Assert.Equal(new[] { "C" + k, "", "修改", "1", "0102", "1002", "外科", "1" }, rows.Rows.Cast<System.Data.DataRow>().SelectMany(r => r.ItemArray.Select(x => x.ToString())));
            // A record with only two fields is refused; only the text before '$' is checked.
            Assert.StartsWith("会诊申请数据不完整！$", await Request(s, v, "C" + k + "|3"));
        }

        [Fact]
        public async Task DoctorDeletesHisRequestAndListsTheDoctorsOfADepartment()
        {
            var s = await Site.Doctor();
            string k = Key(), v = Seed(k);
            await Request(s, v, Row("C" + k, "W" + k, ""));
            const string type = "Web.oDOCT.oDoct_ConsulApplication,Web";
            // Asking for grade 3 in C{k} returns exactly W{k}; asking for grade 1 returns nothing,
            // because W{k} is grade 3.
            Assert.Equal(new[] { "W" + k }, (await s.Ajax(type, "GetWorker_DeptID", new { DeptID = "C" + k, title = "3", HospitalID = "1" })).GetProperty("value").GetProperty("Rows").EnumerateArray().Select(r => r.GetProperty("WorkerID").GetString()));
            Assert.Empty((await s.Ajax(type, "GetWorker_DeptID", new { DeptID = "C" + k, title = "1", HospitalID = "1" })).GetProperty("value").GetProperty("Rows").EnumerateArray());
            // 别的医生、已会诊的申请都删不了
            Assert.False((await (await Site.Doctor("doctor2")).Ajax(type, "oDoctConsultation_Delete", new { VisitNo = v, RequiredDept = "C" + k })).GetProperty("value").GetBoolean());
            // `ConsultFlag` is set to '1' directly in SQL to mimic a finished consultation, which
            // blocks the delete. Resetting it to '0' lets the same call succeed.
            Site.Sql($"update oDoct_Consultation set ConsultFlag='1' where VisitNo='{v}'");
            Assert.False((await s.Ajax(type, "oDoctConsultation_Delete", new { VisitNo = v, RequiredDept = "C" + k })).GetProperty("value").GetBoolean());
            Site.Sql($"update oDoct_Consultation set ConsultFlag='0' where VisitNo='{v}'");
            Assert.True((await s.Ajax(type, "oDoctConsultation_Delete", new { VisitNo = v, RequiredDept = "C" + k })).GetProperty("value").GetBoolean());
            Assert.Equal("0", Sql1($"select count(*) from oDoct_Consultation where VisitNo='{v}'"));
            // Deleting a request that no longer exists also returns false.
            Assert.False((await s.Ajax(type, "oDoctConsultation_Delete", new { VisitNo = v, RequiredDept = "C" + k })).GetProperty("value").GetBoolean());
        }

        [Fact]
        public async Task ConsultedDoctorRepliesAndBothPagesShowTheConsultationDone()
        {
            var s = await Site.Doctor();
            string k = Key(), v = Seed(k);
            await Request(s, v, Row("0102", "1002", "请外科会诊"));
            var d2 = await Site.Doctor("doctor2");
            var page = (await d2.Get($"{Operate}?VisitNo={v}")).Html;
            // From the doctor2 session the reply page lists the 0102 request as unanswered,
            // enables the reply button, and preselects worker 1002 in the doctor list.
            Assert.Contains("<td>外科门诊</td><td>主治医师</td><td>2026-12-10</td><td>&nbsp;</td><td>李医生</td><td>未会诊</td>", page);
            Assert.Contains("onclick='Revert();'/>", page);
            Assert.Contains("<option selected=\"selected\" value=\"1002\">李医生</option>", page);
            // The requesting doctor's own session does not see that row on the reply page.
            Assert.DoesNotContain("<td>外科门诊</td>", (await s.Get($"{Operate}?VisitNo={v}")).Html);

            // Reply flag "1" shows as agreement once answered; the memo again starts with a
            // literal tag to check encoding on the reply page.
            Assert.Equal(" 操作成功！", await Reply(d2, v, "0102", "1002", "1", "<b>同意会诊" + k));
            page = (await d2.Get($"{Operate}?VisitNo={v}")).Html;
            Assert.Contains("<td>同意</td><td>李医生</td><td>已会诊</td>", page);
            Assert.Contains("<td>&lt;b&gt;同意会诊" + k, page);
            Assert.Contains("onclick='Revert();' disabled='true'/>", page);
            page = (await s.Get($"{Apply}?VisitNo={v}&PatientID=P{k}")).Html;
            Assert.Contains("<td>同意</td><td>李医生</td><td>已会诊</td>", page);
            Assert.Contains("onclick='DelData() 'disabled='true'/>", page);
        }

        /// <summary>回复：考虑仍未会诊、可再回复；已会诊的不能再回复，也不能再向该科室申请；须选会诊意见</summary>
        [Theory]
        [InlineData("3", " 操作成功！", "0", " 操作成功！")]
        [InlineData("2", " 操作成功！", "1", "操作失败！")]
        [InlineData("", "请选择会诊意见！$ConsultRspFlag=", "", " 操作成功！")]
        public async Task ReplyRules(string flag, string first, string consultFlag, string second)
        {
            var s = await Site.Doctor("doctor2");
            string k = Key(), v = Seed(k);
            await Request(s, v, Row("0102", "1002", ""));
            Assert.Equal(first, await Reply(s, v, "0102", "1002", flag));
            // Only rows that have a reply flag count. With an empty flag the reply is refused, no
            // row has `ConsultRspFlag`, max is null, and isnull yields ''.
            Assert.Equal(consultFlag, Sql1($"select isnull(max(ConsultFlag),'') from oDoct_Consultation where VisitNo='{v}' and ConsultRspFlag is not null"));
            // The second reply always sends flag "1". It succeeds unless the first reply already
            // set `ConsultFlag` to 1.
            Assert.Equal(second, await Reply(s, v, "0102", "1002", "1"));
            // Once a department has been consulted (flag "2" case), a new request to it is also
            // refused.
            if (consultFlag == "1")
                Assert.Equal("操作失败！", await Request(s, v, Row("0102", "1002", "再申请")));
        }

        [Fact]
        public async Task ConsultedDoctorSeesTheRecordFilesHeHasCheckedOut()
        {
            var s = await Site.Doctor("doctor2");
            string k = Key(), v = Seed(k);
            // Random serial numbers keep these index rows apart from other runs. The largest, n +
            // 2 ≤ 2000000001, still fits in an int.
            int n = new Random().Next(100000000, 2000000000);
            // K1 and K2 have `UsedState` 1 and K3 has `UsedState` 0; all three are checked out by
            // worker 1002 for this visit.
            Site.Sql($"insert into MR_File_Index (HospitalID,SerialNo,MRKey1,MrClass,VisitNo,AdmissionID,UsedState,CheckoutID) values ('1',{n},'K1{k}',2,'{v}',0,1,'1002') "
                + $"insert into MR_File_Index (HospitalID,SerialNo,MRKey1,MrClass,VisitNo,AdmissionID,UsedState,CheckoutID) values ('1',{n + 1},'K2{k}',2,'{v}',0,1,'1002') "
                + $"insert into MR_File_Index (HospitalID,SerialNo,MRKey1,MrClass,VisitNo,AdmissionID,UsedState,CheckoutID) values ('1',{n + 2},'K3{k}',2,'{v}',0,0,'1002')");
            // Unlike the apply page's Ajax type, this type name is in the WebAdmin assembly.
            const string type = "Web.oDOCT.oDoct_ConsulOperate,WebAdmin";
            var keys = (await s.Ajax(type, "GetUsedMrFile", new { HospitalID = "1", WorkerID = "1002", VisitNo = v })).GetProperty("value").GetString();
            // The keys come back joined with '、' in no fixed order, so they are sorted before
            // comparing. K3 is missing because its `UsedState` is 0.
            Assert.Equal(new[] { "K1" + k, "K2" + k }, keys.Split('、').OrderBy(x => x));
            // The same arguments from the default doctor's session give an empty string, so the
            // result depends on the session and not only on the `WorkerID` argument.
            Assert.Equal("", (await (await Site.Doctor()).Ajax(type, "GetUsedMrFile", new { HospitalID = "1", WorkerID = "1002", VisitNo = v })).GetProperty("value").GetString());
        }

        [Fact]
        public async Task TransferRecordIsFoundBySearchOnceAndRefusedTwice()
        {
            var s = await Site.Doctor();
            string k = Key(), v = Seed(k);
            // Flag 2 on the application handler records a transfer (referral) for the visit
            // instead of a consultation.
            var form = new System.Collections.Generic.Dictionary<string, string> { ["Flag"] = "2", ["VisitNo"] = v, ["HospitalID"] = "1", ["PatientID"] = "P" + k, ["Dept"] = "0101", ["WorkerID"] = "1001", ["ApplyDate"] = "2026-12-10" };
            Assert.Equal(" 操作成功！", (await s.PostBack("/oDoct/oDoct_ConsulApplication1.ashx", Site.Blank, form)).Html);
            // Posting the same form again is refused, with `VisitNo={v}` after the '$'.
            Assert.Equal($"该就诊已有转诊记录！$VisitNo={v}", (await s.PostBack("/oDoct/oDoct_ConsulApplication1.ashx", Site.Blank, form)).Html);

            // The referral search filtered by visit and receive flag "0" must list the new record
            // as not yet received, with the patient and the referring department and doctor.
            var list = await ReferralTests.Searched(s, new() { ["txt_VisitNo"] = v, ["drop_ReceiveFlag"] = "0" });
            Assert.Contains($"<td>病人{k}</td><td>{v}</td>", list);
            Assert.Contains("<td>内科门诊</td><td>张医生</td>", list);
            Assert.Contains("<td>未接收</td>", list);
        }

        [Fact]
        public async Task ConsultationChildPageOpens()
        {
            // Only checks that the child page answers 200 and renders its form.
            var page = await (await Site.Doctor()).Get("/oDoct/oDoct_Consultation_Child.aspx");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("id=\"form1\"", page.Html);
        }
    }
}
