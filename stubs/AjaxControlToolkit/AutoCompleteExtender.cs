// Stand-in for AjaxControlToolkit (AjaxControlToolkit.dll, AutoCompleteExtender), which no package
// registry serves: as the user types into the target TextBox it POSTs {"prefixText","count"
// [,"contextKey"]} as JSON to ServicePath/ServiceMethod (an ASMX [ScriptService] method or a page
// method returning string[], answered as {"d":[...]}) and offers the strings in an HTML5 <datalist>
// bound to the TextBox. An item made by CreateAutoCompleteItem(text, value) (a JSON string
// {"First":text,"Second":value}, as in the original) is offered as its text; when it is chosen, the
// OnClientItemSelected function gets its value from get_value() (a plain string is its own value).
// The CSS-class and FirstRowSelected properties are accepted but have no effect (a datalist is drawn
// by the browser); no ScriptManager is needed.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.Script.Serialization;
using System.Web.UI;

namespace AjaxControlToolkit
{
    [ToolboxData("<{0}:AutoCompleteExtender runat=\"server\"></{0}:AutoCompleteExtender>")]
    [NonVisualControl]
    public class AutoCompleteExtender : Control
    {
        // 所有页面共用的客户端脚本：绑定 datalist，按输入延时请求服务
        const string Helper =
@"var AutoCompleteX = AutoCompleteX || { attach: function (o) {
  var el = document.getElementById(o.target), dl = document.getElementById(o.list);
  if (!el || !dl) return;
  el.setAttribute('list', o.list); el.setAttribute('autocomplete', 'off');
  var cache = {}, timer = null, last = null, shown = [], values = [];
  function split(v) {
    var i = -1;
    for (var k = 0; k < o.delims.length; k++) i = Math.max(i, v.lastIndexOf(o.delims.charAt(k)));
    return [v.substring(0, i + 1), v.substring(i + 1)];
  }
  function pair(s) {   // CreateAutoCompleteItem 的项：{""First"":文字,""Second"":值}；不是这样的串时文字即值（原控件同样如此）
    try { var p = JSON.parse(s); if (p && p.First !== undefined) return [p.First, p.Second]; } catch (e) { }
    return [s, s];
  }
  function show(head, items) {
    dl.innerHTML = ''; shown = []; values = [];
    for (var i = 0; i < items.length; i++) {
      var it = pair(items[i]), op = document.createElement('option');
      op.value = head + it[0]; dl.appendChild(op); shown.push(op.value); values.push(it[1]);
    }
  }
  function query() {
    var p = split(el.value), prefix = p[1];
    if (prefix.length < o.min) { dl.innerHTML = ''; shown = []; values = []; last = null; return; }
    if (prefix === last) return;
    last = prefix;
    if (o.cache && cache.hasOwnProperty(prefix)) { show(p[0], cache[prefix]); return; }
    var args = { prefixText: prefix, count: o.count };
    if (o.useKey) args.contextKey = o.key;
    var x = new XMLHttpRequest();
    x.open('POST', o.url, true);
    x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
    x.onreadystatechange = function () {
      if (x.readyState != 4 || x.status != 200) return;
      var r = JSON.parse(x.responseText), a = (r && r.d !== undefined ? r.d : r) || [];
      if (o.cache) cache[prefix] = a;
      if (split(el.value)[1] === prefix) show(p[0], a);
    };
    x.send(JSON.stringify(args));
  }
  el.addEventListener('input', function () {
    var k = shown.indexOf(el.value);
    if (k >= 0) {   // 选中了列表中的一项
      var f = o.selected && window[o.selected], v = values[k];
      if (typeof f == 'function') f(el, { get_text: function () { return el.value; }, get_value: function () { return v; } });
      return;
    }
    clearTimeout(timer);
    timer = setTimeout(query, o.interval);
  });
} };
";

        /// <summary>
        /// 带值的提示项（服务方法返回的 string[] 的一项）：JSON 串 {"First":text,"Second":value}
        /// </summary>
        public static string CreateAutoCompleteItem(string text, string value)
        {
            return new JavaScriptSerializer().Serialize(new Dictionary<string, string> { { "First", text }, { "Second", value } });
        }

        T Get<T>(string key, T def)
        {
            object v = ViewState[key];
            return v == null ? def : (T)v;
        }

        [IDReferenceProperty] public string TargetControlID { get { return Get("TargetControlID", ""); } set { ViewState["TargetControlID"] = value; } }
        public string ServicePath { get { return Get("ServicePath", ""); } set { ViewState["ServicePath"] = value; } }
        public string ServiceMethod { get { return Get("ServiceMethod", ""); } set { ViewState["ServiceMethod"] = value; } }
        [DefaultValue(3)] public int MinimumPrefixLength { get { return Get("MinimumPrefixLength", 3); } set { ViewState["MinimumPrefixLength"] = value; } }
        /// <summary>停止输入多少毫秒后请求</summary>
        [DefaultValue(1000)] public int CompletionInterval { get { return Get("CompletionInterval", 1000); } set { ViewState["CompletionInterval"] = value; } }
        [DefaultValue(10)] public int CompletionSetCount { get { return Get("CompletionSetCount", 10); } set { ViewState["CompletionSetCount"] = value; } }
        [DefaultValue(true)] public bool EnableCaching { get { return Get("EnableCaching", true); } set { ViewState["EnableCaching"] = value; } }
        public string DelimiterCharacters { get { return Get("DelimiterCharacters", ""); } set { ViewState["DelimiterCharacters"] = value; } }
        public string ContextKey { get { return Get("ContextKey", ""); } set { ViewState["ContextKey"] = value; } }
        public bool UseContextKey { get { return Get("UseContextKey", false); } set { ViewState["UseContextKey"] = value; } }
        /// <summary>选中一项后调用的客户端函数名：f(textbox, { get_text(), get_value() })</summary>
        public string OnClientItemSelected { get { return Get("OnClientItemSelected", ""); } set { ViewState["OnClientItemSelected"] = value; } }
        [DefaultValue(true)] public bool Enabled { get { return Get("Enabled", true); } set { ViewState["Enabled"] = value; } }

        // 以下属性仅为接受标记中的设置，datalist 无法应用
        public string CompletionListCssClass { get; set; }
        public string CompletionListItemCssClass { get; set; }
        public string CompletionListHighlightedItemCssClass { get; set; }
        public bool FirstRowSelected { get; set; }

        Control Target()
        {
            // An empty or unfound TargetControlID gives null here, and OnPreRender and Render then
            // emit nothing. The real extender instead throws an InvalidOperationException when it
            // cannot find its target control.
            if (string.IsNullOrEmpty(TargetControlID)) return null;
            return FindControl(TargetControlID) ?? (Page == null ? null : Page.FindControl(TargetControlID));
        }

        string ListID { get { return ClientID + "_list"; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Control target = Target();
            if (!Enabled || target == null || Page == null) return;

            // 未给 ServicePath 时调用本页的页面方法
            string path = string.IsNullOrEmpty(ServicePath) ? Page.Request.FilePath : ResolveUrl(ServicePath);
            var o = new Dictionary<string, object>
            {
                { "target", target.ClientID },
                { "list", ListID },
                { "url", path.TrimEnd('/') + "/" + ServiceMethod },
                { "min", MinimumPrefixLength },
                { "count", CompletionSetCount },
                { "interval", CompletionInterval },
                { "cache", EnableCaching },
                { "delims", DelimiterCharacters ?? "" },
                { "useKey", UseContextKey },
                { "key", ContextKey ?? "" },
                { "selected", OnClientItemSelected ?? "" }
            };
            string json = new JavaScriptSerializer().Serialize(o).Replace("</", "<\\/");
            Page.ClientScript.RegisterClientScriptBlock(typeof(AutoCompleteExtender), "AutoCompleteX", Helper, true);
            Page.ClientScript.RegisterStartupScript(typeof(AutoCompleteExtender), ClientID, "AutoCompleteX.attach(" + json + ");\n", true);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!Enabled || Target() == null) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ListID);
            writer.RenderBeginTag("datalist");
            writer.RenderEndTag();
        }
    }
}
