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
    /// 入院申请与床位：申请入院页、入院申请处理程序、申请记录、床位申请与空床选择
    /// </summary>
    public class HosApplicationTests
    {
        const string App = "/oDoct/oDoct_hosApplication.aspx", Handler = "/oDoct/oDoct_HosApplication.ashx";

        /// <summary>
        /// The result is the prefix plus eight hex digits of a new GUID. For example, "H" +
        /// "3f2a9c1b" gives "H3f2a9c1b".
        /// </summary>
        static string Key(string prefix = "H") => prefix + Guid.NewGuid().ToString("N")[..8];

        /// <summary>
        /// visitNo and extra are appended unescaped, so extra must begin with '&amp;'.
        /// </summary>
        static string Url(string pid, string visitNo = "", string extra = "") => App + "?PatientID=" + pid + "&Name=" + Uri.EscapeDataString("王五") + "&Sex="
            + Uri.EscapeDataString("男") + "&FeeType=" + Uri.EscapeDataString("自费") + "&VisitNo=" + visitNo + "&Birthday=1980-02-03" + extra;

        /// <summary>
        /// This finds the input with that id wherever its attributes fall, then decodes entities in
        /// its value. It returns "" when the input or its value is absent.
        /// </summary>
        static string Val(string html, string id)
        {
            var tag = Regex.Match(html, "<input[^>]*\\bid=\"" + id + "\"[^>]*>").Value;
            return WebUtility.HtmlDecode(Regex.Match(tag, "value=\"([^\"]*)\"").Groups[1].Value);
        }

        /// <summary>
        /// Only text up to the span's first '&lt;' is captured, so nested markup yields "".
        /// </summary>
        static string Span(string html, string id) => Regex.Match(html, "<span id=\"" + id + "\"[^>]*>([^<]*)<").Groups[1].Value;

        /// <summary>
        /// Cells are trimmed, so padded character columns compare equal to plain strings.
        /// </summary>
        static string Row(System.Data.DataRow r) => string.Join("|", r.ItemArray.Select(x => x.ToString().Trim()));

        static string One(string sql) => Site.Sql(sql).Rows[0][0].ToString().Trim();

        /// <summary>
        /// This flag is shared by all tests for hospital 1, so every test that depends on it sets
        /// it first.
        /// </summary>
        static void Parameter(string value) => Site.Sql("update G_B_Parameter set ParaValue='" + value + "' where HospitalID='1' and ParaName=N'门诊医生是否允许直接入院标志'");

        /// <summary>填好申请表单并保存（type：rbtnAppyl 申请入院，rbtnInHos 申请入院并且入院）</summary>
        static async Task<Site.Page> Save(Site s, string url, Site.Page page, string type = "rbtnAppyl", string address = "人民路1号") =>
            await s.PostBack(url, page, new()
            {
                ["ApplyType"] = type, ["ddlCountry"] = "156", ["ddlNation"] = "01", ["ddlMarriage"] = "已婚", ["ddlOccupation"] = "17", ["ddlBloodType"] = "A",
                ["ddlDept"] = "0901", ["ddlWardCode"] = "0911", ["ddlPatientCondition"] = "急", ["txtAddress"] = address, ["txtCertificateNo"] = "110101198002030011",
                ["txtGuarantor"] = "王六", ["txtGuarantorOrg"] = "某公司", ["txtGuarantorPhone"] = "13800000000", ["btnSave"] = "保存"
            });

        /// <summary>
        /// ApplyNo is one above the table-wide maximum. If 40 is highest, the next seed gets 41, so
        /// a later seed for a patient is that patient's latest request.
        /// </summary>
        static void SeedApply(string pid, string name = "赵一", string dept = "0901", string ward = "0911") =>
            Site.Sql($"insert into Pat_Apply_Bed (HospitalID,ApplyNo,PatientID,Name,Sex,ClinicDiagDesc,IllnessState,ApplyDept,WardCode,ApplyDoctor,OperateDate,Guarantor) "
                + $"select '1',isnull(max(ApplyNo),0)+1,'{pid}',N'{name}',N'女',N'肺炎',N'一般','{dept}','{ward}','1001',getdate(),N'担保甲' from Pat_Apply_Bed");

        [Fact]
        public async Task FilingARequestForANewPatientStoresTheRequestAndThePatient()
        {
            var s = await Site.Doctor();
            string pid = Key(), visit = Key("V");
            // The seeded diagnosis of the visit is what prefills hidDiagCode and ClinicDiag.
            Site.Sql($"insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc) values ('1','{visit}',1,'J18',N'肺炎')");
            string url = Url(pid, visit, "&Nation=03");
            var page = await s.Get(url);
            Assert.Equal("J18", Val(page.Html, "hidDiagCode"));
            Assert.Contains("<option selected=\"selected\" value=\"03\">回族</option>", page.Html);

            var saved = await Save(s, url, page);
            Assert.Equal("添加成功！", Span(saved.Html, "lblMsg"));
            var r = Site.Sql($"select ClinicDiag,ClinicDiagDesc,IllnessState,ApplyDept,WardCode,ApplyDoctor,Guarantor,VisitNo,Name,CertificateType,Address from Pat_Apply_Bed where PatientID='{pid}'").Rows;
            Assert.Equal(1, r.Count);
            // Name comes from the query string, not the form. CertificateType is not posted, so
            // the server fills it as 身份证.
            Assert.Equal("J18|肺炎|急|0901|0911|1001|王六|" + visit + "|王五|身份证|人民路1号", Row(r[0]));
            Assert.Equal("王五|男|110101198002030011|人民路1号", string.Join("|", Site.Sql($"select Name,Sex,CertificateNo,Address from Pat_Master_Info where PatientID='{pid}'").Rows[0].ItemArray));
            Assert.Equal("1001", One($"select Operator from Pat_Master_Extension where PatientID='{pid}'"));

            // Reopening without a visit number still finds the request by patient. The guarantor
            // and condition are read back from it.
            var again = await s.Get(Url(pid));
            Assert.Equal("存在该患者的入院申请", Span(again.Html, "lb_Mess"));
            Assert.Equal("王六", Val(again.Html, "txtGuarantor"));
            Assert.Contains("<option selected=\"selected\" value=\"急\">", again.Html);
        }

        [Fact]
        public async Task AnExistingPatientFillsTheFormAndKeepsOneMasterRow()
        {
            var s = await Site.Doctor();
            string pid = Key();
            Site.Sql($"insert into Pat_Master_Info (HospitalID,PatientID,InpNo,Name,Sex,Birthday,Country,Native,Nation,CertificateNo,Address,FeeType) "
                + $"values ('1','{pid}','Z77',N'钱七',N'女','1990-05-06','156','310000','03','310101199005060022',N'淮海路',N'医保')");
            var page = await s.Get(Url(pid));
            Assert.Equal("钱七", Val(page.Html, "txtName"));
            Assert.Equal("310101199005060022", Val(page.Html, "txtCertificateNo"));
            Assert.Equal("上海市", Val(page.Html, "txtNative"));
            Assert.Equal("110000", Val(page.Html, "hidHospitalAreaCode"));
            Assert.Equal("1990-05-06", Val(page.Html, "txtBirthday"));

            Assert.Equal("添加成功！", Span((await Save(s, Url(pid), page)).Html, "lblMsg"));
            Assert.Equal("1", One($"select count(*) from Pat_Master_Info where PatientID='{pid}'"));
            // InpNo, Native and Birthday come from the existing master row, but CertificateNo is
            // the posted one (110101…), not the stored 310101….
            Assert.Equal("Z77|110101198002030011|310000|1990-05-06", Row(Site.Sql($"select InpNo,CertificateNo,Native,convert(varchar(10),Birthday,120) from Pat_Apply_Bed where PatientID='{pid}'").Rows[0]));
        }

        [Fact]
        public async Task DeletingRemovesTheLatestRequestOfThePatient()
        {
            var s = await Site.Doctor();
            string pid = Key();
            // Two requests are seeded, and only the later one (higher ApplyNo) is deleted, leaving
            // one.
            SeedApply(pid); SeedApply(pid);
            var page = await s.Get(Url(pid));
            Assert.Equal("存在该患者的入院申请", Span(page.Html, "lb_Mess"));
            var done = await s.PostBack(Url(pid), page, new() { ["ApplyType"] = "rbtnAppyl", ["btnDelete"] = "删除申请" });
            Assert.Equal("删除成功！", Span(done.Html, "lblMsg"));
            Assert.Equal("该患者未申请入院", Span(done.Html, "lb_Mess"));
            Assert.Equal("1", One($"select count(*) from Pat_Apply_Bed where PatientID='{pid}'"));
        }

        [Theory]
        [InlineData("0", false)]
        [InlineData("1", true)]
        public async Task DirectAdmissionIsOfferedOnlyWhenTheParameterAllowsIt(string value, bool shown)
        {
            var s = await Site.Doctor();
            Parameter(value);
            Assert.Equal(shown, (await s.Get(Url(Key()))).Html.Contains("id=\"rbtnInHos\""));
        }

        [Theory]
        [InlineData("")]
        [InlineData("&ApplyNo=1")]
        public async Task AdmittingAtOnceRegistersTheAdmissionAndThePatientIsThenInHospital(string applyNo)
        {
            var s = await Site.Doctor();
            string pid = Key();
            Parameter("1");
            // 打印预缴金收据标志未设时（ApplyNo 一例）照样住院
            Site.Sql("update G_B_Parameter set HospitalID='" + (applyNo == "" ? "1" : "0") + "' where SubSysID='PrePay'");
            var page = await s.Get(Url(pid, "", applyNo));
            var done = await Save(s, Url(pid, "", applyNo), page, "rbtnInHos");
            if (applyNo == "") Assert.Equal("住院成功！", Span(done.Html, "lblMsg"));
            else Assert.Contains("window.returnValue='1';window.close();", done.Html);

            // A first admission is numbered 1. Dept, ward, condition and guarantor are taken from
            // the posted form.
            Assert.Equal("1|0901|0911|急|王六", string.Join("|", Site.Sql($"select AdmissionID,Dept,WardNo,IllnessState,Guarantor from Pat_In_Hospital where PatientID='{pid}'").Rows[0].ItemArray));
            Assert.Equal("1|0901|门诊|1001", string.Join("|", Site.Sql($"select AdmissionID,AdmitDept,PatSource,Doctor from Pat_Admission_Info where PatientID='{pid}'").Rows[0].ItemArray));
            Assert.NotEqual("", One($"select InpNo from Pat_Master_Info where PatientID='{pid}'"));

            var again = await s.Get(Url(pid));
            Assert.Equal("该患者已经在院", Span(again.Html, "lb_Mess"));
            Assert.Matches("<input[^>]*disabled=\"disabled\" id=\"btnSave\"", again.Html);
            // This puts the PrePay rows back under hospital 1 for later tests.
            Site.Sql("update G_B_Parameter set HospitalID='1' where SubSysID='PrePay'");
        }

        [Fact]
        public async Task SavingAgainstARequestFiledMeanwhileIsRefused()
        {
            var s = await Site.Doctor();
            string pid = Key();
            // The page is loaded before the competing request exists. The server must check again
            // at save time, so the count stays 1.
            var page = await s.Get(Url(pid));
            SeedApply(pid);
            var done = await Save(s, Url(pid), page);
            Assert.Contains("alert('该病人已申请！')", done.Html);
            Assert.Equal("1", One($"select count(*) from Pat_Apply_Bed where PatientID='{pid}'"));
        }

        [Fact]
        public async Task AFieldWithACommaSendsToTheErrorPageAndStoresNothing()
        {
            var s = await Site.Doctor();
            string pid = Key();
            var done = await Save(s, Url(pid), await s.Get(Url(pid)), address: "人民路,1号");
            // The comma makes the save redirect to the error page, with the message URL-encoded in
            // Location.
            Assert.Equal(HttpStatusCode.Redirect, done.Status);
            Assert.Contains("ErrorPage.aspx", done.Location);
            Assert.Contains("入院申请格式不正确", WebUtility.UrlDecode(done.Location));
            Assert.Equal("0", One($"select count(*) from Pat_Apply_Bed where PatientID='{pid}'"));
        }

        [Fact]
        public async Task AdmittingAPatientAdmittedMeanwhileIsRefused()
        {
            var s = await Site.Doctor();
            string pid = Key();
            Parameter("1");
            var page = await s.Get(Url(pid));
            // The in-hospital row appears after the form was loaded, so refusal depends on a check
            // made at save time.
            Site.Sql($"insert into Pat_In_Hospital (PatientID,AdmissionID,Dept,HospitalID) values ('{pid}',7,'0101','1')");
            var done = await Save(s, Url(pid), page, "rbtnInHos");
            Assert.Contains("该患者已经在院", WebUtility.UrlDecode(done.Location));
            Assert.Equal("0", One($"select count(*) from Pat_Admission_Info where PatientID='{pid}'"));
        }

        /// <summary>
        /// Type "0" files a bed request and "1" registers an in-hospital row. Flag "1" deletes. The
        /// posted HospitalID "2" is ignored in favour of the login's.
        /// </summary>
        static Task<Site.Page> Post(Site s, string pid, string type, string flag = "0", string birthday = "1975-01-01") =>
            s.PostBack(Handler, Site.Blank, new()
            {
                ["PatientID"] = pid, ["Name"] = "孙八", ["Sex"] = "男", ["Birthday"] = birthday, ["Country"] = "156", ["Nation"] = "01", ["VisitNo"] = "", ["HospitalID"] = "2",
                ["PatientCondition"] = "危", ["ApplyDept"] = "0902", ["ApplyDoctor"] = "1001", ["OperateDate"] = "2024-03-04", ["Guarantor"] = "孙九", ["Type"] = type, ["Flag"] = flag, ["FeeType"] = "自费"
            });

        [Fact]
        public async Task HandlerFilesABedApplicationAndDeletesTheLastOne()
        {
            var s = await Site.Doctor();
            string pid = Key();
            // The handler's success text begins with a space.
            Assert.Equal(" 操作成功！", (await Post(s, pid, "0")).Html);
            // 医院取登录者的（1），不取所传的（2）
            Assert.Equal("孙八|危|0902|2024-03-04|1", string.Join("|", Site.Sql($"select Name,IllnessState,ApplyDept,convert(varchar(10),OperateDate,120),HospitalID from Pat_Apply_Bed where PatientID='{pid}'").Rows[0].ItemArray));
            string other = Key();
            // The other patient's request is seeded later, so it holds the highest ApplyNo.
            // Deletion for pid must still touch only pid's rows.
            SeedApply(other);
            Assert.Equal("删除成功！", (await Post(s, pid, "0", "1")).Html);
            // Both counts are packed into one cell, e.g. "0|1": none left for pid, and the other
            // patient's request untouched.
            Assert.Equal("0|1", One($"select convert(varchar,(select count(*) from Pat_Apply_Bed where PatientID='{pid}'))+'|'+convert(varchar,(select count(*) from Pat_Apply_Bed where PatientID='{other}'))"));
        }

        [Fact]
        public async Task HandlerRegistersAnInHospitalRowInTheDoctorsDepartment()
        {
            var s = await Site.Doctor();
            string pid = Key();
            Assert.Equal(" 操作成功！", (await Post(s, pid, "1")).Html);
            // Dept is the logged-in doctor's department (0101), not the posted ApplyDept 0902.
            Assert.Equal("0101|危|孙九", string.Join("|", Site.Sql($"select Dept,IllnessState,Guarantor from Pat_In_Hospital where PatientID='{pid}'").Rows[0].ItemArray));
            var exist = await s.Ajax("Web.oDOCT.oDoct_hosApplication,Web", "PatInHospital_Exist", new { PatientID = pid, HospitalID = "1" });
            Assert.True(exist.GetProperty("value").GetInt32() > 0);
        }

        [Fact]
        public async Task HandlerWritesTheDatabaseErrorAndStoresNothing()
        {
            var s = await Site.Doctor();
            string pid = Key();
            // An unparsable birthday makes the database write fail. The handler returns that error
            // text instead of success and stores no row.
            var r = await Post(s, pid, "0", birthday: "not a date");
            Assert.DoesNotContain("操作成功", r.Html);
            Assert.NotEqual("", r.Html.Trim());
            Assert.Equal("0", One($"select count(*) from Pat_Apply_Bed where PatientID='{pid}'"));
        }

        [Fact]
        public async Task WardsOfADepartmentComeFromTheMap()
        {
            var s = await Site.Doctor();
            string dept = Key("D");
            Site.Sql($"insert into G_B_Dept_Ward (HospitalID,DeptCode,WardCode) values ('1','{dept}','0911') insert into G_B_Dept_Ward (HospitalID,DeptCode,WardCode) values ('1','{dept}','0912')");
            var r = await s.Ajax("Web.oDOCT.oDoct_hosApplication,Web", "GetWard_DeptID", new { DeptID = dept, HospitalID = "1" });
            var rows = r.GetProperty("value").GetProperty("Rows").EnumerateArray().Select(x => x.GetProperty("DeptName").GetString()).ToList();
            // Names come from the department table in mapping order: 0911 is 内科一病区 and 0912 is
            // 外科一病区.
            Assert.Equal(new[] { "内科一病区", "外科一病区" }, rows);
        }

        [Fact]
        public async Task SeededDepartmentsHaveTheirWardsAndFreeBeds()
        {
            var s = await Site.Doctor();
            var r = await s.Ajax("Web.oDOCT.oDoct_hosApplication,Web", "GetWard_DeptID", new { DeptID = "0902", HospitalID = "1" });
            Assert.Equal(new[] { "外科一病区" }, r.GetProperty("value").GetProperty("Rows").EnumerateArray().Select(x => x.GetProperty("DeptName").GetString()));
            // The columns are ward, name, bed count and free beds (state '0'). The seeded ward
            // 0911 has 3 beds with 2 free.
            Assert.Contains("<td>0911</td><td>内科一病区</td><td>3</td><td>2</td>", (await s.Get("/oDoct/oDoct_HosApplyNullBedSel.aspx?Dept=0901")).Html);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task PatientRequestsAreListedByIdOrByNameAndSex(bool byId)
        {
            var s = await Site.Doctor();
            string pid = Key(), name = Key("名");
            SeedApply(pid, name);
            string q = byId ? "PatientID=" + pid : "Name=" + Uri.EscapeDataString(name) + "&Sex=" + Uri.EscapeDataString("女");
            var html = (await s.Get("/oDoct/oDoct_HosApplicationSel.aspx?" + q)).Html;
            Assert.Contains("<td>" + name + "</td>", html);
            Assert.Contains("<td>内科</td><td>内科一病区</td><td>张医生</td>", html);
        }

        [Theory]
        [InlineData("Dept")]
        [InlineData("WardCode")]
        public async Task BedApplicationsAreFilteredByDepartmentOrWard(string filter)
        {
            var s = await Site.Doctor();
            string code = Key("C"), mine = Key("甲"), other = Key("乙");
            if (filter == "Dept") { SeedApply(Key(), mine, dept: code); SeedApply(Key(), other); }
            else { SeedApply(Key(), mine, ward: code); SeedApply(Key(), other); }
            var html = (await s.Get("/oDoct/oDoct_HosApplyBedSel.aspx?" + filter + "=" + code)).Html;
            Assert.Contains("<td>" + mine + "</td>", html);
            Assert.DoesNotContain(other, html);
        }

        [Fact]
        public async Task BedApplicationsPageOnToTheNextPage()
        {
            var s = await Site.Doctor();
            string ward = Key("P");
            // Sixteen requests need more than one page. 第0人, seeded first, falls to page 2 while
            // 第15人 stays on page 1.
            for (int i = 0; i < 16; i++) SeedApply(Key(), "第" + i + "人", ward: ward);
            string url = "/oDoct/oDoct_HosApplyBedSel.aspx?WardCode=" + ward;
            var first = await s.Get(url);
            Assert.Contains("第15人", first.Html);
            Assert.DoesNotContain("第0人", first.Html);
            var next = await s.PostBack(url, first, new() { ["__EVENTARGUMENT"] = "Page$2" }, "gvInfo");
            Assert.Contains("<td>第0人</td>", next.Html);
            Assert.DoesNotContain("第15人", next.Html);
        }

        [Theory]
        [InlineData("Dept", new[] { "A" })]
        [InlineData("WardCode", new[] { "B" })]
        [InlineData("", new[] { "A", "B" })]
        public async Task FreeBedsAreCountedPerWard(string by, string[] shown)
        {
            var s = await Site.Doctor();
            // Ward kA has a department row and is mapped to dept kD. Ward kB has beds only. The
            // department filter finds A, the ward filter finds B, and no filter lists both.
            string k = Key("W"), dept = k + "D";
            Site.Sql($"insert into G_B_Dept (HospitalID,DeptID,DeptName,ClinicFlag) values ('1','{k}A',N'{k}甲病区','3') insert into G_B_Dept_Ward (HospitalID,DeptCode,WardCode) values ('1','{dept}','{k}A') "
                + $"insert into Bed_List (HospitalID,WardCode,BedNo,BedState) values ('1','{k}A','1','0') insert into Bed_List (HospitalID,WardCode,BedNo,BedState) values ('1','{k}A','2','1') "
                + $"insert into Bed_List (HospitalID,WardCode,BedNo,BedState) values ('1','{k}A','3','0') insert into Bed_List (HospitalID,WardCode,BedNo,BedState) values ('1','{k}B','1','0')");
            string q = by == "Dept" ? "?Dept=" + dept : by == "WardCode" ? "?WardCode=" + k + "B" : "";
            var page = await s.Get("/oDoct/oDoct_HosApplyNullBedSel.aspx" + q);
            foreach (var w in new[] { "A", "B" })
                Assert.Equal(shown.Contains(w), page.Html.Contains("<td>" + k + w + "</td>"));
            // Ward kA has three beds with two in state '0', so the row reads 3 and 2.
            if (shown.Contains("A")) Assert.Contains("<td>" + k + "A</td><td>" + k + "甲病区</td><td>3</td><td>2</td>", page.Html);
            // 全院列表按病区分页：删去本测试的病区，免得累积的病区把后来的挤出第一页
            Site.Sql($"delete from Bed_List where WardCode in ('{k}A','{k}B') delete from G_B_Dept_Ward where WardCode='{k}A' delete from G_B_Dept where DeptID='{k}A'");
        }

        [Fact]
        public async Task AdmissionInfoPageOpensForADoctor()
        {
            var s = await Site.Doctor();
            var page = await s.Get("/oDoct/oDoct_Pat_Admission_Info.aspx");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Contains("id=\"form1\"", page.Html);
        }
    }
}
