// Stand-in for YYControls (YYControls.dll, SmartGridView), which no package registry serves:
// the code uses only GridView members on it, so it is a GridView subclass. One difference of Mono's
// GridView from .NET's is evened out: while .NET binds, Rows holds the data rows bound so far
// (a RowDataBound handler reads the earlier rows); Mono's keeps the rows of the previous binding.
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace YYControls
{
    /// <summary>GridView 的子类；扩展功能未被调用，故不实现</summary>
    [ToolboxData("<{0}:SmartGridView runat=\"server\"></{0}:SmartGridView>")]
    public class SmartGridView : GridView
    {
        private ArrayList bound;   // 绑定进行中时已绑定的数据行

        protected override void PerformDataBinding(IEnumerable data)
        {
            bound = new ArrayList();
            try { base.PerformDataBinding(data); }
            finally { bound = null; }
        }

        protected override void OnRowDataBound(GridViewRowEventArgs e)
        {
            base.OnRowDataBound(e);
            if (bound != null && e.Row.RowType == DataControlRowType.DataRow)
                bound.Add(e.Row);
        }

        public override GridViewRowCollection Rows
        {
            get { return bound != null ? new GridViewRowCollection(bound) : base.Rows; }
        }
    }
}
