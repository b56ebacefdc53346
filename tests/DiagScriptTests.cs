/*
 * Browser tests for the outpatient diagnosis pane, the template picker and template maintenance
 * page, the previous-visit picker, and the complaint, fever-record and outpatient-log pages. Each
 * test seeds rows through `Site.Sql` or `Visit` and drives the page with a `Browser`, switching
 * windows where a page opens another. It then reads the database back through `Col` or checks page
 * text. Tests that create templates delete those rows in a `finally` block.
 */
using System;
using System.Data;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 诊断、主诉与就诊记录页的脚本，在浏览器中
    /// </summary>
    public class DiagScriptTests
    {
        // 一次医保就诊及其诊断（同 DiagTests）
        static string Visit(string patientId = null, string status = "2", string date = "2024-03-05 09:00", params string[] diags) => DiagTests.Visit(patientId, status, date, diags);

        /// <summary>
        /// Joins each row's fields with commas and the rows with "|". For example, rows (1,J01) and
        /// (2,E11) give "1,J01|2,E11", and an empty result gives "".
        /// </summary>
        static string Col(string sql) => string.Join("|", Site.Sql(sql).Rows.Cast<DataRow>().Select(r => string.Join(",", r.ItemArray)));

        /// <summary>
        /// `FindElement` throws when nothing matches, so a missing row fails the test at this call.
        /// </summary>
        static IWebElement X(Browser b, string xpath) => b.Driver.FindElement(By.XPath(xpath));

        // 等页面（重新载入后）的某元素含有文字
        static void WaitText(Browser b, string id, string text) =>
            b.Until(() => { try { return b.Find(id).Text.Contains(text); } catch (WebDriverException) { return false; } });

        /// <summary>
        /// Matches the image in the `tabDiag` row whose first cell is the diagnosis number and
        /// whose onclick equals `op` exactly, so `op` must be the exact onclick text: "Edit();"
        /// with its semicolon, "DelData()" without one.
        /// </summary>
        static string DiagRow(string no, string op) => $"//table[@id='tabDiag']//tr[td[1]='{no}']//img[@onclick='{op}']";

        [Fact]
        public void DiagPaneEntersEditsAndDeletesTheVisitsDiagnoses()
        {
            string v = Visit(diags: "1:高血压");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Diag_InIclinic.aspx?VisitNo=" + v);
            b.Find("btnNew").Click();
            // With only diagnosis 1 seeded, New proposes number 2.
            Assert.Equal("2", b.Find("txtDiagNo").GetAttribute("value"));
            b.Find("txtDiagCode").SendKeys("E11");
            b.Find("txtDiagDesc").SendKeys("糖尿病");
            b.Find("btnSave").Click();
            WaitText(b, "tabDiag", "糖尿病");

            // 修改：载入行，同序号覆盖
            X(b, DiagRow("2", "Edit();")).Click();
            Assert.Equal("糖尿病", b.Find("txtDiagDesc").GetAttribute("value"));
            b.Find("txtDiagDesc").Clear();
            b.Find("txtDiagDesc").SendKeys("2型糖尿病");
            b.Find("btnSave").Click();
            WaitText(b, "tabDiag", "2型糖尿病");
            // The edit kept number 2 rather than adding a third row, and both rows carry dept 0101
            // and doctor 1001.
            Assert.Equal("1,J01,高血压,0101,1001|2,E11,2型糖尿病,0101,1001", Col($"select DiagNo,DiagCode,DiagDesc,Dept,Doctor from oDoct_Diag where VisitNo='{v}' order by DiagNo"));

            // 删除：医保病人删得去一条，最后一条保留
            X(b, DiagRow("1", "DelData()")).Click();
            // The first `Alert` call answers the delete confirmation.
            b.Alert();
            b.Until(() => !b.Find("tabDiag").Text.Contains("高血压"));
            X(b, DiagRow("2", "DelData()")).Click();
            b.Alert();
            // Deleting the last remaining row brings a second alert, whose text is the refusal
            // returned here.
            Assert.Equal("必须保留一条诊断，如此诊断错误请修改", b.Alert());
            // Only diagnosis 2 is left after the refused delete.
            Assert.Equal("2", Col($"select DiagNo from oDoct_Diag where VisitNo='{v}'"));
        }

        [Fact]
        public void DiagSelHandsTheTickedTempletsDiagnosesToTheVisit()
        {
            // The GUID suffix makes the template text unique, so the link XPath at 78 matches only
            // this template.
            string v = Visit(diags: "1:发热"), t = "选" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The next template number is the hospital's highest plus one, or 1 when the table is
            // empty.
            int no = Convert.ToInt32(Site.Sql("select isnull(max(TempletNo),0)+1 as n from oDoct_Diag_Templet where HospitalID='1'").Rows[0]["n"]);
            Site.Sql($"insert into oDoct_Diag_Templet (HospitalID,TempletNo,TempletText,Dept,Doctor,PhoneticCode,WangCode) values ('1',{no},N'{t}','0101','1001','PY','WB')");
            Site.Sql($"insert into oDoct_Diag_Templet_Detail (HospitalID,TempletNo,DiagNo,DiagCode,DiagText) values ('1',{no},1,'K1',N'肺炎'),('1',{no},2,'K2',N'支气管炎')");
            try
            {
                using var b = new Browser();
                b.Open("/oDoct/oDoct_Diag_InIclinic.aspx?VisitNo=" + v);
                // Both handles are kept so the test can return to the pane and to the picker after
                // other windows open and close.
                string pane = b.Driver.CurrentWindowHandle;
                b.Find("btnDiagSel").Click();
                b.LastWindow();
                string sel = b.Driver.CurrentWindowHandle;

                // 点模板名称：打开模板明细
                X(b, $"//a[text()='{t}']").Click();
                // Clicking the name opens a third window; `Single` picks the handle that is
                // neither the pane nor the picker.
                b.Until(() => b.Driver.WindowHandles.Count == 3);
                b.Driver.SwitchTo().Window(b.Driver.WindowHandles.Single(h => h != pane && h != sel));
                b.Until(() => b.Driver.PageSource.Contains("支气管炎"));
                // After `Close` the driver has no current window until the switch back to the
                // picker.
                b.Driver.Close();
                b.Driver.SwitchTo().Window(sel);

                // Ticks the checkbox in the row that has a cell equal to the template number.
                X(b, $"//tr[td[text()='{no}']]//input[@type='checkbox']").Click();
                b.Find("btnSelect").Click();
                // The picker closes itself after Select, leaving only the pane window.
                b.Until(() => b.Driver.WindowHandles.Count == 1);
                b.Driver.SwitchTo().Window(pane);
                WaitText(b, "tabDiag", "支气管炎");
                // The two template diagnoses are added after the existing diagnosis 1, as numbers
                // 2 and 3.
                Assert.Equal("1,发热|2,肺炎|3,支气管炎", Col($"select DiagNo,DiagDesc from oDoct_Diag where VisitNo='{v}' order by DiagNo"));
            }
            finally { Site.Sql($"delete from oDoct_Diag_Templet where TempletNo={no} delete from oDoct_Diag_Templet_Detail where TempletNo={no}"); }
        }

        [Fact]
        public void DiagMaintenanceFillsEditsAndSavesADeptTemplet()
        {
            string t = "维" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using var b = new Browser();
            // The query string preloads two detail rows in the form "number,code,text", each
            // followed by "|".
            b.Open("/ClinicBase/ClinicBase_DiagMaintenance.aspx?all_tabData=" + Uri.EscapeDataString("1,I'10,高血压|2,E11,糖尿病|"));
            WaitText(b, "tabDetail", "糖尿病");
            // Removes the first row, so the edited row later saves as number 1 (see 115).
            X(b, "//table[@id='tabDetail']//tr[td[2]='高血压']//img[contains(@onclick,'delRow')]").Click();
            X(b, "//table[@id='tabDetail']//tr[td[2]='糖尿病']//img[@onclick='Edit();']").Click();
            Assert.Equal("E11", b.Find("txtDiagCode").GetAttribute("value"));
            // `SendKeys` appends, so the text becomes 糖尿病（2型）.
            b.Find("txtDiagText").SendKeys("（2型）");
            // The first click writes the edited row back; the second adds the new 哮喘 row.
            b.Find("btnAddDiag").Click();
            b.Find("txtDiagText").SendKeys("哮喘");
            b.Find("txtDiagCode").SendKeys("J45");
            b.Find("btnAddDiag").Click();
            b.Find("txtTempletText").SendKeys(t);
            b.Find("rbtnDept").Click();
            b.Find("btnSaveTemplet").Click();
            Assert.Equal("操作成功！", b.Alert().Trim());
            // The department scope saves Dept 0101 with an empty Doctor, which this lookup relies
            // on.
            string no = Col($"select TempletNo from oDoct_Diag_Templet where TempletText=N'{t}' and Dept='0101' and Doctor=''");
            try { Assert.Equal("1,E11,糖尿病（2型）|2,J45,哮喘", Col($"select DiagNo,DiagCode,DiagText from oDoct_Diag_Templet_Detail where TempletNo={no} order by DiagNo")); }
            finally { Site.Sql($"delete from oDoct_Diag_Templet where TempletNo={no} delete from oDoct_Diag_Templet_Detail where TempletNo={no}"); }
        }

        [Fact]
        public void PreVisitHandsTheDoubleClickedVisitBack()
        {
            // A unique patient ID keeps other tests' visits out of the list.
            string p = "P17" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string cur = Visit(p), done = Visit(p, "6", diags: "1:痛风");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_VisitExtenData.aspx");
            string opener = b.Driver.CurrentWindowHandle;
            // Stubs `SetPreVisit` so the received visit number shows up in the title, then opens
            // the picker from this window so that this window is its opener.
            b.Js($"window.SetPreVisit = function (v) {{ document.title = 'got:' + v; }}; window.open('oDoct_Templet_PreVisit.aspx?PatientID={p}&VisitNo={cur}');");
            b.LastWindow();
            new Actions(b.Driver).DoubleClick(X(b, $"//tr[@visitno='{done}']")).Perform();
            // The picker closes itself after the double-click.
            b.Until(() => b.Driver.WindowHandles.Count == 1);
            b.Driver.SwitchTo().Window(opener);
            Assert.Equal("got:" + done, b.Driver.Title);
        }

        [Fact]
        public void SymptomPageAddsChangesAndDeletesAComplaint()
        {
            string v = Visit();
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_VisitSymptom.aspx?VisitNo={v}&PatientID=P{v}");
            b.Find("txtSerialNo").SendKeys("1");
            b.Find("txtSymptomName").SendKeys("头痛");
            b.Find("txtSymptomDesc").SendKeys("两天");
            b.Find("btnAdd").Click();
            Assert.Equal("添加成功！", b.Alert());
            b.Find("txtSymptomName").Clear();
            b.Find("txtSymptomName").SendKeys("头晕");
            b.Find("btnUpdate").Click();
            Assert.Equal("更新成功！", b.Alert());
            // Serial 1 and the patient ID come from the form, with dept 0101 and operator 1001
            // stored on the row.
            Assert.Equal($"1,P{v},头晕,两天,0101,1001", Col($"select SerialNo,PatientID,SymptomName,SymptomDesc,Dept,Operator from oDoct_VisitSymptom where VisitNo='{v}'"));
            b.Find("btnDelete").Click();
            // This call answers the delete confirmation; the next one reads the result alert.
            b.Alert();
            Assert.Equal("删除成功！", b.Alert());
            // No rows remain, so `Col` yields the empty string.
            Assert.Equal("", Col($"select SerialNo from oDoct_VisitSymptom where VisitNo='{v}'"));
        }

        [Fact]
        public void ExtenDataPageAddsTheFeverRecord()
        {
            string v = Visit();
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_VisitExtenData.aspx?VisitNo={v}&PatientID=P{v}");
            b.Find("txt_TimeStart").SendKeys("2024-03-01 08:30");
            b.Find("txtVisitHeat").SendKeys("38.5");
            b.Find("txtContactDesc").SendKeys("无");
            b.Find("btn_Add").Click();
            Assert.Equal("信息添加成功！", b.Alert());
            // Style 120 cut to 16 characters gives "yyyy-mm-dd hh:mi", which matches the typed
            // start time.
            Assert.Equal($"1,P{v},2024-03-01 08:30,38.5,无,1001",
                Col($"select HospitalID,PatientID,convert(varchar(16),HeatStartDate,120),VisitHeat,ContactDesc,Operator from oDoct_VisitExtenData where VisitNo='{v}'"));
        }

        [Fact]
        public void OutpatientLogPrintsTheQueriedVisitsAndRefillsDoctorsByDept()
        {
            // The 2031 date is the one the query range at 180–182 covers.
            string v = Visit(date: "2031-02-03 10:00", diags: "1:胃炎");
            Site.Sql($"insert into oDoct_VisitSymptom (HospitalID,VisitNo,SerialNo,SymptomName,SymptomDesc) values ('1','{v}',1,N'腹痛',N'一天')");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_VisitSymptom_Print.aspx");
            b.Find("Txt_StartDate").Clear();
            b.Find("Txt_StartDate").SendKeys("2031-02-03");
            b.Find("Txt_StopDate").Clear();
            b.Find("Txt_StopDate").SendKeys("2031-02-03");
            b.Find("btn_Query").Click();
            // Waits until the page variable `xmloDoct_LogInfo` is a string that contains the visit
            // number, which is passed in as `arguments[0]`.
            b.Until(() => (bool)b.Js("return typeof xmloDoct_LogInfo == 'string' && xmloDoct_LogInfo.indexOf(arguments[0]) >= 0;", v));
            // 打印控件的替身交浏览器打印：记下调用
            b.Js("window.print = function () { document.title = 'printed'; };");
            b.Find("btnPrint").Click();
            Assert.Equal("printed", b.Driver.Title);
            Assert.Contains($"王{v}", b.Find("tabLog").Text);
            Assert.Contains("腹痛：一天", b.Find("tabLog").Text);

            // 换科室：医生列表换成该科室的医生（门诊医生站只列本科室，另加一科室来换）
            b.Js("var d = document.getElementById('ddl_Dept'); d.add(new Option('外科门诊', '0102')); d.value = '0102'; d.dispatchEvent(new Event('change'));");
            b.Until(() => b.Find("ddl_Doctor").Text.Contains("李医生"));
            // The doctor list is replaced, not appended to, so the first department's doctor is
            // gone.
            Assert.DoesNotContain("张医生", b.Find("ddl_Doctor").Text);
        }
    }
}
