/*
 * Backs a page that deducts outpatient fees from a patient's prepayment balance. Page_Load checks
 * the session and reads the patient and mode values from the query string. On the first request it
 * runs init, which loads rights, parameters, the invoice range and the current balance into labels
 * and hidden fields for client script. The fee-type list and the insurance client URL and flag are
 * rebuilt on every request. The search fee-type list is bound once from the table that BindFeeType
 * caches in view state, so BindFeeType must run first. Two AjaxPro methods let client script query
 * the visit flag and the balance for the session hospital.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxPro;
using HisControl;
using BLL.oBill;
using BLL.Admin;
using BLL;

namespace oDOCT
{
    public partial class oDoct_Fee_Affirm : System.Web.UI.Page
    {
        /// <summary>
        /// Set from the session in Page_Load before init, BindDrop and GetSystemMoney read it.
        /// </summary>
        public string strHospitalID = "";
        public string OperatorNo = "";
        public string strSQL = "";
        /// <summary>
        /// Set to 1 or 0 by init, matching h_HaveInvoice.
        /// </summary>
        public string InvoiceCount = "";
        public string strEntrFlag = "";
        public string VisitNo = "";
        public string PatientID = "";
        public string PerformDept = "";
        public string Flag = "";
        public string ModuleFlag = "0";//0：收费界面查询必须调用 1：预约患者挂收费

        /// <summary>
        /// Condition list rebuilt from scratch by lb_Search_Click on each search; each entry is one
        /// SQL condition string.
        /// </summary>
        public ArrayList al = new ArrayList();

        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Fee_Affirm));
            //页面信息初始化
            TitleTool1.Add("预交金扣款", "");
            // Without a hospital ID, the page writes a script that alerts the user and closes the
            // top window, then returns before any binding. WorkerID is expected whenever
            // HospitalID is present.
            if (Session["HospitalID"] != null)
            {
                strHospitalID = Session["HospitalID"].ToString();
                OperatorNo = Session["WorkerID"].ToString().Trim();
                hidHospitalID.Value = strHospitalID;
            }
            else
            {
                Response.Write("<script>alert('您长时间没有登录，页面即将关闭');top.close();</script>");
                return;
            }

            //获取外部窗体传入值信息
            if (Request.QueryString["PrePayFee"] != null)
            {
                // A PrePayFee passed in is shown as given, but on first load init replaces it with
                // the stored balance unless ModuleFlag is 1.
                this.txt_InActMoney.Value = Request.QueryString["PrePayFee"].ToString();
            }
            if (Request.QueryString["VisitNo"] != null)
            {
                VisitNo = Request.QueryString["VisitNo"].ToString();
            }
            if (Request.QueryString["PatientID"] != null)
            {
                PatientID = Request.QueryString["PatientID"].ToString();
                hidPatientID.Value = PatientID;
            }
            if (Request.QueryString["PerformDept"] != null)
            {
                PerformDept = Request.QueryString["PerformDept"].ToString();
            }
            if (Request.QueryString["Flag"] != null)
            {
                Flag = Request.QueryString["Flag"].ToString();
                this.hidFlag.Value = Flag;
            }
            if (Request.QueryString["ModuleFlag"] != null)
            {
                ModuleFlag = Request.QueryString["ModuleFlag"].ToString();
                // Only the exact value 1 selects appointment mode and is copied to the hidden
                // field for client script. Any other supplied value hides both search rows. An
                // absent parameter leaves ModuleFlag at 0 with the rows still visible.
                if (ModuleFlag == "1")
                {
                    ModuleFlag = "1";
                    this.hidModuleFlag.Value = "1";
                }
                else
                {
                    this.trSearchInfo.Style.Value = "display:none";
                    this.trSearchInfo2.Style.Value = "display:none";
                }
            }
            // init runs after the query string is read, because it uses PatientID and the hidden
            // mode flag.
            if (!this.Page.IsPostBack)
            {
                init();
            }
            // These three run on postbacks too: the URL and insurance flag are recomputed, and
            // BindFeeType rebinds the fee-type list and re-adds its item attributes.
            GetFCSURL();
            GetFCSUseFlag();
            BindFeeType();
            // BindSearchFeeType reads the table BindFeeType has just cached in view state, so this
            // order is required.
            if (!this.Page.IsPostBack)
            {
                BindSearchFeeType();
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            //判断是否有发票打印权限。
            BLL.Admin.UserPower up = new BLL.Admin.UserPower();
            // The rights string is searched for the right name with a comma on each side, so only
            // a whole entry matches and not a longer name that contains it.
            string sysRights = up.getSysRights(Session["AccountID"].ToString().Trim(), "oBill", strHospitalID);
            if (sysRights.IndexOf(",收费,") >= 0)
            {
                //有发票打印权限。
                h_FeeRight.Value = "1";
            }
            //判断是否有挂号权限
            string sysRightsReg = up.getSysRights(Session["AccountID"].ToString().Trim(), "Regist", strHospitalID);
            if (sysRightsReg.IndexOf(",挂号,") >= 0)
            {
                //有挂号权限。
                hidRegist.Value = "1";
            }

            //绑定下拉列表
            BindDrop();

            //获取系统配置参数，最小的找零币种。
            GetSystemMoney();
            // In appointment mode the amount from the query string is kept; otherwise the current
            // prepayment balance replaces it.
            if (hidModuleFlag.Value != "1")
            {
                //获取病人目前的住院预交金余额。预交金余额在此时调用最高费用限价之后的预交金。
                this.txt_InActMoney.Value = GetPrePayFee(PatientID, strHospitalID);
            }


            //调用医保组件所需要的配置信息。
            string InsurServiceList = BLL.BLL.GetInsurDLLServicesToJson(Session["HospitalID"].ToString().Trim()) == null ? "" : BLL.BLL.GetInsurDLLServicesToJson(Session["HospitalID"].ToString().Trim());
            // Empty when no insurance services are configured, since a null result is turned into
            // an empty string.
            this.h_InsurServiceList.Value = InsurServiceList;
            //得到医保接口服务端路径
            GetServerInfo();

            //门诊中一张发票能显示的个数
            Hashtable ht = BLL.Admin.Parameter.getParameterInfo("", "", Session["HospitalID"].ToString().Trim());
            // Each of these parameters falls back to 0 when its key is missing from the hospital
            // parameter table.
            hidInvoiceNum.Value = ht["门诊发票项目分类最多能显示的个数"] != null ? ht["门诊发票项目分类最多能显示的个数"].ToString().Trim() : "0";

            //医疗卡默认刷卡途径
            hidDrugFlag.Value = ht["医疗卡_门诊药品费用默认刷卡途径"] != null ? ht["医疗卡_门诊药品费用默认刷卡途径"].ToString().Trim() : "0";
            hidItemFlag.Value = ht["医疗卡_门诊非药品费用默认刷卡途径"] != null ? ht["医疗卡_门诊非药品费用默认刷卡途径"].ToString().Trim() : "0";

            //获取票据显示信息
            Hashtable invoiceInfo = new Hashtable();
            invoiceInfo = Worker_Info.getShowInvoiceNo(OperatorNo, Session["HospitalID"].ToString().Trim(), "oBill");
            // The lookup must return an oInvoiceNoFlag entry; 1 means the operator has an invoice
            // range, and both InvoiceCount and h_HaveInvoice carry the same 1 or 0 result.
            if (invoiceInfo["oInvoiceNoFlag"].ToString() == "1")
            {
                lb_CurrentNo.Text = invoiceInfo["oInvoiceNo"].ToString().Trim();
                lb_FirstNo.Text = invoiceInfo["oInvoiceNoFirstNo"].ToString().Trim();
                lb_LastNo.Text = invoiceInfo["oInvoiceNoLastNo"].ToString().Trim();
                this.InvoiceCount = "1";
                h_HaveInvoice.Value = "1";
            }
            else
            {
                lb_CurrentNo.Text = "未找到发票，请设置票段";
                lb_FirstNo.Text = "无";
                lb_LastNo.Text = "无";
                this.InvoiceCount = "0";
                h_HaveInvoice.Value = "0";
            }
        }


        /// <summary>
        /// 得到医保接口服务端路径
        /// </summary>
        public void GetServerInfo()
        {
            // The insurance server path is cached application-wide after the first successful
            // lookup, so later requests from any session reuse it. An empty path is not cached and
            // leaves the hidden field unset, so the lookup repeats on the next request.
            if (Application["YBPATH"] != null)
            {
                this.h_HISYBPath.Value = Application["YBPATH"].ToString().Trim();
            }
            else
            {
                try
                {
                    string ServicePath = AdminBLL.InsInt.Insur_Base.GetServerPath(Session["HospitalID"].ToString().Trim());
                    if (ServicePath != "")
                    {
                        Application["YBPATH"] = ServicePath;
                        this.h_HISYBPath.Value = ServicePath;
                    }

                }
                catch (Exception ex)
                {
                    // Failures are rethrown with the inner exception's text appended to the
                    // message and the original exception kept as the inner exception.
                    throw new ApplicationException("系统友情提示：" + ex.Message + "$\n" + ex.InnerException, ex);
                }
            }
        }


        /// <summary>
        /// 获取最小的找零币种值。
        /// </summary>
        public void GetSystemMoney()
        {
            //币种信息。
            Hashtable ht = BLL.Admin.Parameter.getParameterInfo("oBill", "", strHospitalID);
            //最小找零币种。
            h_System_Money.Value = ht["门诊收费舍入原则"].ToString();
            //获取发票生成原则。
            h_InvoiceNoFlag.Value = ht["门诊收费发票生成原则"].ToString().Trim();
        }

        /// <summary>
        /// 绑定下拉列表
        /// </summary>
        private void BindDrop()
        {
            ArrayList al = new ArrayList();
            // Only pay types for this hospital whose type is the prepayment type are listed.
            al.Add("HospitalID='" + strHospitalID + "'");
            al.Add("PaymentType='预交金'");
            DataTable dt = AdminBLL.oBill.obill_base.GetPayType(al, 1);
            drop_PayType.DataSource = dt;
            drop_PayType.DataTextField = "PaymentType";
            drop_PayType.DataValueField = "PaymentType";
            drop_PayType.DataBind();
        }

        /// <summary>
        /// 绑定费用类别列表
        /// </summary>
        private void BindFeeType()
        {
            ArrayList al = new ArrayList();
            al.Add("HospitalID='" + Session["HospitalID"].ToString().Trim() + "'");
            //读取医保类型配置
            DataTable dt = AdminBLL.oBill.obill_base.GetFeeTypeInur(Session["HospitalID"].ToString().Trim());
            // The selection is read before DataBind replaces the items. FindByValue returns null
            // for a missing value, IndexOf then gives -1, and Math.Max turns that into the first
            // item. On first load, for example, nothing is selected yet, so the list starts at
            // item 0.
            string FeeType = drop_FeeType.SelectedValue;//回发时所选的费别
            drop_FeeType.DataSource = dt;
            drop_FeeType.DataTextField = "FeeType";
            drop_FeeType.DataValueField = "FeeType";
            drop_FeeType.DataBind();
            drop_FeeType.SelectedIndex = Math.Max(0, drop_FeeType.Items.IndexOf(drop_FeeType.Items.FindByValue(FeeType)));
            // Item i is taken to match row i, which holds because nothing is inserted into this
            // list. The attributes expose per-fee-type flags to client script. They are re-added
            // on every request because list item attributes are not saved in view state.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                drop_FeeType.Items[i].Attributes.Add("InvoicePrintFlag", dt.Rows[i]["InvoicePrintFlag"].ToString());
                drop_FeeType.Items[i].Attributes.Add("InsuranceType", dt.Rows[i]["InsuranceType"].ToString());
                drop_FeeType.Items[i].Attributes.Add("OutpHandleFlag", dt.Rows[i]["OutpHandleFlag"].ToString());
                drop_FeeType.Items[i].Attributes.Add("ServerInt", dt.Rows[i]["ServerInt"].ToString());
            }
            // Only the first table is cached; later requests keep that copy.
            if (this.ViewState["FeeType"] == null)
            {
                this.ViewState["FeeType"] = dt;
            }
        }

        /// <summary>
        /// 绑定查询界面的费用类别列表
        /// </summary>
        private void BindSearchFeeType()
        {
            DataTable dt = this.ViewState["FeeType"] as DataTable;
            drop_FeeTypes.DataSource = dt;
            drop_FeeTypes.DataTextField = "FeeType";
            drop_FeeTypes.DataValueField = "FeeType";
            drop_FeeTypes.DataBind();
            // The placeholder has an empty value, so leaving it selected skips the fee-type
            // condition in lb_Search_Click.
            drop_FeeTypes.Items.Insert(0, new ListItem("请选择", ""));
        }



        /// <summary>
        /// 客户端剔除医保所需要的ip地址
        /// </summary>
        private void GetFCSURL()
        {
            string hostUrl = Request.Url.ToString();
            for (int i = 0; i <= 1; i++)
            {
                hostUrl = hostUrl.Remove(hostUrl.LastIndexOf("/"), hostUrl.Length - hostUrl.LastIndexOf("/"));
            }
            h_FCSURL.Value = hostUrl + "/Interface_FCS.aspx";
        }

        /// <summary>
        /// 判断是否使用医保。
        /// </summary>
        private void GetFCSUseFlag()
        {
            // The flag tells client script whether insurance processing is switched on.
            if (BLL.BLL.FCSEnabled())
            {
                h_FCSUSEFlag.Value = "1";
            }
            else
            {
                this.h_FCSUSEFlag.Value = "0";
            }
        }

        /// <summary>
        /// 待扣费查询
        /// </summary>
        protected void lb_Search_Click(object sender, EventArgs e)
        {
            al = new ArrayList();
            // Visit numbers go through GetVisitNo, so a short number gets today's date in front.
            // Single quotes are doubled in each typed value before it is quoted into a condition.
            if (txt_VisitNos.Text != "")
            {
                al.Add("VisitNo='" + GetVisitNo(txt_VisitNos.Text.ToString().Trim()).Replace("'", "''") + "'");
            }
            if (txt_PatientID.Text != "")
            {
                al.Add("PatientID='" + txt_PatientID.Text.ToString().Trim().Replace("'", "''") + "'");
            }
            #region //高级查询
            // Advanced conditions apply only when the client has set h_More to 1.
            if (h_More.Value == "1")
            {
                if (txt_FirstVisitDate.Text != "")
                {
                    // Dates are widened to whole days: the start date begins at 00:00:00 and the
                    // end date ends at 23:59:59.
                    al.Add("VisitDate >= '" + txt_FirstVisitDate.Text.ToString().Trim().Replace("'", "''") + " 00:00:00'");
                }
                if (txt_LastVisitDate.Text != "")
                {
                    al.Add("VisitDate <= '" + txt_LastVisitDate.Text.ToString().Trim().Replace("'", "''") + " 23:59:59'");
                }
                if (txt_FirstVisitNo.Text != "")
                {
                    al.Add("VisitNo>='" + txt_FirstVisitNo.Text.ToString().Trim().Replace("'", "''") + "'");
                }
                if (txt_LastVisitNo.Text != "")
                {
                    al.Add("VisitNo<='" + txt_LastVisitNo.Text.ToString().Trim().Replace("'", "''") + "'");
                }
                if (drop_FeeTypes.SelectedValue.ToString() != "")
                {
                    al.Add("FeeType='" + drop_FeeTypes.SelectedValue.ToString().Replace("'", "''") + "'");
                }
                // The doctor and department filters need both the hidden ID and a non-empty text
                // box, so clearing the text drops the filter even if an old ID remains.
                if (h_DoctorID.Value != "" && txt_OrderDoctor.Text.ToString().Trim() != "")
                {
                    al.Add("OrderDoctor='" + h_DoctorID.Value.ToString().Replace("'", "''") + "'");
                }
                if (h_DeptID.Value != "" && txt_OrderDept.Text.ToString().Trim() != "")
                {
                    al.Add("OrderDept='" + h_DeptID.Value.ToString().Trim().Replace("'", "''") + "'");
                }
                if (txt_PatientNames.Text.ToString().Trim() != "")
                {
                    // The name is matched as a prefix.
                    al.Add("Name like '" + txt_PatientNames.Text.ToString().Trim().Replace("'", "''") + "%'");
                }
            }
            // With no condition at all, the search falls back to visits dated today.
            if (al.Count == 0)
                al.Add("datediff(dd,VisitDate,getdate()) =  0");
            #endregion
        }



        /// <summary>
        /// 临时处理挂号单查询
        /// </summary>
        /// <param name="VisitNo"></param>
        /// <returns></returns>
        private string GetVisitNo(string VisitNo)
        {
            string NewVisitNo = "";
            string Date = "";
            // Numbers of up to five characters are left-padded with zeros to five digits and
            // prefixed with today's date as yyyyMMdd, so 123 becomes yyyyMMdd followed by 00123.
            // Longer values pass through unchanged because Date stays empty.
            if (VisitNo.Length <= 5)
            {
                Date = DateTime.Now.ToString("yyyyMMdd");
                for (int i = VisitNo.Length; i < 5; i++)
                {
                    Date = Date + "0";
                }
            }
            NewVisitNo = Date + VisitNo;
            return NewVisitNo;
        }

        #region AJax
        /// <summary>
        /// 获取病人是否预约看诊
        /// </summary>
        /// <param name="VisitNo">发票号</param>
        /// <param name="RecipeNo">处方号</param>
        /// <param name="FeeType">大类</param>
        /// <returns>1：已挂号完成，不允许重复挂号 0：可继续进行挂号</returns>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string GetVisitFlag(string VisitNo, string RecipeNo, string FeeType, string HospitalID)
        {
            // The HospitalID argument is not used; the session hospital is passed instead, so the
            // call needs a live session.
            return AdminBLL.oBill.oBill_Index.GetVisitFlag(VisitNo, RecipeNo, FeeType, Session["HospitalID"].ToString()); ;
        }


        /// <summary>
        /// 获取病人预交金余额
        /// </summary>
        /// <param name="PatientID"></param>
        /// <param name="HospitalID"></param>
        /// <returns></returns>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string GetPrePayFee(string PatientID, string HospitalID)
        {
            // Like GetVisitFlag, this uses the session hospital rather than the argument. init
            // also calls it directly while the page loads.
            string sessionHospitalID = System.Web.HttpContext.Current.Session["HospitalID"].ToString().Trim();
            return CommonManage.GetFeeTypeLeft(PatientID, "0", sessionHospitalID).ToString();
        }
        #endregion 
    }

}
