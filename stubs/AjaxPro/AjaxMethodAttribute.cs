// Stand-in for AjaxPro (AjaxPro.2.dll), which no package registry serves:
// the attribute that marks a method callable from the page's script, and its session requirement.
using System;

namespace AjaxPro
{
    /// <summary>方法对 Session 的需求</summary>
    public enum HttpSessionStateRequirement
    {
        None,
        Read,
        ReadWrite
    }

    /// <summary>标记可由客户端脚本调用的方法（默认 ReadWrite：未声明却读 Session 的方法也拿得到 Session）</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class AjaxMethodAttribute : Attribute
    {
        public AjaxMethodAttribute()
        {
            RequireSessionState = HttpSessionStateRequirement.ReadWrite;
        }

        public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState)
        {
            RequireSessionState = requireSessionState;
        }

        public HttpSessionStateRequirement RequireSessionState { get; private set; }
    }
}
