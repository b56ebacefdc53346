using System;
using System.Web;

/// <summary>
/// 错误处理：转到显示错误信息的页面
/// </summary>
public class ErrorManager
{
    /// <summary>
    /// 转到错误页，显示 message（level 为错误级别）
    /// </summary>
    public void GoToErrorPage(int level, string message)
    {
        HttpContext.Current.Response.Redirect(VirtualPathUtility.ToAbsolute("~/ErrorPage.aspx") + "?level=" + level + "&msg=" + HttpUtility.UrlEncode(message), true);
    }
}
