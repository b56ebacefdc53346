/*
 * Checks the login session, looks up the hospital's parameter table by the session's HospitalID,
 * and copies the XML structured EMR and Word EMR settings into two hidden fields rendered with the
 * page.
 */
namespace Web.oDOCT
{
    using System;
    using System.Collections;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using AjaxPro;


    /// <summary>
    /// oDoct_OperateDetail类
    /// </summary>
    public class oDoct_OperateDetail : System.Web.UI.Page
    {
        private string strHospitalID = "";

        protected HtmlForm form1;
        protected HiddenField hidXMLEMR;
        protected HiddenField hidWordMR;

        #region Page_Load方法
        /// <summary>
        /// Page_Load方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            this.strHospitalID = Session["HospitalID"].ToString();
            Hashtable ht = BLL.Admin.Parameter.getParameterInfo("+", "", strHospitalID);
            // Each setting is tested for null before ToString, so a hospital lacking one keeps
            // that field's markup value instead of throwing.
            if (ht["采用XML结构化电子病历"] != null)
            {
                this.hidXMLEMR.Value = ht["采用XML结构化电子病历"].ToString();
            }
            if (ht["采用Word电子病历"] != null) { this.hidWordMR.Value = ht["采用Word电子病历"].ToString(); }
        }
        #endregion
    }
}
