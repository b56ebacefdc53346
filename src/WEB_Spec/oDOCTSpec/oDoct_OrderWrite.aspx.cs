/*
 * Holds the controls of the form-style order entry page (class, dosage unit, frequency,
 * administration, time and doctor fields); Page_Load is empty, so no server code runs when the
 * page loads.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using DAL;
using BLL.oDoct;
using BLL;
using YYControls;

namespace Web.oDOCT
{
    /// <summary>
    /// 开医嘱(窗体式)
    /// </summary>
    public class oDoct_OrderWrite : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected DropDownList drop_ClinicClass;
        protected DropDownList drop_Dosage_Unit;
        protected DropDownList drop_Order_Frequency;
        protected DropDownList drop_Administration;
        protected DropDownList drop_TimeUnit;
        protected DropDownList drop_DefaultTime;
        protected TextBox txt_OrderDoctor;

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
