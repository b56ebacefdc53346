/*
 * Exercises the order-writing, order-detail, fee, order-update and template dialogs in a real
 * browser. Each test seeds a self-pay visit and its patient with Visit, and adds orders, each with
 * one matching fee row, through Order. It then opens the page and checks both the page and the
 * database after saving. Dialogs open in new windows reached with LastWindow and are left by
 * switching back to the saved main handle. The saved-order list is read from the frmDetail frame
 * through Listed.
 */
using System;
using System.Linq;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 开医嘱、改医嘱与计价页面的脚本，在浏览器中点击；开医嘱页接模板选择、存为模板。
    /// 与模板测试同一集合，不并行：存模板取现有最大模板号加一
    /// </summary>
    [Collection("Templates")]
    public class OrderScriptTests
    {
        /// <summary>
        /// One Random shared by all tests; Random is not thread-safe, so Uid draws from it under a
        /// lock.
        /// </summary>
        static readonly Random Rnd = new Random();
        /// <summary>
        /// Prefix plus a number from 10000000 to 99999999, always 8 digits.
        /// </summary>
        static string Uid(string p) { lock (Rnd) return p + Rnd.Next(10000000, 99999999); }
        /// <summary>
        /// First column of the first row as text; Rows[0] throws on an empty result.
        /// </summary>
        static string One(string sql) => Site.Sql(sql).Rows[0][0].ToString();

        /// <summary>就诊与患者（自费）</summary>
        static (string vn, string pid) Visit()
        {
            // Patient and visit are both self-pay, in dept 0101 under doctor 1001, dated now.
            string pid = Uid("P"), vn = Uid("V");
            Site.Sql($"insert into Pat_Master_Info (HospitalID,PatientID,Name,Sex) values ('1','{pid}',N'赵六',N'女');" +
                $"insert into Regist_Visit (HospitalID,VisitNo,PatientID,PatientName,Sex,Age,FeeType,VisitDate,Dept,Doctor) values ('1','{vn}','{pid}',N'赵六',N'女','30',N'自费',getdate(),'0101','1001')");
            return (vn, pid);
        }

        /// <summary>一条医嘱（状态 flag）及一条费用</summary>
        static void Order(string vn, string pid, int no, string flag, string cls = "A", string code = "D01", string name = "阿莫西林", decimal amount = 4, decimal price = 5)
        {
            // RecipeNo is the order number, so each order is its own recipe; the fee row's Cost
            // and Fee are price × amount, 20 with the defaults 5 and 4.
            Site.Sql($"insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,PatientID,RecipeNo,OrderClass,OrderCode,OrderText,Amount,Unit,Duration,Frequecy,Dept,Doctor,OrderFlag,BillFlag) " +
                $"values ('1','{vn}',{no},1,'{pid}','{no}','{cls}','{code}',N'{name}',{amount},N'盒',3,'bid','0101','1001','{flag}','1');" +
                $"insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PatientID,RecipeNo,RecipeSubNo,PriceClass,PriceCode,PriceName,Unit,Price,Amount,Cost,Fee,PerformDept,FeeFlag) " +
                $"values ('1','{vn}',{no},1,1,'{pid}','{no}',1,'{cls}','{code}',N'{name}',N'盒',{price},{amount},{price * amount},{price * amount},'0101','0')");
        }

        /// <summary>
        /// Finds the table row with a cell whose text contains the given text; FindElement throws
        /// if there is none.
        /// </summary>
        static IWebElement Row(Browser b, string grid, string text) =>
            b.Driver.FindElement(By.XPath($"//table[@id='{grid}']//tr[td[contains(text(),'{text}')]]"));

        /// <summary>医嘱列表框架的文字</summary>
        static string Listed(Browser b) => b.Js("var d = document.getElementById('frmDetail').contentDocument; return d && d.body ? d.body.innerText : '';").ToString();

        [Fact]
        public void OrderIsPickedWrittenSavedAndListed()
        {
            var (vn, _) = Visit();
            // code is '0' plus 8 random digits and names every seeded row, so item names and the
            // route stay unique across runs.
            string code = "0" + Uid(""), route = "皮下" + code;
            // Seeds a drug at 12.5 a box stocked in 0301, and a route whose IDClass is the drug
            // code with a 3.00 injection fee as its default. Also seeds the route count for the
            // drug and a diagnosis on the visit.
            Site.Sql($"insert into Clinic_Item (HospitalID,ClinicClass,ClinicCode,ClinicName) values ('1','A','{code}',N'头孢{code}');" +
                $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','{code}',N'头孢{code}','0.5g--1',N'盒',12.5),('1','E','U{code}',N'注射费{code}','',N'次',3);" +
                $"insert into Drug_Stock (HospitalID,StorageDept,DrugCode,DrugSpec,Unit,Quantity) values ('1','0301','{code}','0.5g--1',N'盒',40);" +
                $"insert into Order_Administration (Administration,IDClass) values (N'{route}','{code}');" +
                $"insert into Administration_Default_Fee (HospitalID,IDClass,ClinicClass,ClinicCode) values ('1','{code}','E','U{code}');" +
                $"insert into Price_VS_Clinic (HospitalID,ClinicClass,ClinicCode,PriceClass,PriceCode,Amount) values ('1','E','U{code}','E','U{code}',1);" +
                $"insert into Order_Administration_Count (HospitalID,OrderCode,Administration,[COUNT]) values ('1','{code}',N'{route}',1);" +
                $"insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc) values ('1','{vn}',1,'J06',N'上呼吸道感染')");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Order_Add.aspx?VisitNo=" + vn);
            // 选项目：在诊疗项目对话框中选中该药品，添加（用法带默认的注射费）
            string main = b.Driver.CurrentWindowHandle;
            // Each call picks the drug in the item dialog, checks the route and stock department
            // it brings, sets the amount and adds one order line.
            void Add(string amount)
            {
                b.Find("btnPick").Click();
                b.LastWindow();
                Row(b, "GridViewDrug", code).FindElement(By.LinkText("选择")).Click();
                b.Driver.SwitchTo().Window(main);
                // The drug name is filled after the dialog closes, so the test waits for it before
                // reading the route.
                b.Until(() => b.Find("txt_OrderDetails").GetAttribute("value") == "头孢" + code);
                Assert.Equal(route, b.Js("var a = document.getElementById('drop_Administration'); return a.options[a.selectedIndex].text;"));
                Assert.Equal("0301", b.Find("drop_PerformDept").GetAttribute("value"));
                b.Find("txt_Amount").Clear();
                b.Find("txt_Amount").SendKeys(amount);
                b.Find("btnAdd").Click();
            }
            Add("1");
            Add("2");
            // The second line costs 12.5 × 2 = 25.
            Assert.Contains("25", b.Find("tbFee").Text);
            // 删去第一条再添加：处方内费用子号不重
            b.Driver.FindElement(By.XPath("//table[@id='tbOrder']/tbody/tr[1]//a")).Click();
            Add("1");
            // h_TempPriceList holds fee records separated by '|' with comma-separated fields;
            // field 6 is the sub number checked here.
            var subs = b.Find("h_TempPriceList").GetAttribute("value").Split('|', StringSplitOptions.RemoveEmptyEntries).Select(r => r.Split(',')[6]).ToList();
            // Two order lines, each with a drug fee plus the route's injection fee, give four
            // records, all with distinct sub numbers after the delete and re-add.
            Assert.Equal(4, subs.Distinct().Count());
            b.Find("btnSave").Click();
            // 保存后重新打开，医嘱列表中有新医嘱
            b.Until(() => Listed(b).Contains("头孢" + code));
            // One string per saved fee line: order amount, route and fee, ordered by order number
            // and then item number.
            string Saved() => string.Join(";", Site.Sql($"select convert(varchar(10),cast(o.Amount as int))+'|'+o.Administration+'|'+convert(varchar(20),f.Fee) from oDoct_Order o inner join oDoct_Fee_Detail f on f.VisitNo=o.VisitNo and f.OrderNo=o.OrderNo where o.VisitNo='{vn}' order by o.OrderNo,f.OrderItemNo")
                .Rows.Cast<System.Data.DataRow>().Select(r => r[0]));
            // The amount-2 line comes first because the first line was deleted. Each order lists
            // its drug fee, 25.00 or 12.50, followed by the 3.00 injection fee.
            string saved = $"2|{route}|25.00;2|{route}|3.00;1|{route}|12.50;1|{route}|3.00";
            Assert.Equal(saved, Saved());
            // The stock department picked with the drug is saved on the orders.
            Assert.Equal("0301", One($"select max(PerformDept) from oDoct_Order where VisitNo='{vn}'"));
            // 改：整张处方载入，用法的注射费仍在，保存后不丢
            b.Driver.SwitchTo().Frame("frmDetail");
            // The edit button sits inside the saved-order frame.
            b.Driver.FindElement(By.Name("btn_Up")).Click();
            b.Driver.SwitchTo().DefaultContent();
            // The reloaded recipe must still list the injection fee before it is saved again.
            b.Until(() => b.Find("tbFee").Text.Contains("注射费" + code));
            b.Find("btnSave").Click();
            Assert.Contains("用药期内", b.Alert());   // 同一药品两条医嘱，各问一次
            Assert.Contains("用药期内", b.Alert());
            b.Until(() => Listed(b).Contains("头孢" + code));
            // Saving the edited recipe leaves exactly the same orders and fees.
            Assert.Equal(saved, Saved());
        }

        [Fact]
        public void NewOrderIsDeletedFromTheList()
        {
            var (vn, pid) = Visit();
            Order(vn, pid, 1, "1", name: "维生素C");
            Order(vn, pid, 2, "1", name: "葡萄糖");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Order_Detail.aspx?VisitNo=" + vn);
            // An image that failed to load has naturalWidth 0; 16 means the icon was served.
            Assert.Equal(16L, b.Js("return document.querySelector('#grv img[name=btn_Del]').naturalWidth"));   // 行按钮看得见
            Row(b, "grv", "葡萄糖").FindElement(By.Name("btn_Del")).Click();
            // Deletion raises an alert mentioning 删除, which must be handled before the grid
            // updates.
            Assert.Contains("删除", b.Alert());
            b.Until(() => !b.Find("grv").Text.Contains("葡萄糖"));
            // Only the other order remains in the database.
            Assert.Equal("维生素C", One($"select max(OrderText) from oDoct_Order where VisitNo='{vn}'"));
        }

        [Fact]
        public void SavedFeeLineIsDeleted()
        {
            var (vn, pid) = Visit();
            Order(vn, pid, 1, "1", name: "雾化吸入");
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_Order_Fee.aspx?VisitNo={vn}&OrderNo=1&OrderSubNo=1&EntrFlag=1");
            Row(b, "grv", "雾化吸入").FindElement(By.Name("btn_Del")).Click();
            b.Alert();
            b.Until(() => !b.Find("grv").Text.Contains("雾化吸入"));
            // The order's only fee row is gone from the database, not just from the grid.
            Assert.Equal("0", One($"select count(*) from oDoct_Fee_Detail where VisitNo='{vn}'"));
        }

        [Fact]
        public void PickedPriceItemBecomesANewFeeLine()
        {
            var (vn, pid) = Visit();
            string code = Uid("T");
            // The treatment item has PerformDept '+' and maps one-to-one to itself in
            // Price_VS_Clinic, so the order's item offers it in the price dialog.
            Site.Sql($"insert into Price_List (HospitalID,Class,Code,Name,Unit,Price,outpInvoiceClass,PerformDept) values ('1','E','{code}',N'换药{code}',N'次',8,'ZL','+');" +
                $"insert into Price_VS_Clinic (HospitalID,ClinicClass,ClinicCode,PriceClass,PriceCode,Amount) values ('1','E','{code}','E','{code}',1)");
            Order(vn, pid, 1, "1", "E", code, "换药");
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_Order_Fee.aspx?VisitNo={vn}&OrderNo=1&OrderSubNo=1&EntrFlag=1");
            string main = b.Driver.CurrentWindowHandle;
            // The row's btn_Up opens the price dialog in a new window; double-clicking the item
            // there adds it.
            Row(b, "grv", "换药").FindElement(By.Name("btn_Up")).Click();
            b.LastWindow();
            new Actions(b.Driver).DoubleClick(Row(b, "OrderPriceDetailGridView", "换药" + code)).Perform();
            b.Driver.SwitchTo().Window(main);
            b.Until(() => b.Find("grv").Text.Contains("换药" + code));
            var added = Row(b, "grv", "换药" + code);
            // The added line is marked new and carries department 0101, the department of the
            // seeded order, not the price list's '+'.
            Assert.Equal("Yes", added.GetAttribute("NewRow"));
            Assert.Equal("0101", added.GetAttribute("PerformDeptID"));
        }

        [Fact]
        public void ExecutedOrderAmountIsReducedAndDrugsReturned()
        {
            var (vn, pid) = Visit();
            // An executed order (flag 3) of 4 boxes at 5; the three bill rows below mark its
            // recipe as charged.
            Order(vn, pid, 1, "3", amount: 4, price: 5);
            string bill = Uid("B");
            Site.Sql($"insert into obill_master (HospitalID,oBillID,FeeDate) values ('1','{bill}','2024-05-01 10:00:00');" +
                $"insert into obill_recipe_master (HospitalID,oBillID,VisitNo,RecipeNo,InvoiceNo) values ('1','{bill}','{vn}','1','{bill}');" +
                $"insert into obill_Invoice (HospitalID,InvoiceNo,oBillID,FeeFlag) values ('1','{bill}','{bill}',1)");
            using var b = new Browser();
            b.Open($"/oDoct/oDoct_Order_Update.aspx?VisitNo={vn}&PatientID={pid}&RecipeNo=1&OrderNo=1&OrderSubNo=1");
            var amount = b.Driver.FindElement(By.Name("txtNewAmount"));
            amount.SendKeys(Keys.Control + "a");
            // Ctrl+A then typing replaces the old amount; Tab moves the focus away.
            amount.SendKeys("3" + Keys.Tab);   // 失去焦点：金额按新数量重算
            // The tenth cell of the fee row shows 3 × 5 = 15.
            Assert.Equal("15", b.Js("return document.querySelector('#grv_Fee tr[OrderNo]').cells[9].innerText;"));
            b.Find("btnSave").Click();
            Assert.Contains("成功", b.Alert());
            // The returned quantity is 4 − 3 = 1 box, costing 5.00.
            Assert.Equal("1.0000|5.00", One($"select convert(varchar(20),Amount)+'|'+convert(varchar(20),Cost) from Drug_ReRecipe_Detail where VisitNo='{vn}'"));
            Assert.Equal("bid", One($"select Frequecy from oDoct_Order where VisitNo='{vn}'"));   // 只改数量：频次不变
        }

        [Fact]
        public void DrugTemplateChosenOnTheOrderPageIsWrittenPricedAndSaved()
        {
            var (vn, _) = Visit();
            // For example, 12345 seconds modulo 20,000,000 gives 12345 × 100 + 99 = 1234599.
            int no = (int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % 20_000_000) * 100 + 99;  // 模板测试各用一段模板号之外的一个
            // The template detail says 0.5 g, 口服, tid, while the daily-drug entry for the same
            // code says 2 g, 静脉滴注, bid, so the result of each dialog can be told apart.
            Site.Sql($"insert into Doct_Drug_Templet (HospitalID,TempletNo,TempletName,OrderClass,DeptCode,Doctor,ListNo,OutInFlag) values ('1',{no},N'开药模板{no}','A','','1001',1,1);" +
                $"insert into Doct_Drug_Templet_Detail (HospitalID,TempletNo,ItemNo,ItemSubNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit) " +
                $"values ('1',{no},1,1,'A','M{no}',N'模板药{no}','0.25g',N'盒',0.5,'g',N'口服','tid',3,1,N'日');" +
                $"insert into Price_List (HospitalID,Class,Code,Name,Specification,Unit,Price) values ('1','A','M{no}',N'模板药{no}','0.25g',N'盒',7.5);" +
                $"insert into oDoct_Diag (HospitalID,VisitNo,DiagNo,DiagCode,DiagDesc) values ('1','{vn}',1,'J06',N'上呼吸道感染');" +
                "insert into Doct_Drug_Templet_Daily (HospitalID,ItemNo,OrderClass,OrderCode,OrderText,Specification,Unit,Dosage,DosageUnit,Administration,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,Doctor,OutInFlag) " +
                $"values ('1',{no},'A','M{no}',N'模板药{no}','0.25g',N'盒',2,'g',N'静脉滴注','bid',2,1,N'日','1001',1)");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Order_Add.aspx?VisitNo=" + vn);
            string main = b.Driver.CurrentWindowHandle;
            // 常用药：药品连同剂量、用法、频次带入录入行
            b.Find("btnDailyTemplete").Click();
            b.LastWindow();
            // h_TempNo is set in the dialog and the search link is clicked through Reload,
            // narrowing the list to this run's number.
            b.Js($"h_TempNo.value = '{no}'");
            b.Reload(b.Find("lb_Search").Click);
            // Double-clicking the first cell of the row picks it and returns to the order page.
            new Actions(b.Driver).DoubleClick(b.Driver.FindElement(By.XPath($"//tr[@itemno='{no}']/td[1]"))).Perform();
            b.Driver.SwitchTo().Window(main);
            b.Until(() => b.Find("txt_OrderDetails").GetAttribute("value") == "模板药" + no);
            // The entry row carries the daily-drug values: dosage 2, unit g, route 静脉滴注, frequency
            // bid.
            Assert.Equal("2|g|静脉滴注|bid", b.Js("function t(id) { var s = document.getElementById(id); return s.options[s.selectedIndex].text; } return [txt_Dosage.value, t('drop_Dosage_Unit'), t('drop_Administration'), t('drop_Order_Frequency')].join('|');"));
            b.Find("btnDrugTemplate").Click();
            b.LastWindow();
            b.Js($"h_TempNo.value = '{no}'");   // 同选中模板名的输入提示
            b.Reload(b.Find("lb_Search").Click);
            new Actions(b.Driver).DoubleClick(b.Driver.FindElement(By.XPath($"//tr[@templetno='{no}']/td[1]"))).Perform();
            b.Driver.SwitchTo().Window(main);
            b.Until(() => b.Find("tbOrder").Text.Contains("模板药" + no));
            // The template adds its own 0.5 g 口服 tid line, and its price of 7.5 appears in the fee
            // table.
            Assert.Contains("0.5g 口服 tid", b.Find("tbOrder").Text);
            Assert.Contains("7.5", b.Find("tbFee").Text);
            b.Find("btnSave").Click();
            b.Until(() => Listed(b).Contains("模板药" + no));
            // The order is saved with the template's spec and frequency and a fee of 7.50.
            Assert.Equal("0.25g|tid|7.50", One($"select o.Specification+'|'+o.Frequecy+'|'+convert(varchar(20),f.Fee) from oDoct_Order o inner join oDoct_Fee_Detail f on f.VisitNo=o.VisitNo and f.OrderNo=o.OrderNo where o.VisitNo='{vn}'"));
        }

        [Fact]
        public void SavedOrdersOfTheVisitAreSavedAsATemplate()
        {
            var (vn, pid) = Visit();
            // A unique template name, used afterwards to find the saved template.
            string name = Uid("存医嘱");
            Order(vn, pid, 1, "1", name: "维生素C");
            Order(vn, pid, 2, "6", name: "葡萄糖");   // 作废的不存
            using var b = new Browser();
            b.Open("/oDoct/oDoct_Order_Add.aspx?VisitNo=" + vn);
            b.Until(() => Listed(b).Contains("维生素C"));
            b.Find("btnTempleteAdd").Click();
            b.LastWindow();
            b.Find("txt_TempName").SendKeys(name);
            b.Find("btnSave").Click();
            Assert.Equal("模板保存成功！", b.Alert());
            // The template belongs to doctor 1001, and its detail copies the text, frequency and
            // duration of the saved order.
            Assert.Equal("1001|维生素C|bid|3", One($"select t.Doctor+'|'+d.OrderText+'|'+d.Frequecy+'|'+convert(varchar(10),d.Duration) from Doct_Drug_Templet t inner join Doct_Drug_Templet_Detail d on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'{name}'"));
            // Exactly one detail row is saved, from the one order that was not voided.
            Assert.Equal("1", One($"select count(*) from Doct_Drug_Templet_Detail d inner join Doct_Drug_Templet t on d.TempletNo=t.TempletNo and d.HospitalID=t.HospitalID where t.TempletName=N'{name}'"));
        }
    }
}
