/*
 * Sets up the outpatient order-entry page and serves the AJAX calls its client script makes. On
 * the first load it reads the visit record, the next order and recipe numbers, the departments,
 * the lookup dropdowns and the hospital parameters. It writes them into hidden fields and custom
 * HTML attributes, so the browser holds the data it needs for later calls. After that, client
 * script calls the AjaxPro methods to price items, load templates, check recipe fee limits and
 * drug duration, read diagnoses and save orders. Every AJAX method takes the hospital from the
 * session, and those that also receive one as a parameter overwrite it first. Setup runs only when
 * the request is not a postback, and it needs the session keys and the VisitNo query value to be
 * present.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BLL.oDoct;
namespace Web.oDOCT
{
    public partial class oDoct_Order_Add : System.Web.UI.Page
    {
        /// <summary>
        /// Set only on the first load, from the self-supplied-drug parameter, with "0" when the key
        /// is missing; it is a plain field, so it is empty again on every postback.
        /// </summary>
        public string DrugFeeOneSelf = "";
        /// <summary>
        /// Copied from the session on every load, before the first-load setup, because Bind reads
        /// this field directly instead of taking a parameter.
        /// </summary>
        string HospitalID = "";
        
        #region Init

        protected void Page_Load(object sender, EventArgs e)
        {

            // Must run before the Session reads below, because each of them calls ToString on the
            // session value and throws a NullReferenceException when the key is missing.
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // Runs on every request, postbacks included, so the client-side AjaxPro proxies for
            // the methods below are registered each time the page renders.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Order_Add));
            HospitalID = Session["HospitalID"].ToString().Trim();
            if (!this.Page.IsPostBack)
            {
                // A missing VisitNo query value throws here; the value is kept in view state so
                // that postbacks still have it after the query string is gone.
                string VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                this.ViewState["VisitNo"] = VisitNo;
                SetRegistInfo(VisitNo, HospitalID);
                SetKeyNo(VisitNo, HospitalID);
                BindDrugDept(HospitalID);
                BindClinicDept(HospitalID);
                Bind();
                //oBill参数
                oBillParam(HospitalID);
                //处方参数
                RecipeParam(HospitalID);

                // One parameter table serves every lookup below, and each missing key falls back
                // to a default: "0" for flags and limits, "" for the service URL.
                Hashtable ht1 = BLL.Admin.Parameter.getParameterInfo("", "", HospitalID);
                this.h_AdministrationFlag.Value = ht1["门诊医生医嘱开立用药方法为必填项"] != null ? ht1["门诊医生医嘱开立用药方法为必填项"].ToString() : "0";
                // Only the exact text "1" makes the administration field required and shows the
                // asterisk; any other value, including the "0" default, leaves it optional.
                if (this.h_AdministrationFlag.Value == "1")
                {
                    lb_Administration.Text = "*";
                }
                DrugFeeOneSelf = ht1["门诊允许自带药标志"] != null ? ht1["门诊允许自带药标志"].ToString() : "0";
                //门诊医生医嘱开立时自动审查所开药品
                hidDrugPassFlag.Value = ht1["合理用药提示审查"] != null ? ht1["合理用药提示审查"].ToString().Trim() : "0";

                // The elderly and child age bounds are passed to the client as raw strings; the
                // code here does not parse them.
                hidAgedAge.Value = ht1["老年人年龄下限"] != null ? ht1["老年人年龄下限"].ToString() : "0";

                hidChildAge.Value = ht1["儿童年龄上限"] != null ? ht1["儿童年龄上限"].ToString() : "0";

                hid_InsurRecipeJiaBing.Value = ht1["医保处方不允许开立丙类药"] != null ? ht1["医保处方不允许开立丙类药"].ToString() : "0";
                hidServerUrl.Value = ht1["合理用药服务地址"] != null ? ht1["合理用药服务地址"].ToString().Trim() : "";

                hidInvoiceNum.Value = ht1["门诊发票项目分类最多能显示的个数"] != null  ? ht1["门诊发票项目分类最多能显示的个数"].ToString().Trim() : "0";
                // Renders a custom NoValidate="1" attribute on the frequency dropdown for client
                // script to read.
                drop_Order_Frequency.Attributes.Add("NoValidate", "1");

                // These hold the logged-in department and worker, trimmed; SetRegistInfo stores
                // the same session values in separate order fields (the department ID untrimmed
                // there).
                this.h_SessDeptID.Value = Session["DeptID"].ToString().Trim();
                this.h_SessDoctorID.Value = Session["WorkerID"].ToString().Trim();

                this.hid_OrderSave_PrintFlag.Value = ht1["门诊医生医嘱保存后自动弹出处方预览界面"] != null ? ht1["门诊医生医嘱保存后自动弹出处方预览界面"].ToString() : "0";

                this.InsuranceFeeType();

            }
        }


        #endregion

        #region OnInit
        /// <summary>
        /// Reads only row 0 of the visit query, so an empty result throws an
        /// IndexOutOfRangeException and the page fails to load. The patient data and the fee-type
        /// limits are rendered as custom attributes on lb_FeeType, so client script reads them from
        /// the label's HTML.
        /// </summary>
        private void SetRegistInfo(string VisitNo, string HospitalID)
        {
            
            DataTable dt = oDoct_Fee.GetVisitInfo(VisitNo, HospitalID);
            this.h_FeeType.Value = dt.Rows[0]["FeeType"].ToString().Trim();
            this.h_VisitNo.Value = dt.Rows[0]["VisitNo"].ToString().Trim();
            this.h_PatientID.Value = dt.Rows[0]["PatientID"].ToString().Trim();
            //接医生站权限
            this.h_OrderDeptID.Value = Session["DeptID"].ToString();
            this.h_OrderDoctorID.Value = Session["WorkerID"].ToString().Trim();
            this.h_OrderDeptName.Value = Session["DeptName"].ToString().Trim();
            this.h_HospitalID.Value = Session["HospitalID"].ToString().Trim();

            this.lb_FeeType.Attributes.Add("ItemLimit", dt.Rows[0]["ItemLimit"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("OutpDayLimit", dt.Rows[0]["OutpDayLimit"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("ChronicDayLimit", dt.Rows[0]["ChronicDayLimit"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("EmergencyDayLimit", dt.Rows[0]["EmergencyDayLimit"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("RecipeCostLimit", dt.Rows[0]["RecipeCostLimit"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("MaxMedicationAdvance", dt.Rows[0]["MaxMedicationAdvance"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("Sex", dt.Rows[0]["Sex"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("Age", dt.Rows[0]["Age"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("PatientName", dt.Rows[0]["PatientName"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("Address", dt.Rows[0]["Address"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("InsuranceType", dt.Rows[0]["InsuranceType"].ToString().Trim());
            this.lb_FeeType.Attributes.Add("EmergencyFlag", dt.Rows[0]["EmergencyFlag"].ToString().Trim());
        }

        /// <summary>
        /// Each number goes both to a hidden field and to a visible input, so the starting value is
        /// still in the hidden copy if the visible one is edited.
        /// </summary>
        private void SetKeyNo(string VisitNo, string HospitalID)
        {
            string OrderNo = oDoct_Fee.GetMaxOrderNo(VisitNo, HospitalID);
            this.h_MaxOrderNo.Value = OrderNo.ToString().Trim();
            this.txt_OrderNo.Value = OrderNo.ToString().Trim();
            string RecipeNo = oDoct_Fee.GetMaxRecipeNo(VisitNo, HospitalID);
            this.h_MaxRecipeNo.Value = RecipeNo.ToString().Trim(); ;
            this.txt_RecipeNo.Text = RecipeNo.ToString().Trim();

        }

        private void BindDrugDept(string HospitalID)
        {
            
            // The three strings are SQL condition fragments passed as a list to GetDrugDept:
            // clinic flag 4, out/in flag 1 or 2, and stock department classes 1, 2, 4 and 7.
            ArrayList arrForWhere = new ArrayList();
            arrForWhere.Add("ClinicFlag=4");
            arrForWhere.Add("OutInFlag in ('1','2') ");
            arrForWhere.Add("StockDeptClass in ('1','2','4','7')");

            DataTable dt = AdminBLL.oBill.oBill_Operate.GetDrugDept(HospitalID, arrForWhere);
            dt.TableName = "DrugDept";
            // No matching departments gives an empty string rather than JSON for an empty table,
            // so the client sees "" when nothing matched.
            if (dt.Rows.Count == 0)
            {
                this.h_DrugDept.Value = "";
                return;
            }
            string strAll = oDoct_Operator.DataTable2Json(dt);
            this.h_DrugDept.Value = strAll;
        }

        private void BindClinicDept(string HospitalID)
        {
            ArrayList arrForWhere = new ArrayList();
            arrForWhere.Add("HospitalID='"+HospitalID+"'");
            arrForWhere.Add("(ClinicFlag<3)");
            arrForWhere.Add("(OutInFlag<3)");

            //门诊显示所有下开药&检查&治疗&诊疗科室
            string strsql =  AdminBLL.oBill.oBill_Operate.GetPerformDeptsSQL(arrForWhere);
            // The fragments are first built into one SQL statement by GetPerformDeptsSQL, and this
            // line runs that statement directly.
            DataTable dt = DAL.CBase.myDataTable(strsql);
            dt.TableName = "ClinicDept";
            if (dt.Rows.Count == 0)
            {
                this.h_ClinicDept.Value = "";
                return;
            }
            string strAll = oDoct_Operator.DataTable2Json(dt);
            this.h_ClinicDept.Value = strAll;
        }

        /// <summary>
        /// Fills five dropdowns in turn. Any exception sends the user to the error page with code
        /// 1, so a failure in one list also stops the lists after it from being filled.
        /// </summary>
        private void Bind()
        {
            try
            {
                ArrayList arrForWhere = new ArrayList();
                arrForWhere.Add("HospitalID='" + HospitalID + "'");

                //[医嘱下拉]
                DataTable dt = BLL.oDoct.oDoct_Main.GetClinicClass(arrForWhere);
                drop_ClinicClass.DataSource = dt;
                drop_ClinicClass.DataTextField = dt.Columns["ClassName"].ToString();
                drop_ClinicClass.DataValueField = dt.Columns["ClassCode"].ToString();
                drop_ClinicClass.DataBind();
                // Item i is matched to row i by index. This works because DataBind creates one
                // item per row, in row order, and it has to run before the extra item is inserted
                // at position 3.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    drop_ClinicClass.Items[i].Attributes.Add("wangCode", dt.Rows[i]["wangCode"].ToString());
                    drop_ClinicClass.Items[i].Attributes.Add("phoneticCode", dt.Rows[i]["phoneticCode"].ToString());
                }
                // Inserting at index 3 needs at least three bound items. With fewer, Insert throws
                // an ArgumentOutOfRangeException, which the catch turns into the error page.
                ListItem li2 = new ListItem("项目类", "项目类");
                drop_ClinicClass.Items.Insert(3, li2);
                drop_ClinicClass.Items[3].Attributes.Add("wangCode", "aho");
                drop_ClinicClass.Items[3].Attributes.Add("phoneticCode", "xml");



                //[剂量单位下拉]
                DataTable dt2 = oDoct_Operator.GetDosage_Unit();
                drop_Dosage_Unit.DataSource = dt2;
                drop_Dosage_Unit.DataTextField = "DosageUnit";
                drop_Dosage_Unit.DataValueField = "DosageUnit";
                drop_Dosage_Unit.DataBind();
                
                for (int i = 0; i < dt2.Rows.Count; i++)
                {
                    drop_Dosage_Unit.Items[i].Attributes.Add("NormUnit", dt2.Rows[i]["NormUnit"].ToString());
                    drop_Dosage_Unit.Items[i].Attributes.Add("Coefficient", dt2.Rows[i]["Coefficient"].ToString());
                }


                DataTable dt3 = oDoct_Fee.GetAdministraion();
                drop_Administration.DataSource = dt3;
                drop_Administration.DataTextField = "Administration";
                drop_Administration.DataValueField = "OrderPrnForm";
                drop_Administration.DataBind();
                // The blank first item shifts every bound row down by one, which is why the loop
                // writes row i's attributes to item i + 1.
                ListItem li = new ListItem("", "");
                drop_Administration.Items.Insert(0, li);
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    drop_Administration.Items[i + 1].Attributes.Add("IDClass", dt3.Rows[i]["IDClass"].ToString().Trim());
                }
                //[用药频次下拉]
                DataTable dt4 = oDoct_Operator.GetOrder_Frequency();
                drop_Order_Frequency.DataSource = dt4;
                drop_Order_Frequency.DataTextField = "FreqID";
                drop_Order_Frequency.DataValueField = "FreqID";
                drop_Order_Frequency.DataBind();
                // The same ListItem instance li, already inserted into drop_Administration, is
                // inserted here too. The attributes added next go on that one shared object, so
                // the blank item in both dropdowns carries the Freq attributes.
                drop_Order_Frequency.Items.Insert(0, li);
                li.Attributes.Add("FreqCounter", "");
                li.Attributes.Add("FreqInterval", "");
                li.Attributes.Add("FreqIntervalUnit", "");

                for (int i = 0; i < dt4.Rows.Count; i++)
                {
                    drop_Order_Frequency.Items[i + 1].Attributes.Add("FreqCounter", dt4.Rows[i]["FreqCounter"].ToString());
                    drop_Order_Frequency.Items[i + 1].Attributes.Add("FreqInterval", dt4.Rows[i]["FreqInterval"].ToString());
                    drop_Order_Frequency.Items[i + 1].Attributes.Add("FreqIntervalUnit", dt4.Rows[i]["FreqIntervalUnit"].ToString());
                }


                // No blank item is inserted in this list, so row i maps directly to item i.
                DataTable dt5 = oDoct_Operator.GetOrderDefaultTime();
                this.drop_DefaultTime.DataSource = dt5;
                this.drop_DefaultTime.DataTextField = "DefaultTime";
                this.drop_DefaultTime.DataValueField = "DefaultTime";
                this.drop_DefaultTime.DataBind();

                for (int i = 0; i < dt5.Rows.Count; i++)
                {
                    this.drop_DefaultTime.Items[i].Attributes.Add("FreqID", dt5.Rows[i]["FreqID"].ToString());
                    this.drop_DefaultTime.Items[i].Attributes.Add("Administration", dt5.Rows[i]["Administration"].ToString());
                }

            }
            catch (Exception Er)
            {
                ErrorManager EM = new ErrorManager();
                EM.GoToErrorPage(1, Er.Message);
            }
        }



        /// <summary>
        /// Reads the hospital from the session rather than the argument; when the rounding key is
        /// missing it stores "A1".
        /// </summary>
        private void oBillParam(string HospitalID)
        {
            Hashtable ht = BLL.Admin.Parameter.getParameterInfo("oBILL", "", Session["HospitalID"].ToString().Trim());
            this.h_System_Money.Value = ht["门诊收费舍入原则"] == null ? "A1" : ht["门诊收费舍入原则"].ToString().Trim();
        }

        private void RecipeParam(string HospitalID)
        {
            string strRecipeParam = BLL.oDoct.oDoct_Fee.GetRecipeParam(HospitalID);
            this.hidRecipeParam.Value = strRecipeParam;
        }
        #endregion

        #region oDoct_Order_Add Ajax


        /// <summary>
        /// ReadWrite session access; the price lookup also gets the session's WorkerID and
        /// TitleGrade and a constant "1".
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetPriceDetail(string FeeType, string ClinicClass, string ClinicCode, string ClinicSpec, string ClinicUnit, string HospitalID)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            
            string strPriceDetail = AdminBLL.oBill.oBill_PriceList.GetClinicPrice(FeeType, ClinicClass, ClinicCode, ClinicSpec, ClinicUnit, HttpContext.Current.Session["WorkerID"].ToString(), HttpContext.Current.Session["TitleGrade"].ToString(), HospitalID,"1");
            return strPriceDetail;
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetDefaultPrice(string FeeType, string IDBill, string IDClass, string HospitalID)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string strPriceDetail = BLL.oDoct.oDoct_Fee.GetDefaultFee(IDBill, IDClass, FeeType, HospitalID);
            return strPriceDetail;
        }

        //保存医嘱
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string SaveOrder(string strOrder, string strFee, string HospitalID,string DrugPASS_Regist)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            // Passes the order string, the fee string and the drug-check data through as they are,
            // and returns the business layer's result string unchanged.
            string Str = BLL.oDoct.oDoct_Fee.SaveOrder(strOrder, strFee, HospitalID,DrugPASS_Regist);
            return Str;

        }
        //保存修改医嘱
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string SaveUpdateOrder(string VisitNo,string OrderNo,string OrderSubNo,string strOrder, string strFee, string HospitalID)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string Str = BLL.oDoct.oDoct_Fee.SaveUpdateOrder(VisitNo, OrderNo, OrderSubNo,strOrder, strFee, HospitalID);
            return Str;

        }

        //保存修改处方医嘱
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string SaveUpdateOrderRecipe(string VisitNo, string OrderNo, string OrderSubNo, string strOrder, string strFee, string HospitalID,string RecipeNo)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string Str = BLL.oDoct.oDoct_Fee.SaveUpdateOrderRecipe(VisitNo, OrderNo, OrderSubNo, strOrder, strFee, HospitalID,RecipeNo);
            return Str;

        }

        //查询用药模板带出医嘱
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetVisitDrugTemp(string TempletNo,string FeeType)
        {
            // Returns the detail and the fees joined by '@'. The session hospital is passed for
            // three separate arguments, and "1,2,4,7" repeats the stock classes used in
            // BindDrugDept.
            string strDrugDetail = BLL.oDoct.oDoct_Template.GetDrugTemplateDetail(TempletNo, "", HttpContext.Current.Session["HospitalID"].ToString());
            string strDrugTempFee = oDoct_Template.GetTempFee(TempletNo, "", FeeType, HttpContext.Current.Session["HospitalID"].ToString(), HttpContext.Current.Session["HospitalID"].ToString(), HttpContext.Current.Session["HospitalID"].ToString(),"1,2,4,7");//取最新科室和价表
            return strDrugDetail + "@" + strDrugTempFee;
        }

        //查询项目模板带出医嘱
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetVisitClinicTemp(string TempletNo,string FeeType)
        {
            // Same '@'-joined shape as the drug template, but the fees come from the session
            // worker's WorkerID and TitleGrade.
            string strClinicDetail = BLL.oDoct.oDoct_Template.GetClinicTemplateDetail(TempletNo, "", HttpContext.Current.Session["HospitalID"].ToString());
            string strClinicTempFee = oDoct_Template.GetClinicTempFee(TempletNo, "", FeeType, HttpContext.Current.Session["WorkerID"].ToString(), HttpContext.Current.Session["TitleGrade"].ToString(), HttpContext.Current.Session["HospitalID"].ToString());
            return strClinicDetail + "@" + strClinicTempFee;
        }

        //查询预约模板
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetPreVisitTemplet(string VisitNo, string FeeType)
        {
            string strPreDetail = BLL.oDoct.oDoct_Template.GetPreVisitDetail(VisitNo, HttpContext.Current.Session["HospitalID"].ToString());
            string strPreVisitFee = oDoct_Template.GetPreVisitFee(FeeType, VisitNo, HttpContext.Current.Session["HospitalID"].ToString());
            return strPreDetail + "@" + strPreVisitFee;
        }

        //调用合理用药系统审查方法
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public DataTable Get_DrugPASS(string DrugCode, string DrugSpec,string Administration)
        {
            // Keeps the text before the first '-', so "10mg-box" becomes "10mg". With no '-',
            // IndexOf returns -1 and Substring throws an ArgumentOutOfRangeException.
            DrugSpec = DrugSpec.Substring(0, DrugSpec.IndexOf("-"));
            DataTable dtResult = AdminBLL.DrugPASS.DrugPass_Order.Drug_PASS_CheckedOne(DrugCode, DrugSpec, HttpContext.Current.Session["HospitalID"].ToString(), Administration);
            return dtResult;
        }       

        //检测费用
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetCheckMaxRecipeFee(string RecipeFee,string MaxFee, string VisitNo,string HospitalID)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string ErrRecipeNo = "";
            //需要先把界面处方数据累计组成一个表 RecipeNo,Fee，不能和数据库中已收费的进行逻辑运算，必须累计加上页面的费用
            string strSql = "declare @tabletemp table(recipeno tinyint,fee Decimal(8,3))\r\n                              insert into @tabletemp select 0,0 ";
            string[] strRecipeFee = RecipeFee.Split('|');
            // RecipeFee has the form "no,fee|no,fee|", and the loop stops one short of the end to
            // skip the empty piece after the final '|'. For example, "1,30.5|2,80|" splits into
            // three parts, and only the first two are used. int.Parse and decimal.Parse throw a
            // FormatException on malformed pairs before any SQL runs.
            for (int i = 0; i < strRecipeFee.Length-1; i++)
            {
                string[] t = strRecipeFee[i].Split(',');
                // The values must fit the table's columns: recipe numbers from 0 to 255 (tinyint)
                // and fees up to 99999.999 (decimal(8,3)). Anything larger makes the SQL batch
                // fail when it is converted.
                strSql += " union all select " + int.Parse(t[0], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "," + decimal.Parse(t[1], CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
            }
            // The WHERE on oDoct_Order columns keeps only fee rows that have a matching order with
            // OrderFlag below 4 and a BillFlag other than 5 or 6. Only PriceClass values below 'D'
            // count.
            strSql += " union all select oDoct_Fee_Detail.RecipeNo,SUM(oDoct_Fee_Detail.Fee) as 'Fee' from oDoct_Fee_Detail left join oDoct_Order on oDoct_Fee_Detail.VisitNo= oDoct_Order.VisitNo and oDoct_Fee_Detail.OrderNo= oDoct_Order.OrderNo and oDoct_Fee_Detail.OrderSubNo= oDoct_Order.OrderSubNo and oDoct_Fee_Detail.HospitalID= oDoct_Order.HospitalID where oDoct_Fee_Detail.VisitNo='" + SqlText(VisitNo) + "' and oDoct_Fee_Detail.PriceClass<'D' and oDoct_Fee_Detail.HospitalID='"+ SqlText(HospitalID) +"' and oDoct_Order.OrderFlag<4 and oDoct_Order.BillFlag not in (5,6) group by oDoct_Fee_Detail.RecipeNo  ";
            // The comparison is strict, so a total equal to MaxFee passes. For example, page 30.5
            // plus 50 already saved for recipe 1 makes 80.5, which is reported when MaxFee is 80.
            // The seed row only counts when MaxFee is negative.
            strSql += " select recipeno,sum(fee) as fee from @tabletemp group by recipeno having(sum(fee)>" + decimal.Parse(MaxFee, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ") ";

            DataTable dt = DAL.CBase.myDataTable(strSql);
            if (dt.Rows.Count > 0)
            {
               
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    ErrRecipeNo += "处方号：" + dt.Rows[i]["recipeno"].ToString() + " (药品费用为：" + dt.Rows[i]["fee"].ToString() + ")、";
                }
                // Removes the trailing "、" separator; with no rows the result stays "", which
                // means no recipe exceeds the limit.
                ErrRecipeNo = ErrRecipeNo.Substring(0, ErrRecipeNo.Length - 1);
            }

            return ErrRecipeNo;
        }
        
        //取药品供药科室
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetPriceDept(string PriceClass, string PriceCode, string PriceSpec, string PriceUnit)
        {
            string Str = "";
            try
            {
                Str = BLL.oDoct.oDoct_Template.GetPrice_PerformDept(PriceClass, PriceCode, PriceSpec, PriceUnit,HttpContext.Current.Session["HospitalID"].ToString());

            }
            catch (Exception Err)
            {
                // On failure it returns a fixed prefix, the exception message, "$\n" and the inner
                // exception text. Success and failure are both plain strings, so the caller can
                // only tell them apart by their content.
                Str = "示例医疗友情提示：" + Err.Message + "$\n" + Err.InnerException;
            }
            return Str;
        }

        /// <summary>
        /// Not an AJAX method; it is called only during the first-load setup and stores the
        /// business layer's string as it is.
        /// </summary>
        public void InsuranceFeeType()
        {
            string Str = BLL.oDoct.oDoct_Operator.GetInsuranceFeeType(Session["HospitalID"].ToString());
            hidInsuranceFeeType.Value = Str;
        }
        // 使用最后确定的日期 加 天天数赋值给dateLast
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetLastDurgDate(string MaxMedicationAdvance, string PatientID, string DrugClass, string DrugCode, string HospitalID,string BillFlag,string VisitNo,string OrderNo,string OrderSubNo)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string dateLast = "";
            DataTable dtExpire = oDoct_Main.GetDrug_Date_Duration(PatientID, DrugClass, DrugCode, HospitalID,BillFlag,VisitNo,OrderNo,OrderSubNo);
            if (dtExpire.Rows.Count == 0)
            {
                dateLast = "";
            }
            else
            {
                // Only the first row is used. DateTime.Parse uses the server's culture, and
                // double.Parse throws if Duration or MaxMedicationAdvance is empty or not numeric.
                DateTime dtVisitDate = DateTime.Parse(dtExpire.Rows[0]["VisitDate"].ToString());
                // Compares visit date + Duration − MaxMedicationAdvance days with today's
                // midnight, which the format-then-parse step produces. For example, a visit 10
                // days ago with a duration of 14 and an advance of 3 gives tomorrow, so the visit
                // date is returned. With an advance of 5 it gives yesterday, so "" is returned.
                if (dtVisitDate.AddDays(double.Parse(dtExpire.Rows[0]["Duration"].ToString()) - double.Parse(MaxMedicationAdvance)) <= DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd")))
                {
                    dateLast = "";
                }
                else
                {
                    // Returns the visit date itself as yyyy-MM-dd, not the visit date plus the
                    // duration.
                    dateLast = dtVisitDate.ToString("yyyy-MM-dd");
                }
            }
            return dateLast;
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string GetPatDiag(string VisitNo, string HospitalID)
        {
            HospitalID = HttpContext.Current.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string strDiag = "";
            ArrayList arrForWhere = new ArrayList();
            arrForWhere.Add("diag.VisitNo='" + SqlText(VisitNo) + "'");
            arrForWhere.Add("diag.HospitalID ='" + SqlText(HospitalID) + "'");
            DataTable dt = BLL.oDoct.oDoct_Diag_Main.oDoct_Diag_GetAllInfo(arrForWhere);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Each diagnosis becomes "code,desc|", always with a trailing '|'. For example,
                // two rows give "A,first|B,second|", and no rows give "".
                string DiagCode = dt.Rows[i]["DiagCode"].ToString() == "" ? "" : dt.Rows[i]["DiagCode"].ToString();
                string DiagDesc = dt.Rows[i]["DiagDesc"].ToString() == "" ? "" : dt.Rows[i]["DiagDesc"].ToString();
                strDiag = strDiag + DiagCode + "," + DiagDesc + "|";
            }
            return strDiag;
        }
        #endregion

        /// <summary>
        /// Doubles single quotes so that the value can sit inside a quoted SQL literal, so "a'b"
        /// becomes "a''b"; null becomes "". GetCheckMaxRecipeFee and GetPatDiag use it.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }
}
}
