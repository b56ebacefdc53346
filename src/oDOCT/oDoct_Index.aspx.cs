/*
 * The entry page of the outpatient doctor workstation for one visit. On the first load it works
 * out fee-collection rights and reads the entrance mode from the posted form or the query string.
 * It builds the patient-queue URL with the parameters that mode needs and stores the registration
 * ID. It then sets the title and fills the fee type, insurance type and nation dropdowns.
 * PatientQueueSrc and EntranceFlag are saved in ViewState and restored on postbacks. Errors in the
 * main setup go to ErrorManager.GoToErrorPage. External URLs for the data-gathering and
 * chronic-disease systems are copied into hidden fields.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace Web.oDOCT
{
    public partial class oDoct_Index : System.Web.UI.Page
    {
        /// <summary>
        /// The URL of the patient-queue page. It is built on the first load and read back from
        /// ViewState on postbacks.
        /// </summary>
        public string PatientQueueSrc = "";

        public string HospitalID = "";
        public string EntranceFlag = "";
        /// <summary>
        /// Keeps "0" until the first load replaces it with the first value of the "use visit card"
        /// parameter for the hospital.
        /// </summary>
        public string strCardFlag = "0";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // A false return from the client Flush() function stops the refresh postback.
            btn_Reflush.Attributes.Add("onclick", "return Flush();");
            HospitalID = Session["HospitalID"].ToString();

            if (!this.Page.IsPostBack)
            {
                // Checks whether G_B_Dept has a row for this hospital and the session department
                // with ClinicFlag '7'. The result feeds the fee-rights test below.
                String[] DeptTable = { "G_B_Dept" };
                ArrayList DeptWhere = new ArrayList();
                DeptWhere.Add("HospitalID = '" + HospitalID + "'");
                DeptWhere.Add("DeptID = '" + Session["DeptID"].ToString() + "'");  
                DeptWhere.Add("ClinicFlag = '7'");
                var ClinDept = BLL.BLL.ExitOrNot(DeptTable, DeptWhere);

                var user = new BLL.Admin.UserPower();
                // Gets the account's rights string for the oBill module.
                var accRight = user.getSysRights(Session["AccountID"].ToString().Trim(), "oBill", HospitalID);

                // Fee rights are "1" only when all three checks pass: the current department is
                // the one the user belongs to, the department check found a row, and the rights
                // string contains the comma-delimited entry ",收费,". Otherwise the rights are "0".
                if (Session["DeptID"].ToString() == Session["BelongToDeptID"].ToString() && ClinDept!=false && accRight.IndexOf(",收费,") >= 0)
                {
                    h_FeeRights.Value = "1";
                }
                else
                {
                    h_FeeRights.Value = "0";
                }

                strCardFlag = BLL.Admin.Parameter.GetParameterValue("使用就诊卡标志", HospitalID)[0];
                try
                {
                    // The posted h_EntranceFlag wins. Without it, the query h_EntranceFlag is used
                    // only when it equals "5", and otherwise the query EntranceFlag is used. A
                    // missing value throws, and the catch below sends the user to the error page.
                    if (Request.Form["h_EntranceFlag"] == null)
                    {
                        if (Request.QueryString["h_EntranceFlag"] == "5")
                        {
                            EntranceFlag = Request.QueryString["h_EntranceFlag"].ToString().Trim();
                        }
                        else {
                            EntranceFlag = Request.QueryString["EntranceFlag"].ToString().Trim();
                        }
                    }
                    else
                    {
                        EntranceFlag = Request.Form["h_EntranceFlag"].ToString().Trim();
                    }
                    h_EntranceFlag.Value = EntranceFlag;
                    string RegistID = "";
                    if (EntranceFlag.Equals(4))
                    {
                        PatientQueueSrc = "oDoct_PatientQueue.aspx?EntranceFlag=" + EntranceFlag;
                    }
                    else
                    {
                        PatientQueueSrc = "oDoct_PatientQueue.aspx?EntranceFlag=" + EntranceFlag + "&";
                    }
                    // Modes 1 and 2 take the visit date, time slice and registration from the
                    // posted form. Mode 1 also adds the station. For example, mode 1 with Station
                    // 3, TimeSlice AM and RegistID R1 gives
                    // "oDoct_PatientQueue.aspx?EntranceFlag=1&Station=3&VisitDate=...&TimeSlice=AM&RegistID=R1".
                    if (EntranceFlag.Equals("1") || EntranceFlag.Equals("2"))
                    {
                        string VisitDate = Request.Form["txt_VisitDate"];
                        string TimeSlice = "";
                        if (Request.Form["drop_TimeSlice"] != null && Request.Form["drop_TimeSlice"] != "")
                        {
                            TimeSlice = Request.Form["drop_TimeSlice"].ToString().Trim();
                        }
                        if (EntranceFlag.Equals("1"))
                        {
                            string Station = Request.Form["drop_Station"].ToString().Trim();
                            PatientQueueSrc = PatientQueueSrc + "Station=" + Station + "&";
                        }
                        PatientQueueSrc = PatientQueueSrc + "VisitDate=" + VisitDate + "&";
                        PatientQueueSrc = PatientQueueSrc + "TimeSlice=" + Server.UrlEncode(TimeSlice) + "&";
                        // The dropdown value arrives URL-encoded, so it is decoded here. It is
                        // encoded again when it is appended to the URL.
                        RegistID = Server.UrlDecode(Request.Form["drop_RegistID"].ToString().Trim());
                        h_RegistID.Value = RegistID;
                    }
                    // Mode 3 adds no date or time slice. Only the directly chosen registration is
                    // appended.
                    if (EntranceFlag.Equals("3"))
                    {
                        RegistID = Request.Form["drop_DirectRegistID"].ToString().Trim();
                        h_RegistID.Value = RegistID;
                    }
                    // Mode 5 takes everything from the query string. The other visit's number goes
                    // into h_OtherVisitNo for the page script. Here TimeSlice is appended without
                    // URL-encoding.
                    if (EntranceFlag.Equals("5"))
                    {

                        RegistID = Request.QueryString["RegistID"].ToString().Trim();
                        h_RegistID.Value = RegistID;
                        h_OtherVisitNo.Value = Request.QueryString["VisitNo"].ToString().Trim();


                        string VisitDate = Request.QueryString["VisitDate"].ToString().Trim();
                        string TimeSlice = Request.QueryString["TimeSlice"].ToString().Trim();
                        PatientQueueSrc = PatientQueueSrc + "VisitDate=" + VisitDate + "&";
                        PatientQueueSrc = PatientQueueSrc + "TimeSlice=" + TimeSlice + "&";
                    }
                    // Every mode except 4 ends the URL with the URL-encoded RegistID and keeps the
                    // RegistID in ViewState.
                    if (!EntranceFlag.Equals("4"))
                    {
                        this.ViewState["RegistID"] = RegistID;
                        PatientQueueSrc = PatientQueueSrc + "RegistID=" + Server.UrlEncode(RegistID);
                    }
                    this.ViewState["PatientQueueSrc"] = PatientQueueSrc;
                    if (EntranceFlag == "1")
                    {
                        TitleTool1.Add("分诊接诊", "");
                    }
                    if (EntranceFlag == "2")
                    {
                        TitleTool1.Add("挂号接诊", "");
                    }
                    if (EntranceFlag == "3")
                    {
                        TitleTool1.Add("直接就诊", "");
                    }
                    if (EntranceFlag == "4")
                    {
                        TitleTool1.Add("会诊就诊", "");
                    }
                    if (EntranceFlag == "5")
                    {
                        TitleTool1.Add("转诊登记", "");
                    }
                    // These lookups fill hidden fields and dropdowns that are only bound on the
                    // first load.
                    GetSystemMoney();
                    Bind();
                    BindNation();
                }

                catch (Exception ex)
                {
                    ErrorManager l_ErrorManager = new ErrorManager();
                    l_ErrorManager.GoToErrorPage(1, ex.Message);
                }


                // Saved after the try block so that the postback branch at the bottom can restore
                // both values.
                this.ViewState["PatientQueueSrc"] = PatientQueueSrc;
                this.ViewState["EntranceFlag"] = EntranceFlag;

                // A missing parameter key becomes an empty string instead of throwing.
                System.Collections.Hashtable ht = BLL.Admin.Parameter.getParameterInfo("+", "", Session["HospitalID"].ToString());

                this.h_Gather.Value = ht["数据采集系统URL"] == null ? "" : ht["数据采集系统URL"].ToString();
                h_Chronic.Value = ht["慢病系统接口URL"] == null ? "" : ht["慢病系统接口URL"].ToString();
            }
            else
            {
                // On a postback the state comes only from ViewState. If these keys were never
                // stored, ToString throws here.
                PatientQueueSrc = this.ViewState["PatientQueueSrc"].ToString().Trim();
                EntranceFlag = this.ViewState["EntranceFlag"].ToString().Trim();
            }

            // Registers a startup call to the client SetScriptStyle() function on every request,
            // postbacks included.
            this.Page.RegisterStartupScript("Hide", "<script>SetScriptStyle()</script>");
        }
       
        /// <summary>
        /// Fills the fee-type dropdown for the hospital. Each item carries its pricing and limit
        /// columns as HTML attributes for client script. Item i matches row i because DataBind
        /// creates one item per row, in order. The first fee type is then selected. The insurance
        /// dropdown shows InsuranceType as its text and uses FeeType as its value.
        /// </summary>
        public void Bind()
        {
            ArrayList alColName = new ArrayList();
            alColName.Add("HospitalID='" + HospitalID + "'");
            DataSet feedataset = BLL.oDoct.oDoct_Main.getFeeType(alColName);
            DataTable feeType = feedataset.Tables[0];
            drop_FeeType.DataSource = feeType;
            drop_FeeType.DataTextField = "FeeType";
            drop_FeeType.DataValueField = "FeeType";
            drop_FeeType.DataBind();
            for (int i = 0; i < feeType.Rows.Count; i++)
            {
                drop_FeeType.Items[i].Attributes.Add("PriceNumerator", feeType.Rows[i]["PriceNumerator"].ToString());
                drop_FeeType.Items[i].Attributes.Add("PriceDenominator", feeType.Rows[i]["PriceDenominator"].ToString());
                drop_FeeType.Items[i].Attributes.Add("PriceFlag", feeType.Rows[i]["PriceFlag"].ToString());
                drop_FeeType.Items[i].Attributes.Add("InvoicePrintFlag", feeType.Rows[i]["InvoicePrintFlag"].ToString());
                drop_FeeType.Items[i].Attributes.Add("ItemLimit", feeType.Rows[i]["ItemLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("OutpDayLimit", feeType.Rows[i]["OutpDayLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("ChronicDayLimit", feeType.Rows[i]["ChronicDayLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("EmergencyDayLimit", feeType.Rows[i]["EmergencyDayLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("RecipeCostLimit", feeType.Rows[i]["RecipeCostLimit"].ToString());
                drop_FeeType.Items[i].Attributes.Add("MaxMedicationAdvance", feeType.Rows[i]["MaxMedicationAdvance"].ToString());

            }

            drop_FeeType.SelectedIndex = 0;

            DataTable dtInsuranceType = AdminBLL.oBill.obill_base.GetFeeTypeInur(HospitalID);
            drop_InsurType.DataSource = dtInsuranceType;
            drop_InsurType.DataTextField = "InsuranceType";
            drop_InsurType.DataValueField = "FeeType";
            drop_InsurType.DataBind();

           
        }
        /// <summary>
        /// Copies the outpatient fee rounding rule from the oBill parameters into a hidden field.
        /// If the key is absent, ToString throws.
        /// </summary>
        public void GetSystemMoney()
        {
            System.Collections.Hashtable HT = BLL.Admin.Parameter.getParameterInfo("oBill", "", HospitalID);
            h_System_Money.Value = HT["门诊收费舍入原则"].ToString();
        }

        /// <summary>
        /// 绑定民族
        /// </summary>
        private void BindNation()
        {
            // Binds nation names sorted by PhoneticCode ascending. Each item gets wangCode and
            // phoneticCode attributes. A "请选择..." placeholder with an empty value and empty
            // attributes is then inserted at index 0, which shifts every nation down by one.
            DataTable dt = GetNation("PhoneticCode", "asc");

            if (dt != null && dt.Rows.Count > 0)
            {
                ddlNation.DataSource = dt;
                ddlNation.DataTextField = "NationName";
                ddlNation.DataValueField = "NationName";
                ddlNation.DataBind();
            }

            for (int i = 0; i <= dt.Rows.Count - 1; i++)
            {
                ddlNation.Items[i].Attributes.Add("wangCode", dt.Rows[i]["WangCode"].ToString());
                ddlNation.Items[i].Attributes.Add("phoneticCode", dt.Rows[i]["PhoneticCode"].ToString());
            }

            ListItem item = new ListItem("请选择...", "");
            ddlNation.Items.Insert(0, item);

            ddlNation.Items[0].Attributes.Add("wangCode", "");
            ddlNation.Items[0].Attributes.Add("phoneticCode", "");
        }
       
        #region 获取民族信息
        /// <summary>
        /// Only a plain identifier is accepted as the sort column, and only asc or desc in any case
        /// as the direction. Anything else falls back to PhoneticCode and to an empty direction,
        /// which is the database's default order. For example, ("Nation Name", "up") yields "order
        /// by PhoneticCode  ". The direction is inserted as passed, untrimmed.
        /// </summary>
        public static DataTable GetNation(string orderField,string orderAsc)
        {
            if (orderField == null || !System.Text.RegularExpressions.Regex.IsMatch(orderField, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                orderField = "PhoneticCode";
            }
            if (orderAsc == null || (orderAsc.Trim().ToLower() != "asc" && orderAsc.Trim().ToLower() != "desc"))
            {
                orderAsc = "";
            }
            string strSQL = "select NationNo,'NationCode'=ltrim(rtrim(NationCode)),'NationName'=ltrim(rtrim(NationName)),PhoneticCode,WangCode from G_S_Nation order by " + orderField + "  " +orderAsc;
            DataTable dt = DAL.CBase.myDataTable(strSQL);

            return dt;

        }
        #endregion

        /// <summary>
        /// The handler body is empty. The click only posts back, and Page_Load restores state from
        /// ViewState.
        /// </summary>
        protected void btn_Reflush_Click(object sender, EventArgs e)
        {

        }
    }
}
