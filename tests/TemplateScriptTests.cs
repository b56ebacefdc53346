/*
 * Drives the template maintenance pages and template pickers in a real browser, checking both the
 * page state and the rows written to the database. Seed helpers insert templates, daily drugs and
 * prices keyed by numbers from Key. OpenPicker and Choose fake a calling window on a blank page,
 * so a picker's hand-back to window.opener can be captured and read back as one '~'-joined string.
 * Tests in the "Templates" collection run one at a time, so they do not race each other on shared
 * template numbering.
 */
using System;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 医嘱模板、就诊模板的维护页与选择页在浏览器中的脚本；与 TemplateTests 同一集合，不并行（常用药的序号取现有最大号加一）
    /// </summary>
    [Collection("Templates")]
    public class TemplateScriptTests
    {
        /// <summary>
        /// The base moves with the Unix time: for example 1,700,000,123 s gives 123 after the
        /// modulus, so the first Key() returns 12351. The largest base, 1,999,999,950, still fits
        /// in an int.
        /// </summary>
        static int seq = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 20_000_000) * 100 + 50;  // 每次运行各用一段模板号
        /// <summary>
        /// Interlocked keeps numbers unique even if tests of this class run on several threads.
        /// </summary>
        static int Key() => Interlocked.Increment(ref seq);

        /// <summary>
        /// Returns the first column of the first row, for count and single-value queries.
        /// </summary>
        static object One(string sql) => Site.Sql(sql).Rows[0][0];

        /// <summary>医生 1001 的个人药品模板：一行药品 D{no}（tid）</summary>
        static void DrugTemplet(int no) => Site.Sql(
            $"insert into Doct_Drug_Templet (HospitalID,TempletNo,TempletName,OrderClass,DiagCode,DeptCode,Doctor,ListNo,OutInFlag) values ('1',{no},N'脚本药{no}','A','I10','','1001',1,1);" +
            $"insert into Doct_Drug_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet) values ('1',{no},1,1,'A','D{no}',N'药品{no}','0.25g','盒',0.5,'g',N'口服','tid',3,1,N'日',1)");

        static IWebElement X(Browser b, string xpath) => b.Driver.FindElement(By.XPath(xpath));

        /// <summary>常用药模板一条：药品 Y{no}，bid，单价 4</summary>
        static void DailyTemplet(int no) => Site.Sql(
            "insert into Doct_Drug_Templet_Daily (HospitalID,ItemNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet,DeptCode,Doctor,ListNo,OutInFlag,PhoneticCode) " +
            $"values ('1',{no},'A','Y{no}',N'常用药{no}','10mg','片',1,'mg',N'口服',3,N'日','bid',2,1,N'日',1,NULL,'1001',1,1,'CY{no}');" +
            $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','Y{no}',N'常用药{no}','10mg','片',4)");

        /// <summary>从网站的一页以 window.open 打开选择页（其 opener 有函数 fn，收下交回的值）；search 在选择页上查出要选的行</summary>
        static void OpenPicker(Browser b, string fn, string url, Action search = null)
        {
            // The blank page acts as the opener. The callback is defined there before window.open,
            // so it already exists when the picker calls back.
            b.Open("/OtherPage/black.htm");
            // The defined function stores every argument joined by '~' in window.got. Choose reads
            // that variable once the picker closes.
            b.Js($"window.{fn} = function () {{ window.got = [].slice.call(arguments).join('~'); }}; window.open('{url}', 'pick');");
            b.LastWindow();
            // The search runs inside Reload so that the picker's result list is rendered before
            // any row is sought.
            if (search != null) b.Reload(search);
        }

        /// <summary>双击选择页上的一行，等它关闭，回到 opener 读它收到的值</summary>
        static string Choose(Browser b, string rowXpath)
        {
            // Takes the first window handle as the opener. This holds because OpenPicker starts
            // each browser on the blank page.
            string opener = b.Driver.WindowHandles.First(), picker = b.Driver.CurrentWindowHandle;
            new OpenQA.Selenium.Interactions.Actions(b.Driver).DoubleClick(X(b, rowXpath)).Perform();
            // The picker is expected to close itself after handing back its value. The test waits
            // for that before switching windows.
            b.Until(() => !b.Driver.WindowHandles.Contains(picker));
            b.Driver.SwitchTo().Window(opener);
            return (string)b.Js("return window.got");
        }

        [Fact]
        public void DrugTemplateAdminShowsAClickedTemplateAndSavesAChangedLineThenDeletesIt()
        {
            int no = Key(); DrugTemplet(no);
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Drug_Templet_Admin.aspx?entr=0");
            b.Find("TempletName").SendKeys("脚本药" + no);
            b.Reload(b.Find("btnQuery").Click);
            // 点击模板行：主表与明细读入
            X(b, $"//table[@id='GriDViewDrugTemplet']//td[text()='{no}']").Click();
            b.Until(() => b.Find("tabTemplet").Text.Contains("药品" + no));
            // The seeded OutInFlag 1 is expected to appear as chkMZ checked.
            Assert.True(b.Find("chkMZ").Selected);

            // 修改：改剂量与频次后重新添加、保存
            X(b, $"//table[@id='GriDViewDrugTemplet']//tr[td[text()='{no}']]//input[contains(@name,'ImgBEdit')]").Click();
            // The edit button is taken as done once the hidden mode field reads "Update".
            b.Until(() => b.Find("hid_AddOrUpdate").GetAttribute("value") == "Update");
            X(b, "//table[@id='tabTemplet']//img[@onclick='Edit()']").Click();
            Assert.Equal("药品" + no, b.Find("txtYZContent").GetAttribute("value"));
            b.Find("txtStartLian").Clear();
            b.Find("txtStartLian").SendKeys("2");
            X(b, "//select[@id='DrpHZ']/option[@value='bid']").Click();
            b.Find("btnAdd").Click();
            b.Find("btnSave").Click();
            Assert.Equal("更新操作成功！", b.Alert().Trim());
            var row = Site.Sql($"select Dosage,Frequecy,FreqCounter,OrderCode from Doct_Drug_Templet_Detail where TempletNo={no} and HospitalID='1'").Rows.Cast<System.Data.DataRow>().Single();
            // Formatting Dosage with "0" removes trailing decimals, so 2.0000 compares as 2. The
            // order code must still be D{no}, so the line was updated and not replaced by another
            // drug.
            Assert.Equal("2|bid|2|D" + no, $"{Convert.ToDecimal(row[0]):0}|{row[1]}|{row[2]}|{row[3]}");

            // 删除：确认后删去
            b.Find("TempletName").Clear();
            b.Find("TempletName").SendKeys("脚本药" + no);
            b.Reload(b.Find("btnQuery").Click);
            X(b, $"//table[@id='GriDViewDrugTemplet']//tr[td[text()='{no}']]//input[contains(@name,'ImgBDel')]").Click();
            // The first Alert is the delete confirmation and the second is the success message
            // after it.
            Assert.Equal("确定删除此模板？", b.Alert());
            Assert.Equal("删除操作成功！", b.Alert().Trim());
            Assert.Equal(0, Convert.ToInt32(One($"select count(*) from Doct_Drug_Templet where TempletNo={no}")));
        }

        [Fact]
        public void ClinicTemplateAdminAddsPickedItemsAndSavesANewTemplate()
        {
            int no = Key();
            // Two extra rows: another doctor's (1002) personal template whose name extends the
            // test's name, and a hospital-wide one with an empty Doctor. Key() inside the string
            // gives the second row its own number.
            Site.Sql($"insert into Doct_Clinic_Templet (HospitalID,TempletNo,TempletName,ItemClass,DeptCode,Doctor) values ('1',{no},N'脚本诊{no}李','C','','1002'),('1',{Key()},N'全院诊{no}','C','','')");  // 别的医生的个人模板，全院模板
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Clinic_Templet_Admin.aspx?entr=0");
            b.Find("txtTempletName").SendKeys("脚本诊" + no);
            X(b, "//select[@id='DrpClass']/option[@value='C']").Click();
            b.Find("chkMZ").Click();
            // 项目选择页交回的项目（hidItemCode 等），添加后改一次再添加
            b.Js($"hidItemCode.value = 'C{no}'; hidItemName.value = '检查{no}'; hid_Unit.value = '次'");
            X(b, "//select[@id='DrpSubClass']/option[@value='C']").Click();
            b.Find("btnAdd").Click();
            X(b, "//table[@id='tabTemplet']//img[@onclick='Edit()']").Click();
            Assert.Equal("C" + no, b.Find("hidItemCode").GetAttribute("value"));
            // Adding again after Edit() must replace the line, not append one. The Single() on the
            // joined query below requires exactly one detail row.
            b.Find("btnAdd").Click();
            X(b, "//select[@id='DrpHZ']/option[@value='tid']").Click();
            // Choosing tid must fill the hidden frequency counter with 3.
            Assert.Equal("3", b.Find("HidFreqCounter").GetAttribute("value"));
            b.Reload(() => { b.Find("btnSave").Click(); Assert.Equal("添加操作成功！", b.Alert().Trim()); });
            var row = Site.Sql($"select t.Doctor,t.OutInFlag,d.ItemNo,d.ItemClass,d.ItemCode,d.Unit from Doct_Clinic_Templet t inner join Doct_Clinic_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'脚本诊{no}'").Rows.Cast<System.Data.DataRow>().Single();
            // The saved template belongs to the logged-in doctor 1001, has OutInFlag 1 because
            // chkMZ was clicked, and has exactly one detail item.
            Assert.Equal($"1001|1|1|C|C{no}|次", string.Join("|", row.ItemArray));

            // 列出本人的与全院的，不列别的医生的个人模板；按名称查询，点“修改”读入，改名保存
            string list = b.Find("GriDViewClinicTemplet").Text;
            // "脚本诊{no}" is a prefix of the other doctor's name, so the third check is what proves
            // that template was left out.
            Assert.True(list.Contains($"脚本诊{no}") && list.Contains($"全院诊{no}") && !list.Contains($"脚本诊{no}李"), list);
            b.Find("txtTempletName").SendKeys("脚本诊" + no);
            b.Reload(b.Find("btnQuery").Click);
            // The name query narrows the list to the test's own template, dropping the
            // hospital-wide one.
            Assert.DoesNotContain($"全院诊{no}", b.Find("GriDViewClinicTemplet").Text);
            X(b, $"//table[@id='GriDViewClinicTemplet']//tr[td[text()='脚本诊{no}']]/td[text()='修改']").Click();
            b.Until(() => b.Find("tabTemplet").Text.Contains("C" + no));
            b.Find("txtTempletName").SendKeys("改");
            b.Reload(() => { b.Find("btnSave").Click(); Assert.Equal("更新操作成功！", b.Alert().Trim()); });
            // 重新列出的改后模板：删除后再列出，不再有它
            X(b, $"//table[@id='GriDViewClinicTemplet']//tr[td[text()='脚本诊{no}改']]//input[contains(@name,'ImgBDel')]").Click();
            Assert.Equal("确定删除此模板？", b.Alert());
            Assert.Equal("删除操作成功！", b.Alert().Trim());
            b.Until(() => !b.Driver.PageSource.Contains($">脚本诊{no}改<"));
            // The LIKE also covers the renamed "…改" template. Restricting to doctor 1001 leaves
            // the other doctor's row out of the count.
            Assert.Equal(0, Convert.ToInt32(One($"select count(*) from Doct_Clinic_Templet where TempletName like N'脚本诊{no}%' and Doctor='1001'")));
        }
        [Fact]
        public void DailyTemplateAdminSavesChangesAndDeletesAndListsAgain()
        {
            string name = "脚本常用" + Key();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_DrugDaily_Templet_Admin.aspx?useflag=0");
            X(b, "//select[@id='DrpClass']/option[@value='A']").Click();
            b.Find("txtTempletName").SendKeys(name);
            // Sets the drug code directly, as choosing a drug in the autocomplete would.
            b.Js("hid_OrderCode_Drug.value = 'Y1'");  // 药品的选择（自动完成）填入编码
            foreach (var (id, v) in new[] { ("txtDosage", "1"), ("txtDuration", "3"), ("txtItemSet", "1"), ("txtListNo", "1") }) b.Find(id).SendKeys(v);
            X(b, "//select[@id='DrpHZ']/option[@value='tid']").Click();
            b.Find("CheckMZ").Click();
            b.Find("radAll").Click();
            b.Find("btnSave").Click();
            Assert.Equal("数据：添加操作成功！", b.Alert().Trim());
            // 全院模板：科室、医生存为 NULL（用药模板选择页的“全院”按此查）
            Assert.Equal(3, Convert.ToInt32(One($"select FreqCounter from Doct_Drug_Templet_Daily where OrderText=N'{name}' and Doctor is null and DeptCode is null")));

            // 保存后页面重新列出：按药品查出这一条（列表按序号分页）
            void Query()
            {
                // Waiting until the hidden drug code is empty is taken as the sign that the
                // post-save page has been rendered. Otherwise the value set next could be wiped.
                b.Until(() => b.Find("hid_OrderCode_Drug").GetAttribute("value") == "");
                b.Js("hid_OrderCode_Drug.value = 'Y1'");
                b.Reload(b.Find("btnQuery").Click);
            }
            // 点击这一条，改剂量后“修改”
            Query();
            X(b, $"//table[@id='GriDViewVisitTemplet']//td[text()='{name}']").Click();
            b.Find("txtDosage").SendKeys("2");
            // The drug code is set again before updating, in case the row click did not restore
            // it.
            b.Js("hid_OrderCode_Drug.value = 'Y1'");
            X(b, "//select[@id='DrpHZ']/option[@value='bid']").Click();
            b.Find("CheckMZ").Click();
            foreach (var (id, v) in new[] { ("txtDuration", "3"), ("txtItemSet", "1"), ("txtListNo", "1") }) b.Find(id).SendKeys(v);
            b.Find("txtTempletName").SendKeys(name);
            b.Find("btnUpdate").Click();
            Assert.Equal("更新操作成功！", b.Alert().Trim());
            // Dosage 2 in the database shows the update reached the same row, found by its
            // OrderText.
            Assert.Equal(2m, Convert.ToDecimal(One($"select Dosage from Doct_Drug_Templet_Daily where OrderText=N'{name}'")));

            // 删除：提示后按使用范围重新列出，不再有它
            Query();
            // The delete button of a row is matched by "ImageButton6" in its name.
            X(b, $"//table[@id='GriDViewVisitTemplet']//tr[td[text()='{name}']]//input[contains(@name,'ImageButton6')]").Click();
            Assert.Equal("常用药模板删除成功！", b.Alert());
            b.Until(() => !b.Driver.PageSource.Contains(name));
        }

        [Fact]
        public void DrugTemplatePickerOpensTheDetailAndHandsBackDetailAndFee()
        {
            int no = Key(); DrugTemplet(no);
            Site.Sql($"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','D{no}',N'药品{no}','0.25g','盒',2.5)");
            using var b = new Browser();
            OpenPicker(b, "SetTempletDetail", "/oDoct/oDoct_Drug_Template.aspx?FeeType=" + Uri.EscapeDataString("自费"), () => { b.Js($"h_TempNo.value = '{no}'"); b.Find("lb_Search").Click(); });
            var picker = b.Driver.CurrentWindowHandle;
            X(b, $"//tr[@templetno='{no}']/td[3]").Click();
            // Clicking the third cell opens a detail window, so three windows are open: opener,
            // picker and detail.
            b.Until(() => b.Driver.WindowHandles.Count == 3);
            b.Driver.SwitchTo().Window(b.Driver.WindowHandles.Last());
            b.Until(() => b.Driver.PageSource.Contains("药品" + no));
            b.Driver.SwitchTo().Window(picker);
            string got = Choose(b, $"//tr[@templetno='{no}']/td[1]");
            // The handed-back value has the detail part before '@' and the fee part after it. The
            // fee part carries class, code, name, spec, unit and the 2.5 price from Price_List.
            Assert.Contains("药品" + no, got.Split('@')[0]);
            Assert.Contains($",A,D{no},药品{no},0.25g,盒,2.5,", got.Split('@')[1]);
            // The last '~'-separated argument is expected to be "1".
            Assert.EndsWith("~1", got);
        }

        [Fact]
        public void DailyTemplatePickerHandsBackTheChosenDrugsFee()
        {
            int no = Key(); DailyTemplet(no);
            using var b = new Browser();
            OpenPicker(b, "SetDailyTempletFee", "/oDoct/oDoct_Drug_DailyTemplete.aspx?FeeType=" + Uri.EscapeDataString("自费"), () => { b.Js($"h_TempNo.value = '{no}'"); b.Find("lb_Search").Click(); });
            string got = Choose(b, $"//tr[@itemno='{no}']/td[1]");
            Assert.Contains($",A,Y{no},常用药{no},10mg,片,4,", got);
            // The item number arrives as its own argument, between separators.
            Assert.Contains("~" + no + "~", got);   // 其后是该行的剂量、用法、频次
        }

        [Fact]
        public void OrderTemplatePickerHandsBackTheTemplateNumberAndKind()
        {
            int no = Key(); DrugTemplet(no);
            // Sets a phonetic code so the picker's search can find this template by "PS"+no.
            Site.Sql($"update Doct_Drug_Templet set PhoneticCode='PS{no}' where TempletNo={no}");
            using var b = new Browser();
            OpenPicker(b, "SetOrderTemplet", "/oDoct/oDoct_OrderTemplateSel.aspx?Flag=1", () =>
            {
                b.Js("h_Flag.value = '1'");
                b.Find("txt_DrugName").SendKeys("PS" + no);
                b.Find("ck_Condition_0").Click();
                b.Find("btn_Search").Click();
            });
            // The picker hands back the template number and "1", joined by OpenPicker's '~'.
            Assert.Equal(no + "~1", Choose(b, $"//table[@id='TempGridView']//td[text()='{no}']"));
        }

        [Fact]
        public void DailyDrugPickerHandsBackTheDoubleClickedDrug()
        {
            int no = Key(); DailyTemplet(no);
            using var b = new Browser();
            OpenPicker(b, "SetDailyDrug", "/oDoct/oDoct_OrderDrugTempsSel.aspx?Flag=1", () =>
            {
                b.Js("h_Flag.value = '1'");
                b.Find("txt_DrugName").SendKeys("CY" + no);
                b.Find("ck_Condition_0").Click();
                b.Find("btn_Search").Click();
            });
            // Returns the daily row's fields joined by commas. The dosage shows four decimals
            // (1.0000), as read from the database.
            Assert.Equal($"{no},A,Y{no},常用药{no},1.0000,mg,口服,bid,2,1,日,1", Choose(b, $"//table[@id='DrugTempGridView']//td[text()='{no}']"));
        }

        [Fact]
        public void SavingTheOpenersOrdersAsATemplateTakesSpecAndUnitFromTheVisit()
        {
            int no = Key(); string visit = "TS" + no;
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderClass,OrderCode) values ('1','{visit}',1,1,'A','D{no}');" +
                     $"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PriceClass,PriceCode,PriceSpec,Unit) values ('1','{visit}',1,1,1,'A','D{no}','10mg',N'片')");
            using var b = new Browser();
            b.Open("/OtherPage/black.htm");
            // The opener supplies TempletOrders, whose order lacks Specification and Unit. The
            // saved detail must take "10mg" and "片" from the visit's fee line seeded above.
            b.Js($"window.TempletOrders = function (f) {{ return {{ VisitNo: '{visit}', Orders: [{{ OrderNo: 1, OrderSubNo: 1, OrderClass: 'A', OrderCode: 'D{no}', OrderText: '药品{no}', Dosage: 0.5, DosageUnit: 'g', " +
                 "Administration: '口服', Duration: 3, DurationUnit: '日', Frequecy: 'tid', FreqCounter: 3, FreqInterval: 1, FreqIntervalUnit: '日', ItemSet: 1 }] }; };" +
                 "window.open('/oDoct/oDoct_Templete_Add.aspx?EntrFlag=1', 'add');");
            b.LastWindow();
            b.Find("txt_TempName").SendKeys("存脚本" + no);
            b.Find("ck_Condition_1").Click();
            b.Find("btnSave").Click();
            Assert.Equal("模板保存成功！", b.Alert());
            var row = Site.Sql($"select t.DeptCode,t.Doctor,t.OrderClass,d.OrderText,d.Specification,d.Unit,d.Frequecy from Doct_Drug_Templet t inner join Doct_Drug_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'存脚本{no}'").Rows.Cast<System.Data.DataRow>().Single();
            // Checking ck_Condition_1 saves the template with DeptCode 0101 and a blank Doctor.
            // string.Join renders a null Doctor as empty too.
            Assert.Equal($"0101||A|药品{no}|10mg|片|tid", string.Join("|", row.ItemArray));
        }
    }
}
