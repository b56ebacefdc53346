/*
 * Checks the login session on every load and, on first load only, copies the session's hospital,
 * department and worker IDs into hidden fields rendered with the page.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DAL;
using System.Data.SqlClient;
using YYControls;

namespace Web.oDOCT
{
    public partial class oDoct_VisitSymptom : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");//登录验证
            // Postbacks skip this and keep the posted-back values.
            if (!Page.IsPostBack)
            { 
                hid_Hospitalid.Value = Session["HospitalID"].ToString();
                hid_deptid.Value = Session["DeptID"].ToString();
                hid_Operator.Value = Session["WorkerID"].ToString(); 
            }

        }

    }
}
