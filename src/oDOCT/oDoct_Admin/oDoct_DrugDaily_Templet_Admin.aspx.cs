/*
 * Maintains doctors' common-drug templates: it fills the filter dropdowns, lists templates in a
 * grid and deletes a chosen template row. Page_Load copies hospital, department and worker from
 * the session, reads the template scope (useflag) and the high-value flag from the query string,
 * and on first load binds the dropdowns and the default list. GridViewDB and QueryGridViewDB each
 * build a list of SQL where-clause strings and pass it to GetData_DrugDailyTemplet_Master. The
 * hidden field hidPageIndex records whether a filtered query has run, so paging rebuilds the same
 * kind of list. Hidden fields carry the session IDs and flags to client script and across
 * postbacks.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using HisControl;
using BLL.oDoct;
using AdminBLL.oBill;
namespace Web.oDOCT
{
    public partial class oDoct_DrugDaily_Templet_Admin : System.Web.UI.Page
    {
        /// <summary>
        /// Copied from the session in Page_Load on every request; the query builders put these
        /// values into where clauses, so they must be set before GridViewDB or QueryGridViewDB
        /// runs.
        /// </summary>
        private string sesHID = "";
        private string DeptID = "";
        private string WorkerID = "";
        private string Str_Admi = "";
        private DataSet ds;
        private DataTable dt;
        /// <summary>
        /// Where-clause list for the class dropdown lookup; it holds only the hospital filter.
        /// </summary>
        ArrayList ALcomm = new ArrayList();
        ArrayList Aup = new ArrayList();
        public string strTempRow = "";
        /// <summary>
        /// Where clauses for the default list built by GridViewDB; each request gets a new page
        /// instance, so the list starts empty.
        /// </summary>
        ArrayList Arr = new ArrayList();
        /// <summary>
        /// Where clauses for the filtered list built by QueryGridViewDB from the dropdowns, the
        /// hidden code fields and the checkboxes.
        /// </summary>
        ArrayList Aquery = new ArrayList();
        //通用
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        ArrayList A_Add_Code = new ArrayList();
        ArrayList A_up_Code = new ArrayList();
        /// <summary>
        /// Read again from the useflag query parameter on every request; any value other than 0, 1
        /// or 2 adds no scope clause to either query.
        /// </summary>
        public string UseFlag = "0";                //0个人模版 1科室模版 2全院模版

        protected void Page_Load(object sender, EventArgs e)
        {
            // HospitalID, DeptID and WorkerID are read from the session right after these calls; a
            // missing key makes ToString throw NullReferenceException.
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
          

            // Registers the page type with AjaxPro so client script can call Get_Data_HZ.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_DrugDaily_Templet_Admin));
            sesHID = Session["HospitalID"].ToString();
            DeptID = Session["DeptID"].ToString();
            WorkerID = Session["WorkerID"].ToString();
            hidHospitalID.Value = Session["HospitalID"].ToString();

            // Set to Add and refreshed from GetItemNoFromDrugDaily on every request, postbacks
            // included, so client script always gets the value fetched for this request.
            hid_AddOrUpdate.Value = "Add";
            hid_templetNo.Value = BLL.oDoct.oDoct_Templet_Admin.GetItemNoFromDrugDaily(sesHID);
            hidAccountID.Value = WorkerID;
            hidDeptCode.Value = DeptID;

            string tmpflag = string.Empty;

            // useflag is read before the IsPostBack check so that the query builders, which also
            // run on postbacks, see the scope.
            if (Request.QueryString["useflag"] != null)
            {
                UseFlag = Request.QueryString["useflag"].ToString();

            }
            if (!IsPostBack)
            {

               
                Drp_ClininCode_Class_Bind();

                // A non-empty Admission parameter pre-ticks CheckJY, which QueryGridViewDB turns
                // into an OutInFlag filter.
                Str_Admi = Request.QueryString["Admission"];
                if (Str_Admi != "" && Str_Admi != null)
                {
                    CheckJY.Checked = true;

                }
                               
                // Kept in hid_AdminFlag so the high-value filter survives postbacks; the query
                // string is read here only on first load.
                tmpflag = Request.QueryString["Admin_Flag"];//高值药 标志
                if (tmpflag != null && tmpflag != "")
                {
                    hid_AdminFlag.Value = tmpflag;
                }
                //用户类别
                if (UseFlag == "0")
                {
                    // On first load the radio button matching UseFlag is checked; a value outside
                    // 0 to 2 leaves all three unchecked.
                    radPerson.Checked = true;
                }
                else if (UseFlag == "1")
                {
                    radDept.Checked = true;
                }
                else if (UseFlag == "2")
                {
                    radAll.Checked = true;
                }

                // Sets the title bar text, then shows the default, unfiltered template list.
                TitleTool1.Add("常用药模板维护", "");
                GridViewDB();

                Label1.Text = "";

             
            }

        }
       


      

        //查询
        protected void GridViewDB()
        {
            //查询参数
            Arr.Add("HospitalID='" + sesHID + "'");

            #region 高值药品查询
            // hid_AdminFlag is non-empty only when the page was opened with Admin_Flag; then rows
            // owned by this worker, by this department, or by nobody (doctor and department both
            // empty) qualify.
            string tmpflag = hid_AdminFlag.Value.Trim();
            if (tmpflag != null && tmpflag != "")
            {
                Arr.Add( " ( doctor='" + WorkerID + "' OR (doctor='' And DeptCode='')"
                    + " Or( DeptCode='" + DeptID + "' ) )");//高值药 个人和科室
                
            }
            #endregion


            #region 用户类别
            // Scope clause: 0 keeps the worker's own rows, 1 the department's rows, 2 rows where
            // DeptCode and Doctor are both null or empty; isnull makes null and empty count the
            // same.
            if (UseFlag == "0")
            {
                Arr.Add( " Doctor= '" + WorkerID + "'");
            }
            else if (UseFlag == "1")
            {
                Arr.Add(" DeptCode= '" + DeptID + "'");
            }
            else if (UseFlag == "2")
            {
                Arr.Add(" (isnull(DeptCode,'')= '' and isnull(Doctor,'')= '') ");
            }
            #endregion
            
            // The clause list goes to the BLL as separate strings, and the first table of the
            // result is bound to the grid.
            ds = BLL.oDoct.oDoct_Templet_Admin.GetData_DrugDailyTemplet_Master(Arr);
            GriDViewVisitTemplet.DataSource = ds.Tables[0].DefaultView;
            GriDViewVisitTemplet.DataBind();
            GriDViewVisitTemplet.Visible = true;
        }

        protected void GriDViewVisitTemplet_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            GriDViewVisitTemplet.PageIndex = e.NewPageIndex;
            // btnQuery_Click sets hidPageIndex to QueryClick; while it is empty, paging rebinds
            // the default list, and after that it reruns the filtered query so the page change
            // keeps the user's filters.
            if (hidPageIndex.Value == null || hidPageIndex.Value == "")
            {
                GridViewDB();
            }
            else
            {
                QueryGridViewDB();
            }
        }


        //删除
        protected void ImageButton6_Command(object sender, CommandEventArgs e)
        {
            // CommandArgument carries the row's ItemNo; it is kept in a hidden field and used as
            // the delete key.
            hidTempletNoUpOrDelData.Value = e.CommandArgument.ToString();
            btnSave.Visible = true;

            // Two clauses, ItemNo and HospitalID, limit the delete to this hospital's row.
            string[] where = new string[2];
            where[0] = "ItemNo='" + e.CommandArgument.ToString() + "'";
            where[1] = "HospitalID='" + sesHID + "'";

            ErrorManager myErrorManager;
            try
            {
                // Success and failure both show an alert through Label1 and register RestPageAgain
                // to run on the client; only the alert text and the log message differ.
                if (BLL.oDoct.oDoct_Templet_Admin.Delete_DrugDaily("Doct_Drug_Templet_Daily",where))
                {
                    Label1.Text = "<script>javascript:alert('常用药模板删除成功！')</script>";
                    this.Page.RegisterStartupScript("跳转", "<script> RestPageAgain();</script>");
                    if(log.IsDebugEnabled)
                        log.Debug("常用药模板删除成功");
                }
                else
                {
                    Label1.Text = "<script>javascript:alert('常用药模板删除错误！')</script>";
                    this.Page.RegisterStartupScript("跳转", "<script> RestPageAgain();</script>");
                    if (log.IsDebugEnabled)
                        log.Debug("常用药模板删除错误");
                }

            }
            catch (Exception ex)
            {
                if (log.IsErrorEnabled)
                    log.Error("常用药模板删除错误" + ex.Message);
                // An exception is logged, and the user is sent to the error page with code 1 and
                // the exception message.
                myErrorManager = new ErrorManager();
                myErrorManager.GoToErrorPage(1, ex.Message);

            }


        }


        protected void btnReset_Click(object sender, EventArgs e)
        {
           
        }
        protected void btnQuery_Click(object sender, EventArgs e)
        {
            // The query runs first and the flag is set after it; the hidden field keeps the flag
            // across postbacks so later paging uses QueryGridViewDB.
            QueryGridViewDB();
            hidPageIndex.Value = "QueryClick";
        }

        /// <summary>
        /// Packs one template row into a Hashtable keyed by column name and passes it to
        /// Insert_DrugDaily for table Doct_Drug_Templet_Daily. ItemNo and ListNo are parsed as
        /// Int32, Dosage as decimal, and Duration, FreqCounter, FreqInterval, ItemSet and OutInFlag
        /// as Int16. A null string converts to 0, an empty or non-numeric string throws
        /// FormatException, and a value above 32767 in an Int16 field throws OverflowException; for
        /// example Duration "40000" fails before anything is written.
        /// </summary>
        protected bool Insert_Into_Drug_Daily(string ItemNo, string OrderClass, string OrderCode, string OrderText,
                                                    string Dosage, string DosageUnit, string Administration,
                                                    string Duration, string DurationUnit, string Frequecy,
                                                    string FreqCounter, string FreqInterval, string FreqIntervalUnit,
                                                    string ItemSet, string DiagCode, string Deptcode,
                                                    string Doctor, string ListNo, string OutInFlag,
                                                    string PhoneticCode, string WangCode, string HospitalID, string Str_Specification,string Str_Unit)
        {
            Hashtable htb = new Hashtable();
            htb.Add("ItemNo", Convert.ToInt32(ItemNo));
            htb.Add("OrderClass", OrderClass);
            htb.Add("OrderCode", OrderCode);
            htb.Add("OrderText", OrderText);

            htb.Add("Dosage", Convert.ToDecimal(Dosage));
            htb.Add("DosageUnit", DosageUnit);
            htb.Add("Administration", Administration);
            htb.Add("Duration", Convert.ToInt16(Duration));
            htb.Add("DurationUnit", DurationUnit);

            htb.Add("Frequecy", Frequecy);
            htb.Add("FreqCounter", Convert.ToInt16(FreqCounter));
            htb.Add("FreqInterval", Convert.ToInt16(FreqInterval));
            htb.Add("FreqIntervalUnit", FreqIntervalUnit);
            htb.Add("ItemSet", Convert.ToInt16(ItemSet));

            htb.Add("DiagCode", DiagCode);
            htb.Add("Deptcode", Deptcode);
            htb.Add("Doctor", Doctor);

            htb.Add("ListNo", Convert.ToInt32(ListNo));

            htb.Add("OutInFlag", Convert.ToInt16(OutInFlag));
            htb.Add("PhoneticCode", PhoneticCode);
            htb.Add("WangCode", WangCode);

            htb.Add("HospitalID", HospitalID);
            htb.Add("Specification", Str_Specification);
            htb.Add("Unit", Str_Unit);


            return BLL.oDoct.oDoct_Templet_Admin.Insert_DrugDaily("Doct_Drug_Templet_Daily", htb);

        }
        /// <summary>
        /// Fills the five filter dropdowns from BLL lookups and puts a prompt with an empty value
        /// at index 0 of each, so an unchosen dropdown has SelectedValue "" and QueryGridViewDB
        /// skips its clause.
        /// </summary>
        protected void Drp_ClininCode_Class_Bind()
        {
            ListItem liNone = new ListItem("请选择","");

             ds = AdminBLL.oBill.obill_CheckOut.Get_Drp_Dept(sesHID);

            this.ALcomm.Add("HospitalID='" + sesHID + "'");

            ds = BLL.oDoct.oDoct_Templet_Admin.GetData_G_B_Class(ALcomm);
            dt = ds.Tables[0];
            DrpClass.DataSource = dt;
            DrpClass.DataTextField = "ClassName";
            DrpClass.DataValueField = "ClassCode";
            DrpClass.DataBind();
            // Copies each class row's wangCode and phoneticCode into the matching item's
            // attributes; this must run before the prompt is inserted, because the insert shifts
            // every item down by one and item j would no longer match row j.
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                DrpClass.Items[j].Attributes.Add("wangCode", dt.Rows[j]["wangCode"].ToString());
                DrpClass.Items[j].Attributes.Add("phoneticCode", dt.Rows[j]["phoneticCode"].ToString());
            }

            // The prompt item gets empty code attributes so every item in DrpClass carries both
            // attributes.
            DrpClass.Items.Insert(0, liNone); 
            DrpClass.Items[0].Attributes.Add("wangCode", "");
            DrpClass.Items[0].Attributes.Add("phoneticCode", "");

            ds = BLL.oDoct.oDoct_Templet_Admin.Get_Dosage_UnitData();
            dt = ds.Tables[0];
            DrpDosageUnit.DataSource = dt;
            DrpDosageUnit.DataTextField = "DosageUnit";
            DrpDosageUnit.DataValueField = "DosageUnit";
            DrpDosageUnit.DataBind();
            DrpDosageUnit.Items.Insert(0, liNone); 

            ds = BLL.oDoct.oDoct_Templet_Admin.Get_AdministrationData();
            dt = ds.Tables[0];
            DrpAdministration.DataSource = dt;
            DrpAdministration.DataTextField = "Administration";
            DrpAdministration.DataValueField = "Administration";
            DrpAdministration.DataBind();
            DrpAdministration.Items.Insert(0, liNone); 

            ds = BLL.oDoct.oDoct_Templet_Admin.Get_Time_UnitData();
            dt = ds.Tables[0];
            DrpDurationUnit.DataSource = dt;
            DrpDurationUnit.DataTextField = "TimeUnit";
            DrpDurationUnit.DataValueField = "TimeUnit";
            DrpDurationUnit.DataBind();
            DrpDurationUnit.Items.Insert(0, liNone); 

            dt = BLL.oDoct.oDoct_Templet_Admin.Get_Order_FrequencyData();
            DrpHZ.DataSource = dt;
            // DataColumn.ToString gives the column name, so both the text and the value come from
            // the FreqID column.
            DrpHZ.DataTextField = dt.Columns["FreqID"].ToString();
            DrpHZ.DataValueField = dt.Columns["FreqID"].ToString();
            DrpHZ.DataBind();
            ListItem liNone2 = new ListItem("--请选择--", "");
            DrpHZ.Items.Insert(0, liNone2); //添加上--请选择--

        }

        /// <summary>
        /// Builds the filtered clause list: the hospital always, then one clause per chosen
        /// dropdown or filled hidden code field, the scope clause, the outpatient/emergency flag
        /// and the high-value clause; it binds the result the same way as GridViewDB.
        /// </summary>
        protected void QueryGridViewDB()
        {
            Aquery.Add("HospitalID='" + sesHID + "'");

            if (DrpClass.SelectedValue != "")
            {
                this.Aquery.Add("OrderClass = '" + DrpClass.SelectedValue.Trim() + "'");
            }

            #region 用户类别
            if (UseFlag == "0")
            {
                Aquery.Add( " Doctor= '" + WorkerID + "'");
            }
            else if (UseFlag == "1")
            {
                Aquery.Add(" DeptCode= '" + DeptID + "'");
            }
            else if (UseFlag == "2")
            {
                Aquery.Add(" (isnull(DeptCode,'')= '' and isnull(Doctor,'')= '') ");
            }
            #endregion



            if (DrpDosageUnit.SelectedValue.Trim() != "")
            {
                this.Aquery.Add("DosageUnit = '" + DrpDosageUnit.SelectedValue.Trim() + "'");
            }
            if (DrpAdministration.SelectedValue.Trim() != "")
            {
                this.Aquery.Add("Administration = '" + DrpAdministration.SelectedValue.Trim() + "'");
            }
            if (DrpDurationUnit.SelectedValue.Trim() != "")
            {
                this.Aquery.Add("DurationUnit = '" + DrpDurationUnit.SelectedValue.Trim() + "'");
            }
            if (DrpHZ.SelectedValue.Trim() != "")
            {
                this.Aquery.Add("Frequecy = '" + DrpHZ.SelectedValue.Trim() + "'");
            }

            if (hid_OrderCode_Drug.Value.Trim() != "")
            {
                // These codes come from hidden fields set on the client, so they go through
                // SqlText, which doubles single quotes.
                this.Aquery.Add("OrderCode = '" + SqlText(hid_OrderCode_Drug.Value.Trim()) + "'");
            }

            if (hid_DiagnosisCode.Value.Trim() != "")
            {
                this.Aquery.Add("DiagCode = '" + SqlText(hid_DiagnosisCode.Value.Trim()) + "'");
            }
            #region 门诊急诊

            // CheckMZ alone gives OutInFlag 1, CheckJY alone gives 3, both give 2; with neither
            // ticked no OutInFlag clause is added and every value matches.
            if (CheckMZ.Checked && CheckJY.Checked == false)
            {
                this.Aquery.Add("OutInFlag='" + 1 +"'");
            }
            if (CheckMZ.Checked == false && CheckJY.Checked)
            {
                this.Aquery.Add("OutInFlag='" + 3 + "'");
            }
            if (CheckMZ.Checked && CheckJY.Checked)
            {
                this.Aquery.Add("OutInFlag='" + 2 + "'");
            }

            #endregion 
            #region 高值药品查询
            string tmpflag = hid_AdminFlag.Value.Trim();

            if (tmpflag != null && tmpflag != "")
            {
                Aquery.Add("( doctor='" + WorkerID + "' OR (doctor='' And DeptCode='')"
                    + " Or( DeptCode='" + DeptID + "' ) )");//个人和科室
            }
            #endregion


            
            ds = BLL.oDoct.oDoct_Templet_Admin.GetData_DrugDailyTemplet_Master(Aquery);
            GriDViewVisitTemplet.DataSource = ds.Tables[0].DefaultView;
            GriDViewVisitTemplet.DataBind();
            GriDViewVisitTemplet.Visible = true;

        }
        protected void PageTextboxReset()
        {
            txtTempletName.Text = "";
            txtClinicCode.Text = "";
            txtPhonecticCode.Text = "";
            txtWangCode.Text = "";
            hid_DiagnosisCode.Value = "";
            hid_OrderCode_Drug.Value = "";
        }

        //SQL 字符串转义
        private static string SqlText(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal, for
            // example a'b becomes a''b; null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        #region //AJAX 方法    
        /// <summary>
        /// Callable from client script through AjaxPro; returns the frequency data the BLL holds
        /// for the given FreqID.
        /// </summary>
        [AjaxPro.AjaxMethod()]
        public DataTable Get_Data_HZ(string Fid)
        {
            return BLL.oDoct.oDoct_Templet_Admin.Get_Order_FrequencyData_ByID(Fid);
        }
        #endregion



    }
}
