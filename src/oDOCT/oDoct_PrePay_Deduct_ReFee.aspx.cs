/*
 * Builds the HTML table rows for refunding a prepaid deduction. The rows are keyed by the
 * DeductionNo, PatientID, VisitNo and RecipeNo query values. Page_Load registers oDoct_Fee_Affirm
 * with AjaxPro so client script can call it. On the first load only, it stores the outpatient
 * rounding rule in a hidden field and fills strRefeeInfo through BindRefeeInfo. On postbacks
 * strRefeeInfo stays empty.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using HisControl;
using DAL;
using BLL.oDOCTBLL;
namespace oDOCT
{
    public partial class oDoct_PrePay_Deduct_ReFee : System.Web.UI.Page
    {
        public string HospitalID = "";
        /// <summary>
        /// Holds the accumulated &lt;tr&gt; markup. It is public so the page can output it.
        /// </summary>
        public string strRefeeInfo = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // Registered on every request, postbacks included, so the AjaxPro client proxy is
            // always emitted.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Fee_Affirm));
            HospitalID = Session["HospitalID"].ToString();
            // All four query values are required. A missing one throws before the postback check.
            string DeductionNo = Request.QueryString["DeductionNo"].ToString();
            string PatientID = Request.QueryString["PatientID"].ToString();
            string VisitNo = Request.QueryString["VisitNo"].ToString();
            string RecipeNo = Request.QueryString["RecipeNo"].ToString();
            if (!IsPostBack)
            {
                //根据扣费单，病人ID，就诊标示，处方号调出符合要求的患者处方以及处方相关信息。
                System.Collections.Hashtable HT = BLL.Admin.Parameter.getParameterInfo("oBill", "", HospitalID);
                h_System_Money.Value = HT["门诊收费舍入原则"].ToString();
                BindRefeeInfo(DeductionNo, PatientID, VisitNo, RecipeNo, HospitalID);
            }
        }
        /// <summary>
        /// Each detail row becomes one &lt;tr&gt;. Its lowercase attributes carry the row's data
        /// for client script, followed by twelve cells. Amount appears three times: as an
        /// attribute, as a read-only cell and as an editable input.
        /// </summary>
        private void BindRefeeInfo(string DeductionNo, string PatientID, string VisitNo, string RecipeNo, string HospitalID)
        {
            DataTable dt = oDoct_Deduc.GetRefeeRecipeDetail(DeductionNo, PatientID, VisitNo, RecipeNo, HospitalID);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                DataRow r = dt.Rows[i];
                // The input IDs are numbered by row, so row 0 gets txt_newAmount0. Each input
                // starts at the original Amount and calls UpdateMoney() when it loses focus.
                string amountInput = "<input id='txt_newAmount" + i + "' type='text' style='width:50px' value='" + r["Amount"] + "' onblur='UpdateMoney();' isblur='1'/>";
                strRefeeInfo += "<tr heigth='50px' visitno='" + r["VisitNo"].ToString() + "' recipeno='" + r["RecipeNo"].ToString() + "' recipesubno ='" + r["RecipeSubNo"].ToString() +
                    "' priceclass='" + r["PriceClass"].ToString() + "' pricecode='" + r["PriceCode"].ToString() + "' pricename='" + r["PriceName"].ToString() + "' pricespec='" + r["PriceSpec"].ToString() +
                    "' unit='" + r["Unit"].ToString() + "' amount='" + r["Amount"].ToString() + "' itemset='" + r["ItemSet"].ToString() + "' price='" + r["Price"].ToString() + "' cost='" + r["Cost"].ToString() + "' fee='" + r["Fee"].ToString() + "'>";
                strRefeeInfo += "<td align='center'>" + r["RecipeNo"].ToString() + "</td>" +
                            "<td align='center'>" + r["RecipeSubNo"].ToString() + "</td>" +
                            "<td align='center'>" + r["ClassName"].ToString() + "</td>" +
                            "<td align='center'>" + r["PriceName"].ToString() + "</td>" +
                            "<td align='center'>" + r["PriceSpec"].ToString() + "</td>" +
                            "<td align='center'>" + r["Unit"].ToString() + "</td> " +
                            "<td align='center'>" + r["Price"].ToString() + "</td> " + 
                            "<td align='center'>" + r["Amount"].ToString() + "</td>" +
                            "<td align='center'>" + amountInput + "</td>" +
                            "<td align='center'>" + r["ItemSet"].ToString() + "</td>" +
                            "<td>" + r["Cost"].ToString() + "</td>" +
                            "<td>" + r["Fee"].ToString() + "</td>";
                // Rows are appended one after another, so the final string holds every row in the
                // order the query returned them.
                strRefeeInfo += "</tr>";
            }
        }
    }
}
