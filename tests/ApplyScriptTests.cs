/*
 * Drives the apply, consultation, referral and referral-list pages through a headless browser as a
 * logged-in doctor. Each test seeds rows with Site.Sql, then reads the outcome back from the
 * database or the page. Identifiers are built from Key(), so each test's rows can be told apart
 * from those of other runs and tests. After a click, Browser.Alert accepts any dialog it raises
 * and Browser.Until waits for the page to change before the next step, and the tests keep that
 * order. Sql1 reduces each database check to one concatenated value, so one assertion covers
 * several columns.
 */
using System;
using OpenQA.Selenium;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 申请、会诊与转诊页面的脚本：在浏览器中点击，经数据库或页面读回结果
    /// </summary>
    public class ApplyScriptTests
    {
        /// <summary>
        /// Takes the first 8 of the 32 hex digits of a new GUID in "N" format. Tests prefix it with
        /// a letter to form visit numbers and the other keys.
        /// </summary>
        static string Key() => Guid.NewGuid().ToString("N")[..8];

        /// <summary>
        /// Returns the first column of the first row as text, so the query must yield at least one
        /// row. Tests concatenate several columns into that one value.
        /// </summary>
        static string Sql1(string sql) => Site.Sql(sql).Rows[0][0].ToString();

        /// <summary>等到条件成立；页面重新载入之际读不到元素时再等</summary>

        /// <summary>点击 id 为 id 的下拉框中值为 value 的选项（触发 onchange）</summary>
        static void Pick(Browser b, string id, string value) => b.Driver.FindElement(By.CssSelector($"#{id} option[value='{value}']")).Click();

        /// <summary>表格中含文字 text 的行里值为 button 的按钮</summary>
        static IWebElement RowButton(Browser b, string text, string button) =>
            b.Driver.FindElement(By.XPath($"//tr[td[contains(.,'{text}')]]//input[@value='{button}']"));

        /// <summary>
        /// Seeds one lab, one exam and one surgery request for a fresh visit. It then deletes the
        /// lab request, cancels the exam request and deletes the surgery request, each through the
        /// button of its own row.
        /// </summary>
        [Fact]
        public void ApplyPageDeletesAndCancelsTheRequestsOfItsRows()
        {
            string v = "A" + Key();
            // The exam row is seeded with ResultFlag 1 and BillFlag '1', and the test cancels it
            // instead of deleting it. The lab and surgery rows start at flag 0.
            Site.Sql($"insert into Lis_Apply (HospitalID,LisNo,VisitNo,PatientID,AdmissionID,LisItem,ReqDoctor,ReqDate,ResultFlag,BillFlag) values ('1','L{v}','{v}','P{v}',0,N'血常规','1001',getdate(),0,'0') "
                + $"insert into Exam_Apply (HospitalID,ExamNo,VisitNo,PatientID,AdmissionID,ExamItem,ReqDoctor,ReqDate,ResultFlag,BillFlag) values ('1','E{v}','{v}','P{v}',0,N'胸片','1001',getdate(),1,'1') "
                + $"insert into Operation_Apply (HospitalID,ApplyID,VisitNo,PatientID,AdmissionID,OperationName,ReqDoctor,ReqDate,ApplyStatus) values ('1','O{v}','{v}','P{v}',0,N'阑尾切除','1001',getdate(),0)");
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_Apply.aspx?VisitNo={v}&PatientID=P{v}");
            RowButton(b, "L" + v, "删除").Click();
            // The row button raises a dialog that must be accepted before the page changes. The
            // browser leaves unhandled dialogs open, so without this step the wait below would
            // time out.
            b.Alert();
            // Waits on the page source rather than on an element, because the deleted row no
            // longer exists.
            b.Until(() => !b.Driver.PageSource.Contains("L" + v));
            RowButton(b, "E" + v, "撤销").Click();
            b.Alert();
            b.Until(() => b.Driver.PageSource.Contains("作废"));
            RowButton(b, "O" + v, "删除").Click();
            b.Alert();
            b.Until(() => !b.Driver.PageSource.Contains("O" + v));
            // The expected value is the number of lab rows left (0), the exam ResultFlag after
            // cancelling (9, shown on the page as void) and the number of surgery rows left (0).
            Assert.Equal("0|9|0", Sql1($"select concat((select count(*) from Lis_Apply where VisitNo='{v}'),'|',(select ResultFlag from Exam_Apply where VisitNo='{v}'),'|',(select count(*) from Operation_Apply where VisitNo='{v}'))"));
        }

        /// <summary>
        /// Seeds a visit, plus a clinic department with one doctor of title grade 3. It requests a
        /// consultation from that doctor, changes the request, deletes it, and then transfers the
        /// patient out.
        /// </summary>
        [Fact]
        public void ConsultationIsRequestedChangedDeletedAndThePatientTransferredOut()
        {
            string k = Key(), v = "V" + k;
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Doctor,Dept,RegistStatus) values ('1','{v}','P{k}',N'病人{k}','1001','0101','2') "
                + $"insert into G_B_Dept (HospitalID,DeptID,DeptName,ClinicFlag,OutInFlag) values ('1','C{k}',N'会诊科{k}','1',2) "
                + $"insert into G_B_Worker (HospitalID,WorkerID,Name,DeptID,DeptIDServe,TitleGrade,job) values ('1','W{k}',N'会诊医{k}','C{k}','C{k}','3','ys')");
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_ConsulApplication.aspx?VisitNo={v}&PatientID=P{k}");
            // Department, title and doctor are picked in that order, and each Pick fires the
            // list's change event. The driver's implicit wait lets the next Pick wait up to 5
            // seconds for an option that appears only after the previous change.
            Pick(b, "ddlRequiredDept", "C" + k);
            Pick(b, "ddlRequiredTitle", "3");
            Pick(b, "ddlRequiredDoctor", "W" + k);
            b.Find("txtMemo").SendKeys("请会诊");
            b.Find("btnSubmit").Click();
            // The success text is compared exactly, leading space included.
            Assert.Equal(" 操作成功！", b.Alert());
            b.Until(() => b.Find("tbConsultation").Text.Contains("会诊医" + k));

            // 修改：载入该申请，改备注再提交，替换原申请
            RowButton(b, "会诊科" + k, "修改").Click();
            // Opening the request for change refills the form, so the doctor list shows the
            // requested doctor again.
            Assert.Equal("W" + k, b.Find("ddlRequiredDoctor").GetAttribute("value"));
            // SendKeys appends to the memo loaded from the request. The stored memo therefore
            // becomes the first memo followed by this text, as the query below expects.
            b.Find("txtMemo").SendKeys("，加急");
            b.Find("btnSubmit").Click();
            b.Alert();
            // An emptied memo shows that the submit has finished and the form was reset.
            b.Until(() => b.Find("txtMemo").GetAttribute("value") == "");
            // A count of 1 shows the change replaced the request instead of adding a second one.
            // max() just reads that single row's values.
            Assert.Equal($"1:W{k}:请会诊，加急", Sql1($"select concat(count(*),':',max(RequiredDoctor),':',max(Memo)) from oDoct_Consultation where VisitNo='{v}'"));

            RowButton(b, "会诊科" + k, "删除").Click();
            b.Alert();
            b.Until(() => !b.Find("tbConsultation").Text.Contains("会诊医" + k));
            Assert.Equal("0", Sql1($"select count(*) from oDoct_Consultation where VisitNo='{v}'"));

            b.Find("btnTransfer").Click();
            // Transferring out raises two dialogs: the first is accepted unread, and the second
            // must report success.
            b.Alert();
            Assert.Equal(" 操作成功！", b.Alert());
            // The transfer record takes the patient, department 0101 and doctor 1001 that were
            // seeded into Regist_Visit for this visit.
            Assert.Equal($"P{k}:0101:1001", Sql1($"select concat(PatientID,':',RegistDept,':',RegistDoctor) from oDoct_Transfer where VisitNo='{v}'"));
        }

        /// <summary>
        /// Seeds an open consultation addressed to doctor 1002, plus a record file that 1002 has
        /// checked out (UsedState 1, CheckoutID '1002'). The consulted doctor agrees, is told about
        /// that file first, and then the reply is stored.
        /// </summary>
        [Fact]
        public void ConsultedDoctorRepliesAfterBeingRemindedOfHisCheckedOutRecords()
        {
            string k = Key(), v = "V" + k;
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Doctor,Dept,RegistStatus) values ('1','{v}','P{k}',N'病人{k}','1001','0101','2') "
                + $"insert into oDoct_Consultation (HospitalID,VisitNo,SerialNo,RequiredDept,RequiredTitle,RequiredDoctor,ApplyDate,ApplyDoctor,ConsultFlag) values ('1','{v}',1,'0102','3','1002',getdate(),'1001','0') "
                + $"insert into MR_File_Index (HospitalID,SerialNo,MRKey1,MrClass,VisitNo,AdmissionID,UsedState,CheckoutID) values ('1',{new Random().Next(100000000, 2000000000)},'K{k}',2,'{v}',0,1,'1002')");
            // Logs in with the second account. The final assertion expects ConsultDoctor 1002, the
            // doctor that both the request and the checked-out file name.
            using var b = new Browser("doctor2");
            b.Open($"/oDoct/oDoct_ConsulOperate.aspx?VisitNo={v}");
            b.Find("rbtnAgree").Click();
            b.Find("txtMemo").SendKeys("同意会诊" + k);
            b.Find("btn_Change").Click();
            // The first dialog must mention the checked-out record's key K+k. Only after it is
            // accepted does the success dialog come.
            Assert.Contains("K" + k, b.Alert());
            Assert.Equal(" 操作成功！", b.Alert());
            b.Until(() => b.Find("tbConsultation").Text.Contains("已会诊"));
            Assert.Equal($"1:1:1002:同意会诊{k}", Sql1($"select concat(ConsultFlag,':',ConsultRspFlag,':',ConsultDoctor,':',Memo) from oDoct_Consultation where VisitNo='{v}'"));
        }

        /// <summary>
        /// Seeds a referral visit with its transfer record and a second patient Q+k who has a
        /// nation and an address. It edits the referral from the referral search and checks that a
        /// visit already seen refuses edits. It also checks that the entrance page's referral form
        /// fills in the address.
        /// </summary>
        [Fact]
        public void ReferralOpenedToEditShowsItsFieldsSavesThemAndIsRefusedOnceSeen()
        {
            // url opens the referral form for this visit directly. It is reused once the visit has
            // been marked as seen.
            string k = Key(), v = "F" + k, url = $"/oDoct/oDoct_ReferralRegistration.aspx?do=RegistReferSearch&VisitNo={v}";
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,RegistID,RegistStatus,NationName,Address) values ('1','{v}','P{k}',N'病人{k}',N'女','40',N'医保','R{k}','1',N'汉族',N'旧址') "
                + $"insert into oDoct_Transfer (HospitalID,VisitNo,PatientID,TransferHospital,TransferDoctor,TransferDate,TransferAim,DiagDesc,RegistDept,RegistDoctor,ReceiveDate,ReceiveFlag) "
                + $"values ('1','{v}','P{k}',N'转出院{k}',N'赵医生','2026-11-01',N'会诊',N'高血压','0101','1001','2026-11-02','1') "
                + $"insert into Pat_Master_Info (HospitalID,PatientID,Name,Nation) values ('1','Q{k}',N'病人{k}',N'回族') insert into Pat_Extension_Info (PatientID,Address) values ('Q{k}',N'长江路{k}')");
            using var b = new Browser();
            // 转诊查询：按就诊号查出，列表中的“修改”打开转诊登记
            b.Open("/oDoct/oDoct_ReferRegistSearcht.aspx");
            b.Find("txt_VisitNo").SendKeys(v);
            // The search button posts back, so Reload waits for the new page instead of finding
            // the old text box.
            b.Reload(b.Find("btn_Fresh").Click);
            // Results are listed inside the frmList frame. The driver must switch into it to find
            // the row, then back out to read the form.
            b.Driver.SwitchTo().Frame("frmList");
            // Matches the row that has a cell whose text equals the visit number exactly.
            b.Driver.FindElement(By.XPath($"//table[@id='sgv1']//tr[td='{v}']//a[text()='修改']")).Click();
            b.Driver.SwitchTo().DefaultContent();
            b.Until(() => b.Find("txt_TransferHospital").GetAttribute("value") == "转出院" + k);
            // Name and fee type come from the seeded Regist_Visit row.
            Assert.Equal(("病人" + k, "医保", "张医生"), (b.Find("txt_Name").GetAttribute("value"), b.Find("drop_FeeType").GetAttribute("value"), b.Find("txt_ReceiveDoctor").GetAttribute("value")));

            // 输入病人ID：带出民族与住址
            b.Find("txt_PatientID").Clear();
            // Tab moves focus out of the box, which brings in the nation and address of patient
            // Q+k.
            b.Find("txt_PatientID").SendKeys("Q" + k + Keys.Tab);
            b.Until(() => b.Find("txt_Address").GetAttribute("value") == "长江路" + k);
            b.Find("btnConfrim").Click();
            Assert.Equal("修改成功", b.Alert().Trim());
            // Saving returns to the referral search, recognised by its frmList frame. FindElements
            // waits up to the implicit 5 seconds for that frame.
            b.Until(() => b.Driver.FindElements(By.Id("frmList")).Count == 1);   // 回到转诊查询
            // The visit now carries patient Q+k with that patient's nation and address. Name,
            // transfer hospital and diagnosis keep their seeded values.
            Assert.Equal($"Q{k}:回族:长江路{k}:病人{k}:转出院{k}:高血压", Sql1($"select concat(v.PatientID,':',v.NationName,':',v.Address,':',v.PatientName,':',t.TransferHospital,':',t.DiagDesc) from Regist_Visit v inner join oDoct_Transfer t on t.VisitNo=v.VisitNo where v.VisitNo='{v}'"));

            // 病人已就诊：不再保存
            Site.Sql($"update Regist_Visit set RegistStatus='6' where VisitNo='{v}'");
            b.Open(url);
            b.Until(() => b.Find("txt_Name").GetAttribute("value") == "病人" + k);
            // SendKeys appends a character to the loaded name, so a saved name would differ from
            // the seeded one checked below.
            b.Find("txt_Name").SendKeys("改");
            b.Find("btnConfrim").Click();
            Assert.Contains("已就诊", b.Alert());
            // hid_flag reads false after the refused save.
            Assert.Equal("false", b.Find("hid_flag").GetAttribute("value"));
            Assert.Equal("病人" + k, Sql1($"select PatientName from Regist_Visit where VisitNo='{v}'"));

            // 从接诊入口的转诊登记进入（Server.Transfer）：页面也带 AjaxPro 脚本，输入病人ID带出住址
            b.Open("/oDoct/oDoct_Entrance.aspx?EntranceFlag=5");
            // The display button posts back, and Reload waits until the form it leads to has
            // finished loading.
            b.Reload(b.Find("btn_Disp").Click);
            b.Find("txt_PatientID").SendKeys("Q" + k + Keys.Tab);
            b.Until(() => b.Find("txt_Address").GetAttribute("value") == "长江路" + k);
        }

        /// <summary>
        /// Opens the referral list before seeding a received transfer, so the new row can only
        /// appear through the refresh button.
        /// </summary>
        [Fact]
        public void ReferralListIsRefreshedByScript()
        {
            string k = Key(), v = "0" + k;
            using var b = new Browser();
            b.Open("/oDoct/oDoct_ReferRegist_List.aspx");
            Site.Sql($"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,RegistStatus) values ('1','{v}','P{k}',N'病人{k}','1') "
                + $"insert into oDoct_Transfer (HospitalID,VisitNo,PatientID,TransferHospital,TransferDate,RegistDept,RegistDoctor,ReceiveDate,ReceiveFlag) values ('1','{v}','P{k}',N'刷新院{k}','2026-11-01','0101','1001','2026-11-02','1')");
            b.Find("btnRefresh").Click();
            // There is no explicit wait here: FindElement's implicit wait polls up to 5 seconds
            // for the row that the refresh adds.
            var row = b.Driver.FindElement(By.XPath($"//table[@id='sgv1']//tr[td='{v}']"));
            // Runs of whitespace in the row text are collapsed to single spaces before comparing.
            // The expected text gives name, visit, hospital, transfer date, department, doctor,
            // receive date and the received flag as text.
            Assert.Equal($"病人{k} {v} 刷新院{k} 2026-11-01 0101 1001 2026-11-02 已接收", System.Text.RegularExpressions.Regex.Replace(row.Text, "\\s+", " ").Trim());
        }
    }
}
