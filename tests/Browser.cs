/*
 * Runs headless Chromium through chromedriver as one logged-in user for the browser tests. The
 * constructor logs in; Open, Find and Js then act on the current page. Reload, Alert, LastWindow
 * and Until wait for the page to reach a state before the next step. Dispose must be called to end
 * the browser.
 */
using System;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using OpenQA.Selenium.Chrome;

namespace oDoct.Tests
{
    /// <summary>
    /// 浏览器中的医生：无头 Chromium（Debian 的 chromium 与 chromium-driver），经登录页登录，点击页面并读回结果
    /// </summary>
    public sealed class Browser : IDisposable
    {
        public readonly ChromeDriver Driver;

        public Browser(string account = Site.Account)
        {
            // Ignore leaves an unexpected dialog open instead of dismissing it, so Alert can still
            // read and accept it.
            var options = new ChromeOptions { BinaryLocation = "/usr/bin/chromium", UnhandledPromptBehavior = UnhandledPromptBehavior.Ignore };
            options.AddArguments("--headless=new", "--no-sandbox", "--disable-gpu", "--disable-dev-shm-usage", "--disable-popup-blocking");
            var service = ChromeDriverService.CreateDefaultService("/usr/bin", "chromedriver");
            service.SuppressInitialDiagnosticInformation = true;
            Driver = new ChromeDriver(service, options, TimeSpan.FromSeconds(120));
            // FindElement and FindElements poll for up to 5 seconds before giving up. Find and the
            // tests' direct lookups rely on this.
            Driver.Manage().Timeouts().ImplicitWait = TimeSpan.FromSeconds(5);
            Open("/Login.aspx");
            Find("txtAccount").SendKeys(account);
            Find("txtPassword").SendKeys(Site.Password);
            Find("btnLogin").Click();
            // Login counts as done once the URL no longer names the login page.
            Until(() => !Driver.Url.Contains("Login.aspx"));
        }

        /// <summary>打开网站上的页面（路径以 / 开头）</summary>
        public void Open(string path) => Driver.Navigate().GoToUrl(Site.BaseUrl + path);

        public IWebElement Find(string id) => Driver.FindElement(By.Id(id));

        /// <summary>执行页面脚本并返回其值</summary>
        public object Js(string script, params object[] args) => Driver.ExecuteScript(script, args);

        /// <summary>做 act（引起回发或跳转），等到换了新页面并载入完成：免得在旧页面上找到元素</summary>
        public void Reload(Action act)
        {
            // Marks the current document. A freshly loaded document lacks the mark, which is how
            // the wait below tells the old page from the new one.
            Js("document.documentElement.setAttribute('data-old', '1')");
            act();
            Until(() => (bool)Js("return document.readyState == 'complete' && !document.documentElement.hasAttribute('data-old')"));
        }

        /// <summary>等到 alert 出现，返回其文字并按“确定”</summary>
        public string Alert()
        {
            IAlert alert = null;
            // SwitchTo().Alert throws NoAlertPresentException until a dialog is open.
            Until(() => { try { alert = Driver.SwitchTo().Alert(); return true; } catch (NoAlertPresentException) { return false; } });
            string text = alert.Text;
            alert.Accept();
            return text;
        }

        /// <summary>切换到最后打开的窗口（window.open 打开的对话框）</summary>
        public void LastWindow()
        {
            Until(() => Driver.WindowHandles.Count > 1);
            Driver.SwitchTo().Window(Driver.WindowHandles.Last());
        }

        /// <summary>等待条件成立（至多 20 秒）；页面重载中元素失效或尚未出现时再等</summary>
        public void Until(Func<bool> condition)
        {
            // Polls every 100 ms for up to 20 seconds, then throws with the current URL.
            for (var end = DateTime.Now.AddSeconds(20); !Holds(condition); Thread.Sleep(100))
                if (DateTime.Now > end) throw new TimeoutException("等待超时：" + Driver.Url);
        }

        /// <summary>
        /// An element that went stale or was not found during a reload counts as "not yet", so
        /// polling goes on.
        /// </summary>
        static bool Holds(Func<bool> condition)
        {
            try { return condition(); }
            catch (WebDriverException) { return false; }
        }

        /// <summary>
        /// Quit closes every window and ends the driver.
        /// </summary>
        public void Dispose() => Driver.Quit();
    }
}
