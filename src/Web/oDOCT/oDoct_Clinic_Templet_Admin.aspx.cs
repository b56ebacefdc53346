/*
 * Code-behind for the clinic-item template maintenance page. Page_Load first checks the login
 * session and reads the hospital, department and worker codes from it, then picks the title from
 * the entr query value. On first load only, it fills the class and frequency lists, sets Add or
 * Update mode from tid, keeps Admin_Flag and lists the templates. The list is built by
 * QueryGridViewDB, which collects SQL condition strings in Aquery for the business layer; the
 * query button runs it again. Row clicks and deletion are handled by client script, which can call
 * back the three AjaxPro methods registered in Page_Load.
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
    public partial class oDoct_Clinic_Templet_Admin : System.Web.UI.Page
    {
        /// <summary>
        /// 医嘱数据集定义
        /// </summary>
        DataSet ds;
        /// <summary>
        /// 查询用数据表定义
        /// </summary>
        DataTable dt;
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
        ArrayList ALcomm = new ArrayList();//通用参数数组
        ArrayList Aup = new ArrayList();//模板数据更改参数数组
        ArrayList Arr = new ArrayList();//模板数据更改参数数组
        /// <summary>
        /// A new page object is created for each request, so Aquery starts empty; QueryGridViewDB
        /// runs at most once per request, and a second call in the same request would add its
        /// conditions twice.
        /// </summary>
        ArrayList Aquery = new ArrayList();//模板数据查询参数数组
        protected void Page_Load(object sender, EventArgs e)
        {
            // This must run before the Session reads below, and each ToString call there throws if
            // its session key is missing.
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();//header消除网页历史缓存
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Clinic_Templet_Admin));
            sesHID = Session["HospitalID"].ToString();
            DeptID = Session["DeptID"].ToString();
            WorkerID = Session["WorkerID"].ToString();
             string strFlag = "";
            if (Request.QueryString["entr"] != null)
            {
                SrcFlag = Request.QueryString["entr"].ToString();
            }
            // Any entr value other than "0", for example "2", also gets the inpatient title.
            if (SrcFlag == "0")
            {
                TitleTool1.Add("门诊诊疗项目模板维护", "");
            }
            else
            {

                TitleTool1.Add("住院诊疗项目模板维护", "");
            }
            if (Request.QueryString["tid"] != null)
            {
                TemplateID = Request.QueryString["tid"].ToString();
            }
            // This runs on the first load only; on postbacks the dropdowns keep their items
            // through view state, and the hidden fields come back with their posted values.
            if (!IsPostBack)
            {
                Drp_ClininCode_Class_Bind();//绑定切换类别的DropDownList控件
                if (TemplateID == "")
                {
                    hid_AddOrUpdate.Value = "Add";
                }
                else
                {
                    hid_AddOrUpdate.Value = "Update";
                }
                // A non-empty Admin_Flag puts QueryGridViewDB into admin mode for this load and
                // for later postbacks, because hid_AdminFlag carries the value forward; admin mode
                // drops the personal, department and hospital-wide restriction.
                strFlag = Request.QueryString["Admin_Flag"];
                if (strFlag != null && strFlag != "")
                {
                    hid_AdminFlag.Value = strFlag;
                }

                QueryGridViewDB();//列出模板
            }

            // This is set on every request, postbacks included, so client script always has the
            // current template number and the session's worker, department and hospital codes.
            hidTempletNo.Value = oDoct_Templet_Admin.GetTempletNoFromClinicTemplet(sesHID);
            hidAccountID.Value = WorkerID;
            hidDeptCode.Value = DeptID;
            hidHospitalID.Value = sesHID;
           
        }
        protected void ImgBDel_Command(object sender, CommandEventArgs e)
        {
            // The command argument of the clicked row is stored for client use, and the startup
            // script then runs Delete_Visit_Templet once the returned page has loaded.
            hidTempletNoUpOrDelData.Value = e.CommandArgument.ToString();
            this.Page.RegisterStartupScript("跳转", "<script> Delete_Visit_Templet();</script>");
        }


        protected void btnReset_Click(object sender, EventArgs e)
        {

        }
        protected void btnAdd_Click(object sender, EventArgs e)
        {
        }
        protected void btnQuery_Click(object sender, EventArgs e)
        {
            QueryGridViewDB();
        }
        /// <summary>
        /// 查询模板绑定到列表：本院本人的、本科室的与全院通用的（管理员不限），按所输模板名称、类别、诊断与个人/科室
        /// </summary>
        protected void QueryGridViewDB()
        {
            Aquery.Add("HospitalID='" + sesHID + "'");
            if (hid_AdminFlag.Value.Trim() == "")
            {
                // Outside admin mode, a user sees their own templates, the hospital-wide ones (no
                // doctor and no department) and their department's. For example, with WorkerID W1
                // and DeptID D1, rows with doctor W1, rows with both fields empty, or rows with
                // DeptCode D1 match.
                Aquery.Add(" ( doctor='" + WorkerID + "' OR (doctor='' And DeptCode='') Or( DeptCode='" + DeptID + "' ) )");
                // CheckAct holds the scope chosen on the client; Person and Dept narrow the rule
                // above further, and only outside admin mode.
                if (CheckAct.Value == "Person")//个人
                    Aquery.Add("DeptCode = '' And Doctor = '" + WorkerID + "'");
                if (CheckAct.Value == "Dept")//科室
                    Aquery.Add("DeptCode = '" + DeptID + "' And Doctor = ''");
            }
            if (txtTempletName.Text.Trim() != "")//模板名称
                Aquery.Add("TempletName LIKE '%" + SqlEscape(txtTempletName.Text.Trim()) + "%'");
            if (DrpClass.SelectedValue != "")//类别
                Aquery.Add("ItemClass = '" + SqlEscape(DrpClass.SelectedValue) + "'");
            // If a diagnosis was picked from the autocomplete list, hid_DiagnosisCode holds its
            // code; otherwise the typed text itself is compared as the code.
            if (txtClinic.Text.Trim() != "")//诊断：选中的诊断编码，否则所输
                Aquery.Add("DiagCode = '" + SqlEscape(hid_DiagnosisCode.Value != "" ? hid_DiagnosisCode.Value : txtClinic.Text.Trim()) + "'");
            GriDViewClinicTemplet.DataSource = oDoct_Templet_Admin.Get_Clinic_MasterData(Aquery).Tables[0].DefaultView;
            GriDViewClinicTemplet.DataBind();
        }

        /// <summary>
        /// 获取诊疗项目详细信息
        /// </summary>
        /// <param name="AL"></param>
        private string Get_ClinicTemplet_Detail(ArrayList AL)
        {
            string strTemplet = "";
            ds = oDoct_Templet_Admin.Get_Clinic_DetailData(AL);
            dt = ds.Tables[0];
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                string Templetno = dt.Rows[i]["TempletNo"].ToString();
                string ItemNo = dt.Rows[i]["ItemNo"].ToString();
                string ItemClass = dt.Rows[i]["ItemClass"].ToString();
                string ItemCode = dt.Rows[i]["ItemCode"].ToString();
                string ItemName = dt.Rows[i]["ItemCodeName"].ToString();
                string ItemclassName = dt.Rows[i]["ItemclassName"].ToString();
                string Specification = dt.Rows[i]["Specification"].ToString();
                string Unit = dt.Rows[i]["Unit"].ToString();
                string btn_Delete = "<img id='btn_Delete' onclick='DeleteTable()' alt='点击删除此行信息' src='../Image/Gridbutton/delete.gif'  style='cursor:hand'/>";
                string btn_Change = "<img id='btn_Change' onclick='Edit()'alt='点击修改此行信息' src='../Image/Gridbutton/dot_6.gif'  style='cursor:hand'></img>";
                strTemplet = strTemplet +
                        "<tr submitData='" + HttpUtility.HtmlEncode(ItemClass + "," + Specification + "," + Unit + "," + ItemNo) + "'>" +
                        "<td >" + HttpUtility.HtmlEncode(ItemNo) + "</td><td>" + HttpUtility.HtmlEncode(ItemclassName) + "</td><td>" + HttpUtility.HtmlEncode(ItemCode) + "</td><td><span>" + HttpUtility.HtmlEncode(ItemName) + "</span><td>" + HttpUtility.HtmlEncode(Specification) + "</td><td>" + HttpUtility.HtmlEncode(Unit) + "</td></td><td><label dir='Updatelal'>" + btn_Delete + "</label></td><td><label dir='Deletelab'>" + btn_Change + "</label></td></tr>";

            }
            return strTemplet;


        }
        protected void Drp_ClininCode_Class_Bind()
        {
            //默认，给医嘱的类别，症类的类别加载下拉列表
            ListItem ItemTop = new ListItem("=请选择=", "");
            ds = obill_CheckOut.Get_Drp_Dept(sesHID);
            ALcomm.Add("HospitalID='" + sesHID + "'");
            // The same class table feeds both DrpClass and DrpSubClass, and each list gets a
            // blank-valued prompt on top. Leaving DrpClass at the prompt therefore adds no class
            // filter in QueryGridViewDB.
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
            // ALcomm is emptied so that the shared list starts clean for any later use in this
            // request.
            ALcomm.Clear();

            dt = BLL.oDoct.oDoct_Main.GetOrder_Frequency();
            DrpHZ.DataSource = dt;
            // Calling ToString on a DataColumn gives the column name, so FreqID serves as both the
            // item text and the item value.
            DrpHZ.DataTextField = dt.Columns["FreqID"].ToString();
            DrpHZ.DataValueField = dt.Columns["FreqID"].ToString();
            DrpHZ.DataBind();
            ListItem ItemDrpHZ = new ListItem("请选择", "");
            DrpHZ.Items.Insert(0, ItemDrpHZ);
            // Clearing the rows after DataBind does not empty the dropdowns, which already hold
            // their own ListItem copies.
            ds.Clear();
            dt.Clear();
        }

        protected void GriDViewVisitTemplet_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Rows whose template has no ImgBDel button are left without click handlers.
            ImageButton ibDel = e.Row.FindControl("ImgBDel") as ImageButton;
            if (ibDel != null)
            {

                for (int i = 0; i < e.Row.Cells.Count; i++)
                {
                    // Cell 5 gets no handler, tooltip or hand cursor; cell 6 passes '1' to
                    // TR_ondblclick and every other cell passes '2'.
                    if (i != 5)
                    {
                        if (i == 6)
                        {
                            e.Row.Cells[i].Attributes.Add("onclick", "TR_ondblclick('1')");
                        }
                        else
                        {
                            e.Row.Cells[i].Attributes.Add("onclick", "TR_ondblclick('2')");
                        }

                        e.Row.Cells[i].Style.Value = "cursor:hand";

                        e.Row.Cells[i].ToolTip = "点击行即可查看模板明细信息！";

                    }
                }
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
        public DataTable GetData_Master(string TempletNo, string HospitalID)
        {
            ArrayList AL = new ArrayList();
            AL.Add("TempletNo='" + SqlEscape(TempletNo) + "'");
            AL.Add("HospitalID='" + SqlEscape(HttpContext.Current.Session["HospitalID"].ToString()) + "'");//只取本院（登录会话）的模板
            return oDoct_Templet_Admin.Get_Clinic_MasterData(AL).Tables[0];
        }
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public DataTable GetData_Detail(string str_TempletNo, string Hid)
        {
            ArrayList AL = new ArrayList();
            AL.Add("TempletNo='" + SqlEscape(str_TempletNo) + "'");
            AL.Add("HospitalID='" + SqlEscape(HttpContext.Current.Session["HospitalID"].ToString()) + "'");//只取本院（登录会话）的模板
            return oDoct_Templet_Admin.Get_Clinic_DetailData(AL).Tables[0];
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
