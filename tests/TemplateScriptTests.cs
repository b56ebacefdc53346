using System;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 医嘱模板、就诊模板的维护页与选择页在浏览器中的脚本（issue 19）
    /// </summary>
    public class TemplateScriptTests
    {
        static int seq = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 20_000_000) * 100 + 50;  // 每次运行各用一段模板号
        static int Key() => Interlocked.Increment(ref seq);

        static object One(string sql) => Site.Sql(sql).Rows[0][0];

        /// <summary>医生 1001 的个人药品模板：一行药品 D{no}（tid）</summary>
        static void DrugTemplet(int no) => Site.Sql(
            $"insert into Doct_Drug_Templet (HospitalID,TempletNo,TempletName,OrderClass,DiagCode,DeptCode,Doctor,ListNo,OutInFlag) values ('1',{no},N'脚本药{no}','A','I10','','1001',1,1);" +
            $"insert into Doct_Drug_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,ItemSet) values ('1',{no},1,1,'A','D{no}',N'药品{no}','0.25g','盒',0.5,'g',N'口服','tid',3,1,N'日',1)");

        static IWebElement X(Browser b, string xpath) => b.Driver.FindElement(By.XPath(xpath));

        [Fact]
        public void DrugTemplateAdminShowsAClickedTemplateAndSavesAChangedLineThenDeletesIt()
        {
            int no = Key(); DrugTemplet(no);
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Drug_Templet_Admin.aspx?entr=0");
            b.Find("TempletName").SendKeys("脚本药" + no);
            b.Find("btnQuery").Click();
            // 点击模板行：主表与明细读入
            X(b, $"//table[@id='GriDViewDrugTemplet']//td[text()='{no}']").Click();
            b.Until(() => b.Find("tabTemplet").Text.Contains("药品" + no));
            Assert.True(b.Find("chkMZ").Selected);

            // 修改：改剂量与频次后重新添加、保存
            X(b, $"//table[@id='GriDViewDrugTemplet']//tr[td[text()='{no}']]//input[contains(@name,'ImgBEdit')]").Click();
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
            Assert.Equal("2|bid|2|D" + no, $"{Convert.ToDecimal(row[0]):0}|{row[1]}|{row[2]}|{row[3]}");

            // 删除：确认后删去
            b.Find("TempletName").Clear();
            b.Find("TempletName").SendKeys("脚本药" + no);
            b.Find("btnQuery").Click();
            X(b, $"//table[@id='GriDViewDrugTemplet']//tr[td[text()='{no}']]//input[contains(@name,'ImgBDel')]").Click();
            Assert.Equal("确定删除此模板？", b.Alert());
            Assert.Equal("删除操作成功！", b.Alert().Trim());
            Assert.Equal(0, Convert.ToInt32(One($"select count(*) from Doct_Drug_Templet where TempletNo={no}")));
        }

        [Fact]
        public void ClinicTemplateAdminAddsPickedItemsAndSavesANewTemplate()
        {
            int no = Key();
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
            b.Find("btnAdd").Click();
            X(b, "//select[@id='DrpHZ']/option[@value='tid']").Click();
            Assert.Equal("3", b.Find("HidFreqCounter").GetAttribute("value"));
            b.Find("btnSave").Click();
            Assert.Equal("添加操作成功！", b.Alert().Trim());
            var row = Site.Sql($"select t.Doctor,t.OutInFlag,d.ItemNo,d.ItemClass,d.ItemCode,d.Unit from Doct_Clinic_Templet t inner join Doct_Clinic_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'脚本诊{no}'").Rows.Cast<System.Data.DataRow>().Single();
            Assert.Equal($"1001|1|1|C|C{no}|次", string.Join("|", row.ItemArray));
        }
        [Fact]
        public void DailyTemplateAdminSavesChangesAndDeletesAndListsAgain()
        {
            string name = "脚本常用" + Key();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_DrugDaily_Templet_Admin.aspx?useflag=0");
            X(b, "//select[@id='DrpClass']/option[@value='A']").Click();
            b.Find("txtTempletName").SendKeys(name);
            b.Js("hid_OrderCode_Drug.value = 'Y1'");  // 药品的选择（自动完成）填入编码
            foreach (var (id, v) in new[] { ("txtDosage", "1"), ("txtDuration", "3"), ("txtItemSet", "1"), ("txtListNo", "1") }) b.Find(id).SendKeys(v);
            X(b, "//select[@id='DrpHZ']/option[@value='tid']").Click();
            b.Find("CheckMZ").Click();
            b.Find("btnSave").Click();
            Assert.Equal("数据：添加操作成功！", b.Alert().Trim());
            Assert.Equal(3, Convert.ToInt32(One($"select FreqCounter from Doct_Drug_Templet_Daily where OrderText=N'{name}' and Doctor='1001'")));

            // 重新列出后点击这一条，改剂量后“修改”
            X(b, $"//table[@id='GriDViewVisitTemplet']//td[text()='{name}']").Click();
            b.Find("txtDosage").SendKeys("2");
            b.Js("hid_OrderCode_Drug.value = 'Y1'");
            X(b, "//select[@id='DrpHZ']/option[@value='bid']").Click();
            b.Find("CheckMZ").Click();
            foreach (var (id, v) in new[] { ("txtDuration", "3"), ("txtItemSet", "1"), ("txtListNo", "1") }) b.Find(id).SendKeys(v);
            b.Find("txtTempletName").SendKeys(name);
            b.Find("btnUpdate").Click();
            Assert.Equal("更新操作成功！", b.Alert().Trim());
            Assert.Equal(2m, Convert.ToDecimal(One($"select Dosage from Doct_Drug_Templet_Daily where OrderText=N'{name}'")));

            // 删除：提示后按使用范围重新列出，不再有它
            X(b, $"//table[@id='GriDViewVisitTemplet']//tr[td[text()='{name}']]//input[contains(@name,'ImageButton6')]").Click();
            Assert.Equal("常用药模板删除成功！", b.Alert());
            b.Until(() => !b.Driver.PageSource.Contains(name));
        }
    }
}
