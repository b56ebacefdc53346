// Stand-in for AjaxPro (AjaxPro.2.dll), which no package registry serves:
// the handler factory for ~/ajaxpro/*.ashx. GET core.ashx gives the core script, GET
// "Namespace.Class,Assembly.ashx" the type's proxy script; a POST to the latter with header
// X-AjaxPro-Method calls that [AjaxMethod] with the JSON object's members as arguments (by
// parameter name), with the session, and answers {"value":...,"error":null|{"Message","Type"}}.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Compilation;
using System.Web.Script.Serialization;
using System.Web.SessionState;

namespace AjaxPro
{
    public class AjaxHandlerFactory : IHttpHandlerFactory
    {
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            string file = AjaxHandler.FileName(context.Request);
            if (string.Equals(requestType, "POST", StringComparison.OrdinalIgnoreCase))
            {
                // 按方法声明的 Session 需求选处理程序；找不到类型/方法时由处理程序报错
                Type type = AjaxHandler.FindType(file);
                MethodInfo m = type == null ? null : AjaxHandler.FindMethod(type, context.Request.Headers["X-AjaxPro-Method"], -1);
                var attr = m == null ? null : (AjaxMethodAttribute)m.GetCustomAttributes(typeof(AjaxMethodAttribute), true)[0];
                if (attr != null && attr.RequireSessionState == HttpSessionStateRequirement.Read) return new ReadOnlySessionAjaxHandler();
                if (attr != null && attr.RequireSessionState == HttpSessionStateRequirement.None) return new AjaxHandler();
                return new SessionAjaxHandler();
            }
            return new AjaxHandler();
        }

        public void ReleaseHandler(IHttpHandler handler) { }
    }

    public sealed class SessionAjaxHandler : AjaxHandler, IRequiresSessionState { }

    public sealed class ReadOnlySessionAjaxHandler : AjaxHandler, IReadOnlySessionState { }

    public class AjaxHandler : IHttpHandler
    {
        static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();

        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            HttpRequest req = context.Request;
            HttpResponse resp = context.Response;
            resp.ContentEncoding = Encoding.UTF8;
            resp.Cache.SetCacheability(HttpCacheability.NoCache);
            string file = FileName(req);

            if (req.HttpMethod != "POST")
            {
                resp.ContentType = "text/javascript";
                // Only core is served here as a fixed script. A GET for prototype.ashx or
                // converter.ashx falls through to FindType and gets a 404, whereas the real
                // AjaxPro serves those scripts as well.
                if (string.Equals(file, "core", StringComparison.OrdinalIgnoreCase))
                {
                    resp.Write(Scripts.Core);
                    return;
                }
                Type t = FindType(file);
                if (t == null)
                {
                    resp.StatusCode = 404;
                    resp.Write("// 找不到类型 " + file);
                    return;
                }
                resp.Write(Scripts.Proxy(t, VirtualPathUtility.ToAbsolute("~/" + Utility.HandlerFolder + Utility.GetFileName(t))));
                return;
            }

            resp.ContentType = "application/json";
            string json;
            try
            {
                json = "{\"value\":" + Json.Serialize(Invoke(context, file)) + ",\"error\":null}";
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                if (ex is ThreadAbortException) throw;   // Response.Redirect/End 照常结束请求
                json = "{\"value\":null,\"error\":{\"Message\":" + Json.Quote(ex.Message)
                     + ",\"Type\":" + Json.Quote(ex.GetType().FullName) + "}}";
            }
            resp.Write(json);
        }

        static object Invoke(HttpContext context, string file)
        {
            Type type = FindType(file);
            if (type == null) throw new InvalidOperationException("找不到 Ajax 类型：" + file);

            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            IDictionary args = null;
            if (body.Trim().Length > 0)
            {
                var js = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
                args = js.DeserializeObject(body) as IDictionary;
                if (args == null) throw new ArgumentException("请求体须为 JSON 对象");
            }
            if (args == null) args = new Hashtable();

            string name = context.Request.Headers["X-AjaxPro-Method"];
            MethodInfo m = FindMethod(type, name, args.Count);
            if (m == null) throw new MissingMethodException("类型 " + type.FullName + " 没有 Ajax 方法 " + name);

            ParameterInfo[] ps = m.GetParameters();
            var values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                object v = args.Contains(ps[i].Name) ? args[ps[i].Name] : null;
                try
                {
                    values[i] = Json.ToParameter(v, ps[i].ParameterType);
                }
                catch (Exception ex)
                {
                    throw new ArgumentException("参数 " + ps[i].Name + " 无法转换为 " + ps[i].ParameterType.Name + "：" + ex.Message, ex);
                }
            }
            // Ajax 方法多为页面类的实例方法：新建一个实例来调用
            object target = m.IsStatic ? null : Activator.CreateInstance(type, true);
            return m.Invoke(target, values);
        }

        /// <summary>请求路径的文件名（去掉 .ashx）：core 或 Namespace.Class,Assembly</summary>
        internal static string FileName(HttpRequest req)
        {
            string path = req.FilePath;
            string f = path.Substring(path.LastIndexOf('/') + 1);
            if (f.EndsWith(".ashx", StringComparison.OrdinalIgnoreCase)) f = f.Substring(0, f.Length - 5);
            return Uri.UnescapeDataString(f);
        }

        internal static IEnumerable<MethodInfo> AjaxMethods(Type type)
        {
            return type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                       .Where(m => m.IsDefined(typeof(AjaxMethodAttribute), true));
        }

        /// <summary>按名找 [AjaxMethod]；重名时优先参数个数相同者</summary>
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (string.IsNullOrEmpty(name)) return null;
            MethodInfo[] ms = AjaxMethods(type).Where(m => m.Name == name).ToArray();
            return ms.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? ms.FirstOrDefault();
        }

        /// <summary>由 "Namespace.Class,Assembly" 找类型：先 Type.GetType，再查已加载及引用的程序集</summary>
        internal static Type FindType(string name)
        {
            if (string.IsNullOrEmpty(name) || name.Equals("core", StringComparison.OrdinalIgnoreCase)) return null;
            Type found;
            if (Types.TryGetValue(name, out found)) return found;

            // 先按大小写精确查找：同一程序集可有只差大小写的类型（oDoct_hosApplication 页与 oDoct_HosApplication 处理程序）
            try { found = Type.GetType(name, false, false) ?? Type.GetType(name, false, true); } catch (Exception) { found = null; }
            if (found == null)
            {
                string full = name.Split(',')[0].Trim();
                var asms = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
                try
                {
                    foreach (Assembly a in BuildManager.GetReferencedAssemblies()) asms.Add(a);
                }
                catch (Exception) { }
                foreach (Assembly a in asms)
                {
                    try { found = a.GetType(full, false, false) ?? a.GetType(full, false, true); } catch (Exception) { found = null; }
                    if (found != null) break;
                }
            }
            if (found == null) return null;   // 无 [AjaxMethod] 的已注册类型照样有（空的）代理脚本
            Types[name] = found;
            return found;
        }
    }
}
