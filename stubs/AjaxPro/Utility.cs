// Stand-in for AjaxPro (AjaxPro.2.dll), which no package registry serves:
// Utility.RegisterTypeForAjax, which adds to the current page the <script> includes of the core
// script and of the type's proxy, both served by AjaxHandlerFactory under ~/ajaxpro/.
using System;
using System.Web;
using System.Web.UI;

namespace AjaxPro
{
    public static class Utility
    {
        internal const string HandlerFolder = "ajaxpro/";
        internal const string CoreFile = "core.ashx";

        /// <summary>为正在执行的页面注册类型的 Ajax 代理脚本（每页每类型一次；Server.Transfer 时为转入的页面）</summary>
        public static void RegisterTypeForAjax(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            HttpContext ctx = HttpContext.Current;
            Page page = ctx == null ? null : ctx.CurrentHandler as Page;
            if (page == null) return;
            RegisterTypeForAjax(type, page);
        }

        public static void RegisterTypeForAjax(Type type, Page page)
        {
            ClientScriptManager cs = page.ClientScript;
            if (!cs.IsClientScriptIncludeRegistered(typeof(Utility), "ajaxpro.core"))
                cs.RegisterClientScriptInclude(typeof(Utility), "ajaxpro.core", page.ResolveUrl("~/" + HandlerFolder + CoreFile));
            string key = "ajaxpro." + type.FullName;
            if (!cs.IsClientScriptIncludeRegistered(typeof(Utility), key))
                cs.RegisterClientScriptInclude(typeof(Utility), key, page.ResolveUrl("~/" + HandlerFolder + GetFileName(type)));
        }

        /// <summary>类型对应的文件名：Namespace.Class,Assembly.ashx</summary>
        internal static string GetFileName(Type type)
        {
            return HttpUtility.UrlPathEncode(type.FullName + "," + type.Assembly.GetName().Name) + ".ashx";
        }
    }
}
