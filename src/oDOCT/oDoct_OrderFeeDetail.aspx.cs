/*
 * Loads outpatient fee details for one clinic item, and the system's outpatient rounding rule,
 * into hidden fields for client script. On the first request it reads ClinicClass, ClinicCode and
 * FeeType from the query string. It builds a price parameter string and asks
 * oDoct_Main.GetPriceParam for the details, using the hospital and ordering department taken from
 * the session.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using BLL.oDoct;

namespace Web.oDOCT
{
    /// <summary>
    /// oDoct_OrderFeeDetail 的摘要说明
    /// </summary>
    public partial class oDoct_OrderFeeDetail : System.Web.UI.Page
    {
        #region 全局变量
        string HospitalID = "";
        string OrderDeptID = "";
        string OrderDeptName = "";
        #endregion
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession();  //护士站通过session验证是否登陆
            HisControl.HisLogin.SetHeaderNoCache();             //设置页面不缓存

            // Department values are read only when a hospital ID is in the session; otherwise all
            // three stay empty and are still passed to the BLL.
            if (Session["HospitalID"] != null)
            {
                HospitalID = Session["HospitalID"].ToString().Trim();
                OrderDeptID = Session["DeptID"].ToString().Trim();
                OrderDeptName = Session["DeptName"].ToString().Trim();
            }
            if (this.Page.IsPostBack != true)
            {
                string sClinicClass = Request.QueryString["ClinicClass"].ToString().Trim();
                string sClinicCode = Request.QueryString["ClinicCode"].ToString().Trim();
                string sFeeType = Request.QueryString["FeeType"].ToString().Trim();
                GetOrderFee(sClinicClass, sClinicCode,sFeeType);
                GetSystemMoney();
            }
        }


        private void GetOrderFee(string ClinicClass, string ClinicCode, string FeeType)
        {
            // For ClinicClass "A" and ClinicCode "001" this yields "-1,-1,A,001"; the trailing "1"
            // below fills the same slot the temp-prices handler fills from its Flag field.
            string strOrdParam = "-1,-1," + ClinicClass + "," + ClinicCode;
            string strPrice = BLL.oDoct.oDoct_Main.GetPriceParam(strOrdParam, FeeType, OrderDeptID, OrderDeptName, HospitalID, "1");
            h_FeeDetail.Value = strPrice;
        }

        /// <summary>
        /// 得到系统设置的门诊收费舍入原则
        /// </summary>
        public void GetSystemMoney()
        {
            try
            {
                //得到门诊系统管理中存储的门诊收费舍入原则
                System.Collections.Hashtable ht = BLL.Admin.Parameter.getParameterInfo("oBill", "", HospitalID);
                // A missing key gives null, so ToString throws and the catch wraps it.
                h_System_Money.Value = ht["门诊收费舍入原则"].ToString();
            }
            catch (Exception ex)
            {
                // The '$' separates the readable text from the inner exception, the format the
                // drug-template handler splits on when logging.
                throw new ApplicationException("中科友情提示：" + ex.Message + "$\n" + ex.InnerException, ex);
            }
        }
    }
}
