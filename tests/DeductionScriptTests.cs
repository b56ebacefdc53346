/*
 * Drives the fee-affirm, prepay-deduction and refund pages in a real browser through Selenium, to
 * test their client scripts. The scripts cover total filling, alerts, frame lists, pop-up windows
 * and refund recalculation. Each test builds its own patient and recipes with `Make`, works
 * through the `Browser` wrapper, and switches into the `fraDetail` frame where the lists are
 * rendered. Some tests change the database between clicks to show how a script reacts to state
 * that changed after the page loaded. Balances and deduction rows are read back with SQL to
 * confirm what the server did.
 */
using System;
using System.Linq;
using OpenQA.Selenium;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 预交金扣款、费用确认与退费页面的脚本，在浏览器中
    /// </summary>
    public class DeductionScriptTests
    {
        /// <summary>
        /// 造数：病人 PatientID（卡 CardNo，预交金 100），今天已就诊的就诊 VisitNo；医生 1001 开的药品处方 DrugRecipeNo（2×3.00、1×4.00，有医嘱，已扣费 DeductionNo 10.00），
        /// 处方 UndeductedRecipeNo（1×20.00，未扣费）
        /// </summary>
        record Case(string PatientID, string CardNo, string VisitNo, string DrugRecipeNo, string UndeductedRecipeNo, string DeductionNo);

        /// <summary>
        /// One 9-character id names every row. The drug recipe totals 2×3.00 + 1×4.00 = 10.00,
        /// which matches the seeded deduction of 10. The second recipe, 1×20.00, has no deduction.
        /// The `oDoct_Fee_Detail` row links an order to the drug recipe.
        /// </summary>
        static Case Make()
        {
            string id = Guid.NewGuid().ToString("N")[..9], p = "P" + id, v = "V" + id;
            var c = new Case(p, "C" + id, v, "1" + id, "2" + id, "D" + id);
            // Builds the master row for recipe `r`; the SQL fragments are concatenated into one
            // batch below.
            string Master(string r) =>
                $"insert into oBill_Recipe_Master_Temp (HospitalID,VisitNo,RecipeNo,PatientID,Name,Sex,FeeType,VisitDate,OrderDept,OrderDoctor,SourceFlag,ItemSet) values ('1','{v}','{r}','{p}',N'病人{id}',N'男',N'自费',getdate(),'0101','1001',0,'0');";
            // `Cost` and `Fee` are both price × amount; for example 3 × 2 gives 6 for the first
            // drug line.
            string Line(string r, int sub, decimal price, decimal amount) =>
                $"insert into oBill_Recipe_Detail_Temp (HospitalID,VisitNo,RecipeNo,RecipeSubNo,PriceClass,PriceCode,PriceName,PriceSpec,Unit,Price,Amount,Cost,Fee,PerformDept,InvoiceClass,ItemSet) values ('1','{v}','{r}',{sub},'A','A{sub}{id}',N'药{sub}','s','u',{price},{amount},{price * amount},{price * amount},'0102','1','0');";
            Site.Sql($"insert into Pat_Master_Info (HospitalID,PatientID,Name,Sex,FeeType,CardNo) values ('1','{p}',N'病人{id}',N'男',N'自费','{c.CardNo}');"
                + $"insert into Pat_PrePay (HospitalID,PatientID,Balance) values ('1','{p}',100);"
                + $"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,RegistStatus,VisitDate,Doctor) values ('1','{v}','{p}',N'病人{id}','6',getdate(),'1001');"
                + Master(c.DrugRecipeNo) + Line(c.DrugRecipeNo, 1, 3, 2) + Line(c.DrugRecipeNo, 2, 4, 1) + Master(c.UndeductedRecipeNo) + Line(c.UndeductedRecipeNo, 1, 20, 1)
                + $"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PatientID,RecipeNo) values ('1','{v}',1,1,1,'{p}','{c.DrugRecipeNo}');"
                + $"insert into Prepay_Deduction (HospitalID,DeductionNo,PatientID,VisitNo,RecipeNo,DeductionCost,DeductionDate,OperatorNo,HandleType,sourceFlag) values ('1','{c.DeductionNo}','{p}','{v}','{c.DrugRecipeNo}',10,getdate(),'1001',1,0);");
            return c;
        }

        /// <summary>
        /// Searches the frame the driver is currently in, so callers must switch to `fraDetail`
        /// first for list rows.
        /// </summary>
        static IWebElement Css(Browser b, string css) => b.Driver.FindElement(By.CssSelector(css));

        /// <summary>改写输入框（全选后输入，不在其间失去焦点）</summary>
        static void Type(Browser b, string id, string text) => b.Find(id).SendKeys(Keys.Control + "a" + Keys.Null + text);

        /// <summary>
        /// The prepay balance starts at 100; a refund raises it.
        /// </summary>
        static decimal Balance(Case c) => (decimal)Site.Sql($"select Balance from Pat_PrePay where PatientID='{c.PatientID}'").Rows[0][0];

        [Fact]
        public void FeeAffirmTakesTheListedRecipeAndStopsWhenTheBookedPatientIsAlreadyDeducted()
        {
            var c = Make();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Entrance.aspx");
            // Opens the booked-patient fee page from the entrance page.
            b.Reload(b.Driver.FindElement(By.LinkText("预约患者挂收费")).Click);
            b.Find("txt_PatientID").SendKeys(c.PatientID);
            b.Find("lb_Search").Click();
            b.Driver.SwitchTo().Frame("fraDetail");
            Css(b, $"tr[recipeno='{c.UndeductedRecipeNo}'] td span").Click();
            b.Driver.SwitchTo().DefaultContent();
            // Clicking the undeducted recipe fills the total with its 20.00, and the available
            // balance shows the seeded 100.00.
            b.Until(() => b.Find("txt_AllFee").GetAttribute("value") == "20.00");
            Assert.Equal("100.00", b.Find("txt_InActMoney").GetAttribute("value"));

            // 列表显示之后该处方已在别处扣费：再点扣费即停止
            Site.Sql($"insert into Prepay_Deduction (HospitalID,DeductionNo,PatientID,VisitNo,RecipeNo,DeductionCost,DeductionDate,OperatorNo,HandleType,sourceFlag) values ('1','E{c.DeductionNo}','{c.PatientID}','{c.VisitNo}','{c.UndeductedRecipeNo}',20,getdate(),'1001',1,0)");
            b.Js("document.getElementById('txt_AllFee').value = ''");
            b.Driver.SwitchTo().Frame("fraDetail");
            Css(b, $"tr[recipeno='{c.UndeductedRecipeNo}'] td span").Click();
            // The alert text is read and compared; the script stops once it finds the recipe
            // already deducted.
            Assert.Equal("该患者已挂号完成，不允许重复挂号扣费！", b.Alert());
            b.Driver.SwitchTo().DefaultContent();
            Assert.Equal("", b.Find("txt_AllFee").GetAttribute("value"));

            // 第二行条件也起作用：姓名不符则查无
            b.Find("txt_PatientNames").SendKeys("无此人");
            b.Find("lb_Search").Click();
            b.Driver.SwitchTo().Frame("fraDetail");
            // The search with a non-matching name must leave the frame with no recipe rows.
            b.Until(() => b.Driver.FindElements(By.CssSelector("tr[recipeno]")).Count == 0);
        }

        [Fact]
        public void FeeAffirmDetailOpensTheOrdersOfTheClickedRecipe()
        {
            var c = Make();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Fee_Affirm_Detail.aspx?VisitNo=" + c.VisitNo);
            // The eighth cell of the drug recipe row opens the order detail for the visit in a new
            // window; `LastWindow` moves the driver there.
            Css(b, $"tr[recipeno='{c.DrugRecipeNo}'] td:nth-child(8)").Click();
            b.LastWindow();
            b.Until(() => b.Driver.Url.Contains("oDoct_Order_Detail.aspx?VisitNo=" + c.VisitNo));
        }

        [Fact]
        public void PrePayDeductFindsThePatientByCardAndListsTheDeductions()
        {
            var c = Make();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_PrePay_Deduct.aspx");
            // Enter in the card field looks up the patient and fills `txt_PatientID`.
            b.Find("txt_CardNo").SendKeys(c.CardNo + Keys.Enter);
            b.Until(() => b.Find("txt_PatientID").GetAttribute("value") == c.PatientID);
            b.Driver.SwitchTo().Frame("fraDetail");
            // The seventh column of a deduction row holds its recipe number. Only one deduction
            // exists, so the list has a single row.
            Assert.Equal(c.DrugRecipeNo, Css(b, $"tr[deductionno='{c.DeductionNo}'] td:nth-child(7)").Text);
            Assert.Single(b.Driver.FindElements(By.CssSelector("tr[deductionno]")));
        }

        [Fact]
        public void DeductDetailOpensTheRefundDialogAndListsAgainAfterTheRefund()
        {
            var c = Make();
            using var b = new Browser();
            b.Open("/oDoct/oDoct_PrePay_Deduct_Detail.aspx?PatientID=" + c.PatientID);
            // The list window's handle is kept so the driver can return after the refund dialog
            // closes.
            string list = b.Driver.CurrentWindowHandle;
            Css(b, $"tr[deductionno='{c.DeductionNo}'] td:nth-child(7)").Click();
            b.LastWindow();
            // The dialog is opened with the deduction, patient, visit and recipe numbers in its
            // query string.
            Assert.Contains($"DeductionNo={c.DeductionNo}&PatientID={c.PatientID}&VisitNo={c.VisitNo}&RecipeNo={c.DrugRecipeNo}", b.Driver.Url);
            Type(b, "txt_newAmount0", "1");
            b.Find("btnReFee").Click();
            Assert.Equal("退费成功，退还预交金 3.00 元。", b.Alert());
            // After the refund the dialog closes, leaving a single window.
            b.Until(() => b.Driver.WindowHandles.Count == 1);
            b.Driver.SwitchTo().Window(list);
            // The list is shown again and the deduction's tenth column reads as refunded. The
            // balance becomes 100 + 3 = 103.
            b.Until(() => Css(b, $"tr[deductionno='{c.DeductionNo}'] td:nth-child(10)").Text == "已退费");
            Assert.Equal(103m, Balance(c));
        }

        [Fact]
        public void RefeeRecomputesTheRefundAndStopsForADispensedRecipe()
        {
            var c = Make();
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_PrePay_Deduct_ReFee.aspx?DeductionNo={c.DeductionNo}&PatientID={c.PatientID}&VisitNo={c.VisitNo}&RecipeNo={c.DrugRecipeNo}");
            Type(b, "txt_newAmount0", "1");
            Type(b, "txt_newAmount1", "0");
            b.Find("sp_Total").Click();
            // Column 13 holds each line's refund amount.
            Assert.Equal(new[] { "3.00", "4.00" }, b.Driver.FindElements(By.CssSelector("tr[recipesubno] td:nth-child(13)")).Select(e => e.Text));
            Assert.Equal("7.00", b.Find("sp_Total").Text);

            // 超过原数量：提示并恢复原数量
            Type(b, "txt_newAmount1", "5");
            b.Find("sp_Total").Click();
            Assert.Equal("第 2 项退费后的数量须在 0 与 1 之间！", b.Alert());
            Assert.Equal("3.00", b.Find("sp_Total").Text);

            // 已发药的处方不能退费
            Site.Sql($"insert into Drug_Presc_Record (HospitalID,VisitNo,RecipeNo,HandleFlag) values ('1','{c.VisitNo}','{c.DrugRecipeNo}','1')");
            b.Find("btnReFee").Click();
            Assert.Equal($"处方：{c.DrugRecipeNo} 已经配药或发药，不能退费。", b.Alert());
            // Nothing changes: the balance stays at 100 and the seeded deduction keeps
            // `HandleType` 1.
            Assert.Equal(100m, Balance(c));
            Assert.Equal("1", Site.Sql($"select HandleType from Prepay_Deduction where DeductionNo='{c.DeductionNo}'").Rows[0][0].ToString().Trim());
        }
    }
}
