/*
 * Checks the auto-complete web service and one page that uses it. Complete posts a prefix and
 * count to a service method and unpacks the strings of the JSON answer; Pair turns a coded item
 * into name=code. Seeded rows carry the key from No(), so the prefixes typed match only this run's
 * rows.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 输入提示：oDoct_AutoComplete.asmx 按输入的前缀答各字典的提示项；申请入院页选中籍贯后存为地区编码
    /// </summary>
    public class CompletionTests
    {
        const string Service = "/oDoct/oDoct_AutoComplete.asmx/";

        /// <summary>
        /// 6 hex digits of a new GUID, upper-cased.
        /// </summary>
        static string No() => Guid.NewGuid().ToString("N")[..6].ToUpperInvariant();

        /// <summary>POST {"prefixText","count"} 到服务方法，返回应答 d 中的各项</summary>
        static async Task<string[]> Complete(Site c, string method, string prefix, int count = 10)
        {
            var r = await c.Json(Service + method, new { prefixText = prefix, count });
            Assert.True(r.Status == HttpStatusCode.OK, r.Html);
            // The service wraps its result in a property named d, which is an array of strings.
            return JsonDocument.Parse(r.Html).RootElement.GetProperty("d").EnumerateArray().Select(x => x.GetString()).ToArray();
        }

        /// <summary>带编码的项（CreateAutoCompleteItem）读作“文字=编码”</summary>
        static string Pair(string item)
        {
            // Each coded item is itself JSON text, holding First (the display text) and Second
            // (the code).
            var p = JsonDocument.Parse(item).RootElement;
            return p.GetProperty("First").GetString() + "=" + p.GetProperty("Second").GetString();
        }

        [Fact]
        public async Task TheServiceOffersTheItemsThatBeginWithTheTypedText()
        {
            string no = No();
            Site.Sql($"insert into G_S_Diagnosis (DiagnosisCode,DiagnosisName,PhoneticCode,WangCode) values ('Z{no}A',N'提示{no}甲','TS{no}A','RJ{no}A');"
                + $"insert into G_S_Diagnosis (DiagnosisCode,DiagnosisName,PhoneticCode,WangCode) values ('Z{no}B',N'提示{no}乙','TS{no}B','RJ{no}B');"
                + $"insert into Pat_Master_Info (HospitalID,PatientID,Name) values ('1','P{no}1',N'本院{no}'),('2','P{no}2',N'他院{no}')");
            var c = await Site.Doctor();

            // 诊断：拼音码（不分大小写）、五笔码、名称、编码皆可，项带诊断编码，至多 count 项
            Assert.Equal(new[] { $"提示{no}乙=Z{no}B", $"提示{no}甲=Z{no}A" }, (await Complete(c, "GetDiagnosis", $"ts{no}")).Select(Pair).Order(StringComparer.Ordinal));
            Assert.Equal(new[] { $"提示{no}甲=Z{no}A" }, (await Complete(c, "GetDiagnosis", $"RJ{no}A")).Select(Pair));
            Assert.Equal(new[] { $"提示{no}乙=Z{no}B" }, (await Complete(c, "GetDiagnosis", $"提示{no}乙")).Select(Pair));
            // Both codes begin with Z plus the key, yet count 1 limits the answer to one item.
            Assert.Single(await Complete(c, "GetDiagnosis", $"Z{no}", 1));
            // 输入中的 _ 是字符，不是通配符
            Assert.Empty(await Complete(c, "GetDiagnosis", $"TS{no}_"));

            // 病人ID：按ID或姓名，只有本院的病人，项即病人ID
            Assert.Equal(new[] { $"P{no}1" }, await Complete(c, "GetPatient", $"P{no}"));
            Assert.Equal(new[] { $"P{no}1" }, await Complete(c, "GetPatient", $"本院{no}"));
        }

        [Fact]
        public void ANativePlaceChosenFromItsSuggestionsIsSavedAsItsAreaCode()
        {
            string no = No(), pid = "N" + no;
            Site.Sql($"insert into G_S_Area (AreaCode,AreaName) values ('A{no}',N'籍贯{no}市')");
            using var b = new Browser();
            b.Open("/oDoct/oDoct_hosApplication.aspx?PatientID=" + pid + "&Name=" + Uri.EscapeDataString("孙八") + "&Sex=" + Uri.EscapeDataString("男")
                + "&FeeType=" + Uri.EscapeDataString("自费") + "&VisitNo=&Birthday=1980-02-03");
            var native = b.Find("txtNative");
            native.SendKeys("籍贯" + no);
            // Waits until the datalist named by the box's list attribute holds at least one
            // option. ExecuteScript returns the count as a long.
            b.Until(() => (long)b.Js("return document.querySelectorAll('#' + arguments[0].getAttribute('list') + ' option').length", native) > 0);
            // 在提示列表中选中一项：浏览器把该项填入输入框并发出 input 事件
            b.Js("var o = document.querySelector('#' + arguments[0].getAttribute('list') + ' option'); arguments[0].value = o.value;"
                + "arguments[0].dispatchEvent(new InputEvent('input', { bubbles: true, inputType: 'insertReplacementText' }));", native);
            Assert.Equal("籍贯" + no + "市", native.GetAttribute("value"));

            b.Find("txtAddress").SendKeys("人民路2号");
            b.Find("rbtnAppyl").Click();
            b.Find("btnSave").Click();
            b.Until(() => b.Find("lblMsg").Text == "添加成功！");
            // The stored native place is the area code, not the name shown in the box. The value
            // is trimmed before comparing.
            Assert.Equal("A" + no, Site.Sql($"select Native from Pat_Apply_Bed where PatientID='{pid}'").Rows[0][0].ToString().Trim());
        }
    }
}
