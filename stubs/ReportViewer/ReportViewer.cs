// Stand-in for Microsoft.Reporting.WebForms (Microsoft.ReportViewer.WebForms.dll, ReportViewer),
// which no package registry serves and Mono lacks: the viewer renders the rows of its local
// report's data sources as plain HTML tables (a caption per data source name, headers from the
// column names). LocalReport.ReportPath is kept but the .rdlc layout is NOT interpreted, and the
// data sources are not kept across postbacks (set them in the request that shows the report).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Reporting.WebForms
{
    /// <summary>报表查看器：按数据源逐个输出表格</summary>
    [ToolboxData("<{0}:ReportViewer runat=\"server\"></{0}:ReportViewer>")]
    public class ReportViewer : WebControl
    {
        readonly LocalReport localReport = new LocalReport();

        public ReportViewer() : base(HtmlTextWriterTag.Div) { }

        [Browsable(false)]
        public LocalReport LocalReport { get { return localReport; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (ReportDataSource ds in localReport.DataSources)
            {
                DataTable table = ds.Value as DataTable;
                if (table == null && ds.Value is DataView) table = ((DataView)ds.Value).ToTable();
                if (table == null) continue;

                writer.AddAttribute(HtmlTextWriterAttribute.Border, "1");
                writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
                writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "3");
                writer.RenderBeginTag(HtmlTextWriterTag.Table);
                writer.RenderBeginTag(HtmlTextWriterTag.Caption);
                writer.WriteEncodedText(ds.Name ?? "");
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.Thead);
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (DataColumn c in table.Columns)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Th);
                    writer.WriteEncodedText(c.ColumnName);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.Tbody);
                foreach (DataRow r in table.Rows)
                {
                    if (r.RowState == DataRowState.Deleted) continue;
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    foreach (DataColumn c in table.Columns)
                    {
                        writer.RenderBeginTag(HtmlTextWriterTag.Td);
                        writer.WriteEncodedText(Convert.ToString(r[c]));
                        writer.RenderEndTag();
                    }
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>本地报表：报表路径（只保存不解析）与数据源</summary>
    public class LocalReport
    {
        readonly ReportDataSourceCollection dataSources = new ReportDataSourceCollection();

        public string ReportPath { get; set; }

        public ReportDataSourceCollection DataSources { get { return dataSources; } }

        /// <summary>查看器在输出时读取数据源，这里无需另做处理</summary>
        public void Refresh() { }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource> { }

    /// <summary>报表数据源：名称与数据表</summary>
    public sealed class ReportDataSource
    {
        public ReportDataSource(string name, DataTable dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
