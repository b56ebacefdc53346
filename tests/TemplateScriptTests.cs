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
    }
}
