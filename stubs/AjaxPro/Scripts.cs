// Stand-in for AjaxPro (AjaxPro.2.dll), which no package registry serves:
// the client scripts: a small core (AjaxPro.invoke) and, per registered type, a proxy object
// named by the type's full name with one function per [AjaxMethod].
using System;
using System.Reflection;
using System.Text;

namespace AjaxPro
{
    internal static class Scripts
    {
        // invoke(url, 方法名, 参数对象, 回调, context)：有回调则异步并调用 callback(res)，否则同步返回 res
        internal const string Core =
@"var AjaxPro = window.AjaxPro || {};
AjaxPro.ns = function (name) {
  var o = window, p = name.split('.');
  for (var i = 0; i < p.length; i++) o = o[p[i]] = o[p[i]] || {};
  return o;
};
AjaxPro.invoke = function (url, method, args, callback, context) {
  var x = new XMLHttpRequest(), async = typeof callback == 'function';
  function result() {
    var r;
    try { r = JSON.parse(x.responseText); }
    catch (e) { r = { value: null, error: { Message: 'HTTP ' + x.status + ' ' + x.statusText, Type: 'HttpError' } }; }
    r.context = context;
    return r;
  }
  x.open('POST', url, async);
  x.setRequestHeader('Content-Type', 'application/json; charset=utf-8');
  x.setRequestHeader('X-AjaxPro-Method', method);
  if (async) x.onreadystatechange = function () { if (x.readyState == 4) callback(result()); };
  x.send(JSON.stringify(args));
  return async ? x : result();
};
";

        /// <summary>类型的代理脚本</summary>
        internal static string Proxy(Type type, string url)
        {
            var sb = new StringBuilder();
            sb.Append("(function () {\nvar o = AjaxPro.ns(").Append(Json.Quote(type.FullName))
              .Append("), u = ").Append(Json.Quote(url)).Append(";\n");
            foreach (MethodInfo m in AjaxHandler.AjaxMethods(type))
            {
                ParameterInfo[] ps = m.GetParameters();
                sb.Append("o.").Append(m.Name).Append(" = function (");
                for (int i = 0; i < ps.Length; i++) sb.Append(i > 0 ? ", " : "").Append("a").Append(i);
                sb.Append(") { return AjaxPro.invoke(u, ").Append(Json.Quote(m.Name)).Append(", {");
                for (int i = 0; i < ps.Length; i++)
                    sb.Append(i > 0 ? ", " : "").Append(Json.Quote(ps[i].Name)).Append(": a").Append(i);
                sb.Append("}, arguments[").Append(ps.Length).Append("], arguments[").Append(ps.Length + 1).Append("]); };\n");
            }
            sb.Append("})();\n");
            return sb.ToString();
        }
    }
}
