/*
 * A title-bar user control: Add queues (title, script) pairs in call order, and Render writes them
 * into one div, as plain spans or as links whose onclick runs the script.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

namespace Web.UserCtrl
{
    /// <summary>
    /// 页面标题栏：Add(标题, 脚本) 显示标题，脚本非空时点击标题执行该脚本
    /// </summary>
    public partial class TitleTool : System.Web.UI.UserControl
    {
        /// <summary>
        /// The list is not kept in ViewState, so Add must be called again on every request before
        /// Render.
        /// </summary>
        private readonly List<string[]> items = new List<string[]>();

        public void Add(string title, string script)
        {
            items.Add(new string[] { title, script });
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"TitleTool\">");
            foreach (string[] item in items)
            {
                // The title is HTML-encoded and the script attribute-encoded, so quotes in either
                // cannot end the tag or attribute early.
                if (string.IsNullOrEmpty(item[1]))
                    writer.Write("<span>" + HttpUtility.HtmlEncode(item[0]) + "</span>");
                else
                    writer.Write("<a href=\"javascript:void(0)\" onclick=\"" + HttpUtility.HtmlAttributeEncode(item[1]) + "\">" + HttpUtility.HtmlEncode(item[0]) + "</a>");
            }
            writer.Write("</div>");
        }
    }
}
