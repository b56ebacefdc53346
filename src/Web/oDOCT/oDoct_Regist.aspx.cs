/*
 * Prepares a registration form on first load by filling three dropdowns with fee types, insurance
 * types and nations from the database. Fee type options also carry pricing and limit values from
 * their rows as HTML attributes, and nation options carry their two lookup codes, so each option
 * holds more than its displayed text. HospitalID is read from session on every request and filters
 * the fee and insurance lists.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;

namespace Web.oDOCT
{
    public partial class oDoct_Regist : System.Web.UI.Page
    {
        string HospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            HospitalID = Session["HospitalID"].ToString();
            if (!this.IsPostBack)
            {
                Bind();
                BindNation();
            }
        }

        /// <summary>
        /// 绑定相关医保信息
        /// </summary>
        public void Bind()
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + HospitalID + "'");
            // Only the first table of the returned set is used.
            DataSet ds = BLL.oDoct.oDoct_Main.getFeeType(al);
            DataTable dt = ds.Tables[0];
            //费别
            drop_FeeType.DataSource = dt;
            drop_FeeType.DataTextField = "FeeType";
            drop_FeeType.DataValueField = "FeeType";
            drop_FeeType.DataBind();

            // Attributes are set by position, relying on DataBind creating one item per row in row
            // order, so item i gets the values of row i.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                drop_FeeType.Items[i].Attributes.Add("PriceNumerator", dt.Rows[i]["PriceNumerator"].ToString());
                drop_FeeType.Items[i].Attributes.Add("PriceDenominator", dt.Rows[i]["PriceDenominator"].ToString());
                drop_FeeType.Items[i].Attributes.Add("PriceFlag", dt.Rows[i]["PriceFlag"].ToString());
                drop_FeeType.Items[i].Attributes.Add("InvoicePrintFlag", dt.Rows[i]["InvoicePrintFlag"].ToString());
                drop_FeeType.Items[i].Attributes.Add("ItemLimit", dt.Rows[i]["ItemLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("OutpDayLimit", dt.Rows[i]["OutpDayLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("ChronicDayLimit", dt.Rows[i]["ChronicDayLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("EmergencyDayLimit", dt.Rows[i]["EmergencyDayLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("RecipeCostLimit", dt.Rows[i]["RecipeCostLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("MaxMedicationAdvance", dt.Rows[i]["MaxMedicationAdvance"].ToString());
            }
            // The first fee type in the returned order becomes the default selection.
            drop_FeeType.SelectedIndex = 0;//默认自费
            //医保类型.
            DataTable dtInsuranceType = AdminBLL.oBill.obill_base.GetFeeTypeInur(HospitalID);
            //医保类型.
            drop_InsurType.DataSource = dtInsuranceType;
            drop_InsurType.DataTextField = "InsuranceType";
            // The option shows the insurance type name, but its posted value is a FeeType code,
            // the same kind of value drop_FeeType posts.
            drop_InsurType.DataValueField = "FeeType";
            drop_InsurType.DataBind();
        }
        #region 获取 绑定民族
        public static DataTable GetNation(string orderField, string orderAsc)
        {
            // The order field and direction are pasted into the ORDER BY text, and the code and
            // name columns are trimmed of surrounding spaces in the query itself.
            string strsql = "select NationNo,"
                        + "'NationCode'=ltrim(rtrim(NationCode)),"
                        + "'NationName'=ltrim(rtrim(NationName)),"
                        + "PhoneticCode,WangCode from G_S_Nation order by "
                        + orderField + "  " + orderAsc;

            DataTable dt = DAL.CBase.myDataTable(strsql);
            return dt;
        }
        private void BindNation()
        {
            // Nations are listed in PhoneticCode order.
            DataTable dtResult = GetNation("PhoneticCode", "asc");
            if (dtResult != null && dtResult.Rows.Count > 0)
            {
                ddlNation.DataSource = dtResult;
                ddlNation.DataTextField = "NationName";
                ddlNation.DataValueField = "NationName";
                ddlNation.DataBind();
            }
            // This loop runs before the placeholder is inserted, so item i still matches row i.
            for (int i = 0; i < dtResult.Rows.Count; i++)
            {
                ddlNation.Items[i].Attributes.Add("wangCode", dtResult.Rows[i]["wangCode"].ToString());
                ddlNation.Items[i].Attributes.Add("phoneticCode", dtResult.Rows[i]["phoneticCode"].ToString());
            }
            // The placeholder with an empty value goes in at index 0 and shifts the nations down
            // by one; its empty attributes keep every option carrying both keys.
            ListItem li = new ListItem("请选择...", "");
            ddlNation.Items.Insert(0, li);
            ddlNation.Items[0].Attributes.Add("wangCode", "");
            ddlNation.Items[0].Attributes.Add("phoneticCode", "");
        }
        #endregion
    }
}
