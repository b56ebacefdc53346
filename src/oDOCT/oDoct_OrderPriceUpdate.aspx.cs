/*
 * On first load, fills the price-class drop-down and copies the session department name and ID
 * into hidden fields for client script. Postbacks only repeat the session check and no-cache
 * header.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using YYControls;
using BLL;
using AjaxPro;
namespace Web.oDOCT
{
    public partial class oDoct_OrderPriceUpdate : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            if (!Page.IsPostBack)
            {
                Bind();
                // Set only on first load, these values still reach the server on postbacks because
                // hidden fields post their values back.
                txt_OrderDept.Value = Session["DeptName"].ToString();
                h_DeptID.Value = Session["DeptID"].ToString();
            }
        }
        public void Bind()
        {
            DataTable dt = BLL.oDoct.oDoct_Main.GetPriceClass();
            drop_PriceClass.DataSource = dt;
            drop_PriceClass.DataTextField = "ClassName";
            drop_PriceClass.DataValueField = "ClassCode";
            drop_PriceClass.DataBind();
        
        }
    }
}
