/*
 * Page that checks the login session and registers itself with AjaxPro, so browser script can call
 * its two AJAX methods. GetTemplateDetail returns a template's detail for prescriptions when
 * TabFlag is "1" and for treatments for any other value. It adds fee data only when asked.
 * GetDailyOrderDetail does the same for long-term order templates and always fetches fees. Both
 * methods return the detail and fee strings joined by '@'. On any exception they put a prompt
 * carrying the error message in place of the detail.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using BLL.oDoct;
using DAL;
using BLL.Admin;
namespace Web.oDOCT
{
    public partial class oDoct_TempleteListTree : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");//登录验证
            HisControl.HisLogin.SetHeaderNoCache();//设置CacheControl="no-cache"
            // Without this registration, the page's client script cannot reach the AjaxPro methods
            // below.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_TempleteListTree));
            
        }
        /// <summary>
        /// Returns detail and fees joined by '@'. When TempFeeFlag is not "1", the result is the
        /// detail text followed by a bare '@'.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetTemplateDetail(string TabFlag, string TempNo, string TempDetailNo, string FeeType, string TempFeeFlag, string DefaultDrugStock)
        {
            string htmlModel = "";
            string FeeStr = "";
            if (TabFlag.Equals("1"))//获取处方的模板明细
            {
                try
                {
                    htmlModel = oDoct_Template.GetDrugTemplateDetail(TempNo, TempDetailNo, HttpContext.Current.Session["HospitalID"].ToString());
                    #region 费用
                    if (TempFeeFlag == "1")//费用带入
                    {
                        // The session hospital ID is passed for three parameters, followed by the
                        // default drug stock.
                        FeeStr = oDoct_Template.GetTempFee(TempNo, TempDetailNo, FeeType,
                                        HttpContext.Current.Session["HospitalID"].ToString(),
                                        HttpContext.Current.Session["HospitalID"].ToString(),
                                        HttpContext.Current.Session["HospitalID"].ToString(),
                                        DefaultDrugStock);

                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    // FeeStr is assigned only after both calls succeed, so on any failure the fee
                    // part after '@' stays empty.
                    htmlModel = "中科友情提示：" + ex.Message + "\n" + ex.InnerException;
                }
            }
            else//获取处置的模板明细
            {
                try
                {
                    htmlModel = oDoct_Template.GetClinicTemplateDetail(TempNo, TempDetailNo, HttpContext.Current.Session["HospitalID"].ToString());
                    #region 费用
                    if (TempFeeFlag == "1")//费用带入
                    {
                        // Unlike the prescription branch, the treatment fee call takes no drug
                        // stock argument.
                        FeeStr = oDoct_Template.GetClinicTempFee(TempNo, TempDetailNo, FeeType,
                                        HttpContext.Current.Session["HospitalID"].ToString(),
                                        HttpContext.Current.Session["HospitalID"].ToString(),
                                        HttpContext.Current.Session["HospitalID"].ToString());

                    }
                    #endregion

                }
                catch (Exception ex)
                {
                    htmlModel = "中科友情提示：" + ex.Message + "\n" + ex.InnerException;
                }
            }
            return htmlModel + "@" + FeeStr;
        }

        //获取长期医嘱的模板明细
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetDailyOrderDetail(string TempNo, string FeeType, string DefaultDrugStock)
        {
            string htmlModel = "";
            string FeeStr = "";
            try
            {
                htmlModel = oDoct_Template.GetDrugDailyDetail(TempNo, HttpContext.Current.Session["HospitalID"].ToString());

                #region 费用
                // Fees are fetched here regardless of any flag. This call passes the session's
                // worker ID as well as the hospital ID.
                FeeStr = oDoct_Template.GetDrugDailyFeeDetail(TempNo, FeeType,
                                HttpContext.Current.Session["WorkerID"].ToString(),
                                DefaultDrugStock,
                                HttpContext.Current.Session["HospitalID"].ToString());

                #endregion
            }
            catch (Exception ex)
            {
                htmlModel = "中科友情提示：" + ex.Message + "\n" + ex.InnerException;
            }
            return htmlModel + "@" + FeeStr;
        }
    }
}
