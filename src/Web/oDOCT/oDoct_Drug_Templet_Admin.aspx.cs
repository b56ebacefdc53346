/*
 * Code-behind for the drug-template maintenance page. On every request, Page_Load checks the login
 * session and copies the hospital, department and worker codes, along with a fresh template
 * number, into hidden fields. On first load only, it sets Add or Update mode from tid, keeps
 * Admin_Flag, and fills the class, frequency, dosage-unit, administration and time-unit lists. The
 * template grid stays empty until the query button runs QueryGridViewDB, which gathers SQL
 * condition strings in Aquery. The grid's edit command loads one template's master row into the
 * form and renders its detail rows as HTML in strTempRow; deletion and the AjaxPro methods serve
 * client script.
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
using YYControls;
using BLL.oDoct;
using AdminBLL.oBill;
namespace Web.oDOCT
{
    public partial class oDoct_Drug_Templet_Admin : System.Web.UI.Page
    {
        /// <summary>
        /// 医嘱数据集定义
        /// </summary>
        DataSet ds;
        /// <summary>
        /// 查询用数据表定义
        /// </summary>
        DataTable dt;
        /// <summary>
        /// This holds the detail rows as table-row HTML built by Get_DrugTemplet_Detail during the
        /// edit command, and is empty on every other request.
        /// </summary>
        public string strTempRow = "";
        /// <summary>
        /// 医院理代码
        /// </summary>
        string sesHID = "";
        /// <summary>
        /// 登陆用户科室代码
        /// </summary>
        string DeptID = "";
        /// <summary>
        /// 登陆用户人员代码
        /// </summary>
        string WorkerID = "";
        /// <summary>
        /// 模板出入院标志
        /// 0：门诊模板
        /// 1：住院模板
        /// </summary>
        public string SrcFlag = "0";
        /// <summary>
        /// 编辑模式
        /// </summary>
        public string TemplateID = "";
        /// <summary>
        /// These lists are instance fields, so each request starts with them empty; ALcomm is
        /// cleared after use, while Aup and Aquery are filled at most once per request.
        /// </summary>
        ArrayList ALcomm = new ArrayList();//通用参数数组
        ArrayList Aup = new ArrayList();//模板数据更改参数数组
        ArrayList Aquery = new ArrayList();//模板数据查询参数数组

        protected void Page_Load(object sender, EventArgs e)
        {
            // This must run before the Session reads below, and each ToString call there throws if
            // its session key is missing.
            HisControl.HisLogin.ChkSession(""); //页面加载验证登录用户 
            HisControl.HisLogin.SetHeaderNoCache();//header消除网页历史缓存
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Drug_Templet_Admin));
            sesHID = Session["HospitalID"].ToString();
            DeptID = Session["DeptID"].ToString();
            WorkerID = Session["WorkerID"].ToString();
            string strFlag = "";
            if (Request.QueryString["entr"] != null)
            {
                SrcFlag = Request.QueryString["entr"].ToString();
            }
            // Any entr value other than "0" also gets the inpatient title.
            if (SrcFlag == "0")
            {
                TitleTool1.Add("门诊药品模板维护", "");
            }
            else
            {
                TitleTool1.Add("住院药品模板维护", "");
            }
            if (Request.QueryString["tid"] != null)
            {
                TemplateID = Request.QueryString["tid"].ToString();
            }
            hidHospitalID.Value = sesHID;
            // This is refreshed on every request before the postback check, so even a postback
            // returns the latest number from the business layer.
            hidTempletNo.Value = oDoct_Templet_Admin.GetDrugTempletNOFromMaster(sesHID);
            hidAccountID.Value = WorkerID;
            hidDeptCode.Value = DeptID;

            // This runs on the first load only; on postbacks the dropdowns keep their items
            // through view state, and hid_AdminFlag comes back with its posted value.
            if (!IsPostBack)
            {
                if (TemplateID == "")
                {
                    hid_AddOrUpdate.Value = "Add";
                }
                else
                {
                    hid_AddOrUpdate.Value = "Update";
                }
                
                strFlag = Request.QueryString["Admin_Flag"];
                if (strFlag != null && strFlag != "")
                {
                    hid_AdminFlag.Value = strFlag;
                }

                Drp_ClininCode_Class_Bind();//给页面上的大小类DropDownList赋值
            }


        }

        protected void ImgBEdit_Command(object sender, CommandEventArgs e)
        {
            hidTempletNoUpOrDelData.Value = e.CommandArgument.ToString();
            // The same two conditions select both the master row here and the detail rows in
            // Get_DrugTemplet_Detail below, so the form and the detail table always describe the
            // same template.
            Aup.Add("HospitalID='" + sesHID + "'");
            Aup.Add("TempletNo='" + e.CommandArgument.ToString() + "'");
            ds = oDoct_Templet_Admin.Get_Drug_TempletMasterData(Aup);
            // The template must exist, because Rows[0] throws when the query returns no row.
            TempletName.Text = ds.Tables[0].Rows[0]["TempletName"].ToString();
            txtClinicCode.Text = ds.Tables[0].Rows[0]["DiagName"].ToString();
            hid_DiagnosisCode.Value = ds.Tables[0].Rows[0]["DiagCode"].ToString();
            txtListNo.Text = ds.Tables[0].Rows[0]["ListNo"].ToString();
            txtPhonecticCode.Text = ds.Tables[0].Rows[0]["PhoneticCode"].ToString();
            txtWangCode.Text = ds.Tables[0].Rows[0]["Wangcode"].ToString();
            DrpClass.SelectedValue = ds.Tables[0].Rows[0]["OrderClass"].ToString();//医嘱类型
            // The scope is derived from which owner fields are filled: both empty gives ALL, only
            // Doctor set (for example W1) gives Person, and only DeptCode set gives Dept. Because
            // the three cases exclude each other, at most one script is registered under this key,
            // and none is registered when both fields are set.
            if (ds.Tables[0].Rows[0]["DeptCode"].ToString() == "" && ds.Tables[0].Rows[0]["Doctor"].ToString() == "")
            {

                this.Page.RegisterStartupScript("跳转", "<script> AddtextToHidAct('ALL');</script>");
            }
            if (ds.Tables[0].Rows[0]["DeptCode"].ToString() == "" && ds.Tables[0].Rows[0]["Doctor"].ToString() != "")
            {

                this.Page.RegisterStartupScript("跳转", "<script> AddtextToHidAct('Person');</script>");
            }
            if (ds.Tables[0].Rows[0]["DeptCode"].ToString() != "" && ds.Tables[0].Rows[0]["Doctor"].ToString() == "")
            {

                this.Page.RegisterStartupScript("跳转", "<script> AddtextToHidAct('Dept');</script>");
            }

            string strOutInFlag = ds.Tables[0].Rows[0]["OutInFlag"].ToString();
            // Rendering the detail rows into strTempRow reuses Aup, so it has to happen after the
            // master lookup above.
            strTempRow = Get_DrugTemplet_Detail(Aup);
            hid_AddOrUpdate.Value = "Update";
            // This script uses a different key from the scope script, so both can run on the same
            // page load.
            this.Page.RegisterStartupScript("js", "<script> Edit_DrugNo_Rest();</script>");

        }
        protected void ImgBDel_Command(object sender, CommandEventArgs e)
        {
            // The clicked template's number is stored for client use; Delete_Visit_Templet runs
            // once the returned page has loaded, and the save button is shown again.
            hidTempletNoUpOrDelData.Value = e.CommandArgument.ToString();
            btnSave.Visible = true;
            this.Page.RegisterStartupScript("跳转", "<script> Delete_Visit_Templet();</script>");


        }
        /// <summary>
        /// 获取药品模板详细信息
        /// </summary>
        /// <param name="AL"></param>
        private string Get_DrugTemplet_Detail(ArrayList AL)
        {
            string strTemplet = "";
            ds = oDoct_Templet_Admin.Get_Drug_TempletDetailData(AL);
            dt = ds.Tables[0];


            // One table row is produced per detail record, in the order the business layer returns
            // them; with no records the result is an empty string.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string ItemNo = dt.Rows[i]["ItemNo"].ToString();
                string ItemSubNo = dt.Rows[i]["ItemSubNo"].ToString();
                string OrderClassName = dt.Rows[i]["OrderClassTep"].ToString();
                string Drug_Name = dt.Rows[i]["OrderText"].ToString();
                string Dosage = dt.Rows[i]["Dosage"].ToString();
                string DosageUnit = dt.Rows[i]["DosageUnit"].ToString();
                string Administration = dt.Rows[i]["Administration"].ToString();
                string Duration = dt.Rows[i]["Duration"].ToString();
                string DurationUnit = dt.Rows[i]["DurationUnit"].ToString();
                string Frequency = dt.Rows[i]["Frequecy"].ToString();
                string ItemSet = dt.Rows[i]["ItemSet"].ToString();
                string FreqCounter = dt.Rows[i]["FreqCounter"].ToString();//频次：每天几次
                string FreqInterval = dt.Rows[i]["FreqInterval"].ToString();//间隔
                string FreqIntervalUnit = dt.Rows[i]["FreqIntervalUnit"].ToString();//间隔单位
                string OrderClass = dt.Rows[i]["OrderClass"].ToString();
                string OrderCode = dt.Rows[i]["OrderCode"].ToString();
                string Specification = dt.Rows[i]["Specification"].ToString();
                string Unit = dt.Rows[i]["Unit"].ToString();

                string Shenqing = "";
                string btn_Delete = "<img id='btn_Delete' onclick='DeleteTable()' alt='点击删除此行信息' src='../Image/Gridbutton/delete.gif'  style='cursor:hand'/>";

                string btn_Change = "<img id='btn_Change' onclick='Edit()'alt='点击修改此行信息' src='../Image/Gridbutton/dot_6.gif'  style='cursor:hand'></img>";
                // submitData carries seven comma-joined values in a fixed order (FreqCounter,
                // FreqInterval, FreqIntervalUnit, OrderCode, OrderClass, Specification, Unit), for
                // example 3,1,D,C01,A,0.5g,box. It is followed by eleven HTML-encoded cells, an
                // empty cell, and the delete and edit buttons.
                strTemplet = strTemplet +
                        "<tr submitData='" + HttpUtility.HtmlEncode(FreqCounter + "," + FreqInterval + "," + FreqIntervalUnit + "," + OrderCode + "," + OrderClass + "," + Specification + "," + Unit) + "'>" +
                        "<td >" + HttpUtility.HtmlEncode(ItemNo) + "</td><td>" + HttpUtility.HtmlEncode(ItemSubNo) + "</td><td>" + HttpUtility.HtmlEncode(OrderClassName) + "</td><td>" + HttpUtility.HtmlEncode(Drug_Name) + "</td><td>" + HttpUtility.HtmlEncode(Dosage) + "</td><td>" + HttpUtility.HtmlEncode(DosageUnit) + "</td><td>" + HttpUtility.HtmlEncode(Administration) + "</td><td>" + HttpUtility.HtmlEncode(Duration) + "</td><td>" + HttpUtility.HtmlEncode(DurationUnit) + "</td><td>" + HttpUtility.HtmlEncode(Frequency) + "</td><td>" + HttpUtility.HtmlEncode(ItemSet) + "</td><td>" + Shenqing + "</td><td><label dir='Updatelal'>" + btn_Delete + "</label></td><td><label dir='Deletelab'>" + btn_Change + "</label></td></tr>";

            }
            return strTemplet;

        }
        protected void Drp_ClininCode_Class_Bind()
        {
            // One blank-valued prompt item is inserted at the top of every list bound below, so an
            // unselected list posts an empty value.
            ListItem ItemTop = new ListItem("请选择", "");
            ds = obill_CheckOut.Get_Drp_Dept(sesHID);
            ALcomm.Add("HospitalID='" + sesHID + "'");
            // The class table is bound to both DrpClass and DrpSubClass, so both lists offer the
            // same codes.
            ds = oDoct_Templet_Admin.GetData_G_B_Class(ALcomm);

            dt = ds.Tables[0];
            DrpClass.DataSource = dt;
            DrpClass.DataTextField = "ClassName";
            DrpClass.DataValueField = "ClassCode";
            DrpClass.DataBind();
            DrpClass.Items.Insert(0, ItemTop);

            DrpSubClass.DataSource = dt;
            DrpSubClass.DataTextField = "ClassName";
            DrpSubClass.DataValueField = "ClassCode";
            DrpSubClass.DataBind();
            DrpSubClass.Items.Insert(0, ItemTop);
            ALcomm.Clear();

            // Clearing the rows after DataBind leaves the dropdowns filled, since they already
            // hold their own items; each later block rebinds ds or dt before using it.
            ds.Clear();
            dt.Clear();
            dt = BLL.oDoct.oDoct_Main.GetOrder_Frequency();

            DrpHZ.DataSource = dt;
            // Calling ToString on a DataColumn gives the column name, so FreqID is both the text
            // and the value of each frequency item.
            DrpHZ.DataTextField = dt.Columns["FreqID"].ToString();
            DrpHZ.DataValueField = dt.Columns["FreqID"].ToString();
            DrpHZ.DataBind();
            ListItem ItemDrpHZ = new ListItem("请选择", "");
            DrpHZ.Items.Insert(0, ItemDrpHZ);

            ds.Clear();
            dt.Clear();

            //剂量单位

            ds = oDoct_Templet_Admin.Get_Dosage_UnitData();

            dt = ds.Tables[0];
            DrpJLUnit.DataSource = dt;
            DrpJLUnit.DataTextField = "DosageUnit";
            DrpJLUnit.DataValueField = "DosageUnit";
            DrpJLUnit.DataBind();
            DrpJLUnit.Items.Insert(0, ItemTop);

            ds.Clear();
            dt.Clear();

            //用药途径

            dt = BLL.oDoct.oDoct_Fee.GetAdministraion();

            DrpYYFunction.DataSource = dt;
            DrpYYFunction.DataTextField = "Administration";
            DrpYYFunction.DataValueField = "Administration";
            DrpYYFunction.DataBind();
            DrpYYFunction.Items.Insert(0, ItemTop);

            ds.Clear();
            dt.Clear();

            //时间单位

            ds = oDoct_Templet_Admin.Get_Time_UnitData();

            dt = ds.Tables[0];
            DrpTimeUnit.DataSource = dt;
            DrpTimeUnit.DataTextField = "TimeUnit";
            DrpTimeUnit.DataValueField = "TimeUnit";
            DrpTimeUnit.DataBind();
            DrpTimeUnit.Items.Insert(0, ItemTop);


        }
        protected void btnReset_Click(object sender, EventArgs e)
        {


        }

        protected void btnQuery_Click(object sender, EventArgs e)
        {
            QueryGridViewDB();
            // This is set after the grid is rebound and marks the postback as coming from the
            // query button.
            hidPageIndex.Value = "QueryClick";
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            // This re-reads the template number after the save postback, replacing the value
            // Page_Load put in the field.
            hidTempletNo.Value = oDoct_Templet_Admin.GetDrugTempletNOFromMaster(sesHID);

        }

        protected void btnUpdate_Click(object sender, EventArgs e)
        {
                                                    
        }
        /// <summary>
        /// 查询数据，将查询出来的数据绑定在页面的控件上每次查询清空原来绑定的数据
        /// </summary>
        protected void QueryGridViewDB()
        {
            Aquery.Add("HospitalID='" + sesHID + "'");
            // Trim never returns null, so only the empty check matters; an empty flag means normal
            // mode and a non-empty flag means admin mode.
            string strFlag = hid_AdminFlag.Value.Trim();
            if (strFlag == null || strFlag == "")
            {
                // Outside admin mode, the visible rows are the user's own, the hospital-wide ones
                // and the department's. For example, with W1 and D1 this matches doctor W1, both
                // owner fields empty, or DeptCode D1.
                Aquery.Add(" ( doctor='" + WorkerID + "' OR (doctor='' And DeptCode='') Or( DeptCode='" + DeptID + "' ) )");
            }

            if (TempletName.Text != "")//模板名称
            {
                Aquery.Add("(TempletName LIKE '%" + SqlEscape(TempletName.Text.Trim()) + "%')");
            }
            if (DrpClass.SelectedValue != "")//大类
            {
                Aquery.Add("OrderClass = '" + SqlEscape(DrpClass.SelectedValue.Trim()) + "'");
            }
            if (txtClinicCode.Text != "")//诊断：选中的诊断编码，否则所输
            {
                // If a diagnosis was chosen from the list, its code in hid_DiagnosisCode is used;
                // otherwise the typed text is compared as the code.
                Aquery.Add("DiagCode = '" + SqlEscape(hid_DiagnosisCode.Value != "" ? hid_DiagnosisCode.Value : txtClinicCode.Text.Trim()) + "'");
            }
            // The Person and Dept scopes apply only outside admin mode, whereas ALL below narrows
            // to hospital-wide templates in both modes.
            if (CheckAct.Value == "Person")//个人
            {
                if (strFlag == null || strFlag == "")
                {
                    Aquery.Add("DeptCode = ''");
                     Aquery.Add("Doctor = '" + WorkerID + "'"); 
                }
              
            }
            if (CheckAct.Value == "Dept")//科室
            { 
                if (strFlag == null || strFlag == "")
                {
                    Aquery.Add("DeptCode = '" + DeptID + "'");
                    Aquery.Add("Doctor = ''"); 
                }
                
            }
            if (CheckAct.Value == "ALL")//全院通用模板
            {
                Aquery.Add("DeptCode = ''");
                Aquery.Add("Doctor = ''");
            }
            // The two checkboxes map to OutInFlag sets: outpatient only gives 1 and 2, emergency
            // only gives 2 and 3, and both give 2 alone. With neither box checked, no OutInFlag
            // condition is added.
            if (chkMZ.Checked && !chkJY.Checked)//门诊
            {
                Aquery.Add("OutInFlag in ('1','2')");//为了把套餐读出来，必须包含2.
            }
            if (!chkMZ.Checked && chkJY.Checked)//急诊
            {
                Aquery.Add("OutInFlag in ('2','3')");//为了把套餐读出来，必须包含2.
            }
            if (chkMZ.Checked && chkJY.Checked)//门诊和急诊
            {
                Aquery.Add("OutInFlag=2");//为了把套餐读出来，必须包含2.
            }
            ds = oDoct_Templet_Admin.Get_Drug_TempletMasterData(Aquery);
            GriDViewDrugTemplet.DataSource = ds.Tables[0].DefaultView;
            GriDViewDrugTemplet.DataBind();
            // The grid is made visible only once a query has run.
            GriDViewDrugTemplet.Visible = true;

        }
        protected void GriDViewVisitTemplet_RowDataBound(object sender, GridViewRowEventArgs e)
        {


            // Only data rows get the click handler, the hand cursor and the tooltip, and each
            // passes '2' to TR_ondblclick for the whole row.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                e.Row.Attributes.Add("onclick", "TR_ondblclick('2')");
                e.Row.Style.Value = "cursor:hand";
                e.Row.ToolTip = "点击行即可查看模板明细信息！";

            }


        }

        /// <summary>
        /// 转义SQL条件值中的单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubling single quotes keeps a value inside its quoted SQL literal, so a'b becomes
            // a''b; null becomes the empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public DataTable GetData_Detail(string str_TempletNo, string Hid)
        {
            // The template number is escaped, and the hospital filter comes from the session, so a
            // missing HospitalID session key makes ToString throw.
            ArrayList AL = new ArrayList();
            AL.Add("TempletNo='" + SqlEscape(str_TempletNo) + "'");
            AL.Add("HospitalID='" + SqlEscape(HttpContext.Current.Session["HospitalID"].ToString()) + "'");//只取本院（登录会话）的模板
            return oDoct_Templet_Admin.Get_Drug_TempletDetailData(AL).Tables[0];
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public DataTable GetData_Master(string TempletNo, string HospitalID)
        {
            // The same two conditions as GetData_Detail are used here, so the master and detail
            // lookups for one template number stay within the same hospital.
            ArrayList AL = new ArrayList();
            AL.Add("TempletNo='" + SqlEscape(TempletNo) + "'");
            AL.Add("HospitalID='" + SqlEscape(HttpContext.Current.Session["HospitalID"].ToString()) + "'");//只取本院（登录会话）的模板
            return oDoct_Templet_Admin.Get_Drug_TempletMasterData(AL).Tables[0];
        }
        [AjaxPro.AjaxMethod]
        public DataTable Get_Data_HZ(string Fid)
        {

            // This method declares no session requirement and does not read Session; Fid is passed
            // to the business layer unchanged.
            return oDoct_Templet_Admin.Get_Order_FrequencyData_ByID(Fid);
        }
    }
}
