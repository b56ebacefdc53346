/*
 * A browser-like session against the running site: each Site has its own cookie jar and does not
 * follow redirects, so tests can assert on 302 status and Location. Get, PostBack and Json wrap
 * responses as Page through Read. PostBack rebuilds a WebForms form from the previous page's HTML,
 * so that page must be fetched before posting. Ajax and Soap build AjaxPro and SOAP requests on
 * the same cookies. Sql is static and opens its own database connection, separate from any HTTP
 * session, and Doctor returns a logged-in session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace oDoct.Tests
{
    /// <summary>
    /// 一个浏览器会话：对运行中的网站（ODOCT_URL，默认 http://127.0.0.1:8080）发请求，保留 Cookie，不自动跟随跳转
    /// </summary>
    public class Site
    {
        public static readonly string BaseUrl = Environment.GetEnvironmentVariable("ODOCT_URL") ?? "http://127.0.0.1:8080";
        public const string Account = "doctor", Password = "doctor123";

        /// <summary>
        /// The handler and cookie container are per instance, so two Site objects never share a
        /// login.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false })
        { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(120) };

        /// <summary>
        /// Location is "" when the response has no Location header.
        /// </summary>
        public record Page(HttpStatusCode Status, string Location, string Html);

        /// <summary>
        /// 空页面：向处理程序（.ashx 等）直接 POST 表单时用作 PostBack 的“上一页”
        /// </summary>
        public static readonly Page Blank = new(HttpStatusCode.OK, "", "");

        public async Task<Page> Get(string path) => await Read(await client.GetAsync(path));

        /// <summary>
        /// 回发页面的表单：带上页面的隐藏字段（__VIEWSTATE、__EVENTVALIDATION…）与各输入框，再以 fields 覆盖
        /// </summary>
        public async Task<Page> PostBack(string path, Page page, Dictionary<string, string> fields, string eventTarget = "")
        {
            var form = new Dictionary<string, string>();
            // Scans every input tag in the page, whatever form it sits in; selects, textareas,
            // checkboxes and buttons are not carried over, so callers must supply them in fields.
            foreach (Match m in Regex.Matches(page.Html, @"<input[^>]*>", RegexOptions.IgnoreCase))
            {
                // An input with no type attribute is treated as text.
                string type = Attr(m.Value, "type") ?? "text", name = Attr(m.Value, "name");
                if (name != null && (type == "hidden" || type == "text" || type == "password"))
                    form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? "");
            }
            // The event target is always sent, and is empty unless given, in which case the button
            // named in fields decides the action.
            form["__EVENTTARGET"] = eventTarget;
            foreach (var f in fields) form[f.Key] = f.Value;
            return await Read(await client.PostAsync(path, new FormUrlEncodedContent(form)));
        }

        /// <summary>
        /// 通过登录页登录
        /// </summary>
        public async Task<Page> Login(string account = Account, string password = Password)
        {
            var page = await Get("/Login.aspx");
            return await PostBack("/Login.aspx", page, new() { ["txtAccount"] = account, ["txtPassword"] = password, ["btnLogin"] = "登录" });
        }

        /// <summary>
        /// 调用 AjaxPro 方法（如页面脚本所为）：type 为 "命名空间.类,程序集"，参数按名传入；返回应答的 value 与 error
        /// </summary>
        public async Task<JsonElement> Ajax(string type, string method, object args)
        {
            // The handler URL is built from the type string; parameters are sent as a JSON object
            // whose property names are the method's parameter names.
            var req = new HttpRequestMessage(HttpMethod.Post, "/ajaxpro/" + type + ".ashx")
            { Content = new StringContent(JsonSerializer.Serialize(args), Encoding.UTF8, "application/json") };
            req.Headers.Add("X-AjaxPro-Method", method);
            var r = await client.SendAsync(req);
            // The parsed reply is returned whatever the HTTP status.
            return JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// 调用 ASMX 服务的方法（SOAP 1.1），方法的参数为一个 xml 串（本项目服务方法的形式）；返回应答正文
        /// </summary>
        public async Task<string> Soap(string path, string method, string xml)
        {
            // The xml argument is HTML-encoded so it travels as text inside a single <xml> element
            // in the tempuri.org namespace.
            string body = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><" + method
                + " xmlns=\"http://tempuri.org/\"><xml>" + WebUtility.HtmlEncode(xml) + "</xml></" + method + "></soap:Body></soap:Envelope>";
            var req = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(body, Encoding.UTF8, "text/xml") };
            req.Headers.Add("SOAPAction", "\"http://tempuri.org/" + method + "\"");
            return await (await client.SendAsync(req)).Content.ReadAsStringAsync();
        }

        /// <summary>
        /// 以 JSON 调用 ASMX 脚本服务的方法（如 AutoCompleteExtender 所为）：参数为一个对象，应答为 {"d":…}
        /// </summary>
        public async Task<Page> Json(string path, object args) =>
            await Read(await client.PostAsync(path, new StringContent(JsonSerializer.Serialize(args), Encoding.UTF8, "application/json")));

        /// <summary>
        /// 通过 SQL Server 替身执行 T-SQL（测试造数据、读回结果），返回第一个结果集
        /// </summary>
        public static DataTable Sql(string sql)
        {
            string port = Environment.GetEnvironmentVariable("ODOCT_TDS_PORT") ?? "1433";
            // The connection targets the HIS database on the local machine, with the port taken
            // from ODOCT_TDS_PORT or 1433 by default.
            using var conn = new SqlConnection("Data Source=127.0.0.1," + port + ";Initial Catalog=HIS;User ID=sa;Password=his;Encrypt=False");
            var dt = new DataTable();
            // Fill opens and closes the connection itself; several statements in one string run as
            // one batch, and an insert-only batch yields an empty table.
            new SqlDataAdapter(sql, conn).Fill(dt);
            return dt;
        }

        /// <summary>
        /// 已登录的医生（默认 doctor）的会话
        /// </summary>
        public static async Task<Site> Doctor(string account = Account)
        {
            var site = new Site();
            // Login counts as successful only when the login post answers with a 302 redirect.
            if ((await site.Login(account)).Status != HttpStatusCode.Found)
                throw new InvalidOperationException("登录失败：" + account);
            return site;
        }

        static string Attr(string tag, string name)
        {
            // Only double-quoted values are found; single-quoted or unquoted attributes give null.
            var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }

        static async Task<Page> Read(HttpResponseMessage r) =>
            new Page(r.StatusCode, r.Headers.Location?.ToString() ?? "", await r.Content.ReadAsStringAsync());
    }
}
