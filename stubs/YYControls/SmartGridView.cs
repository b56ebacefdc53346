// Stand-in for YYControls (YYControls.dll, SmartGridView), which no package registry serves:
// the code uses only GridView members on it, so it is a plain GridView subclass.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace YYControls
{
    /// <summary>GridView 的子类；扩展功能未被调用，故不实现</summary>
    [ToolboxData("<{0}:SmartGridView runat=\"server\"></{0}:SmartGridView>")]
    public class SmartGridView : GridView
    {
    }
}
