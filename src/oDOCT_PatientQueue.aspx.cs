/*
 * Shows a patient queue grid in one of five modes chosen by the EntranceFlag query string: mode 1
 * reads oDisp_Pat_Queue, modes 2, 3 and 5 read Regist_Visit, and mode 4 reads consultation
 * requests. On every load, Page_Load reads the session identity, and SetBind builds base WHERE
 * fragments from the query string. SetBind keeps those fragments in ViewState["Conditions"] only
 * on the first request, then binds the grid. Each later event calls SetCondition, which copies the
 * base fragments and appends filters from the hidden fields and the three radio lists. The handler
 * then picks SQL and an order column per mode and passes them through Bind to CreateObjSrcPara,
 * which rebuilds the ObjectDataSource parameters. Sorting keeps its direction in ViewState and
 * accepts only sort expressions that are declared on the grid columns.
 */
using System;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BLL.oDoct;
using BLL;
using HisControl;

namespace Web.oDOCT
{
    public partial class oDoct_PatientQueue : System.Web.UI.Page
    {
        /// <summary>
        /// 医生科室
        /// </summary>
        private string Doctor = "";
        /// <summary>
        /// Filled from the session only when WorkerID is present; otherwise it stays "" and is used
        /// as an empty value in the hospital filters.
        /// </summary>
        private string DeptID = "";
        private string HospitalID = "";

        public string PriorityFlag = "";
        public string NormalFlag = "";

        private string registValidDays = "";

        /// <summary>
        /// Runs on every request, postbacks included, so SetBind binds the grid with the default
        /// order before any control event handler runs and rebinds with its own settings.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();
            //扫描并添加含[AjaxPro.AjaxMethodAttribute]的新AJAX方法
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_PatientQueue));//使用ajax
            
            // GetRegistParam reads Session["HospitalID"] directly, so a missing hospital ID throws
            // here, before the WorkerID check below. Because a Hashtable returns null for an
            // absent key, a missing "挂号有效天数" entry makes the ToString call throw.
            Hashtable reghash = GetRegistParam();
            registValidDays = reghash["挂号有效天数"].ToString();

            // Doctor, DeptID and HospitalID are read together; once WorkerID exists, DeptID and
            // HospitalID are also expected to be in the session, or ToString throws.
            if (Session["WorkerID"] != null)
            {
                Doctor = Session["WorkerID"].ToString().Trim();
                DeptID = Session["DeptID"].ToString().Trim();
                HospitalID = Session["HospitalID"].ToString().Trim();
            }
            // Puts the insurance fee-type code into a hidden field on every load, independent of
            // the queue binding.
            InsuranceFeeType();
            // SetBind reads HospitalID and Doctor, so it must run after the session fields above
            // are filled.
            SetBind();

            // This runs after SetBind, so the first binding does not see OtherVisitNo. The value
            // takes effect in the next SetCondition call. On postbacks the hidden field keeps
            // whatever the client posted.
            if (!this.Page.IsPostBack && Request.QueryString["OtherVisitNo"] != null)
            {
                h_OtherVisitNo.Value = Request.QueryString["OtherVisitNo"].ToString();
            }
        }


        #region 保存页面检索过程数据

        /// <summary>
        /// Turns the query string into base filter fragments for the current mode, saves them once,
        /// and binds the grid using the mode's default order.
        /// </summary>
        private void SetBind()
        {
            // Rebuilt on every request, but only the list from the first request is kept (see the
            // ViewState check below).
            ArrayList conditions = new ArrayList();
            // A missing or unknown flag matches no case, so conditions stays empty and sql stays
            // "".
            string strEntrance = Request.QueryString["EntranceFlag"];
            h_EntranceFlag.Value = strEntrance;
            switch (strEntrance)
            {
                case "1"://诊间队列调用主界面函数
                    {
                        // Each required query-string value is read with ToString, so an absent
                        // RegistID, VisitDate, TimeSlice or Station throws.
                        string registid = Request.QueryString["RegistID"].ToString().Trim();
                        h_RegistID.Value = registid;
                        string visitdate = Request.QueryString["VisitDate"].ToString().Trim();
                        string timeslice = Request.QueryString["TimeSlice"].ToString().Trim();
                        string station = Request.QueryString["Station"].ToString().Trim();

                        //setting query param
                        conditions.Add("oDisp_Pat_Queue.Station = '" + SqlQuote(station) + "'");
                        // datediff(day, …)=0 matches any time on the same calendar day as the
                        // supplied VisitDate. SqlQuote doubles embedded quotes, so a value such as
                        // O'Neil becomes O''Neil and stays inside the literal.
                        conditions.Add("datediff(day,oDisp_Pat_Queue.VisitDate,'" + SqlQuote(visitdate) + "')=0");
                        conditions.Add("oDisp_Pat_Queue.TimeSlice = '" + SqlQuote(timeslice) + "'");
                        conditions.Add("oDisp_Pat_Queue.RegistID = '" + SqlQuote(registid) + "'");
                        conditions.Add("oDisp_Pat_Queue.HospitalID='" + HospitalID + "'");

                    }
                    break;
                case "2"://门诊挂号队列调用主界面函数
                    {
                        string registid = Request.QueryString["RegistID"].ToString().Trim();
                        h_RegistID.Value = registid;
                        string visitdate = Request.QueryString["VisitDate"].ToString().Trim();
                        string timeslice = Request.QueryString["TimeSlice"].ToString().Trim();

                        conditions.Add("datediff(day,Regist_Visit.VisitDate,'" + SqlQuote(visitdate) + "')=0");
                        // Rows with a null or empty TimeSlice match every requested slice, along
                        // with rows whose slice equals the one given.
                        conditions.Add(" ( Regist_Visit.TimeSlice = '" + SqlQuote(timeslice) + "' or  isnull(Regist_Visit.TimeSlice,'')='' )");
                        conditions.Add("Regist_Visit.RegistID='" + SqlQuote(registid) + "'");
                        conditions.Add("Regist_Visit.HospitalID='" + HospitalID + "'");

                        // 门诊转诊检叶，不一定要收费有效
                        conditions.Add("(Regist_Visit.oBillID is not null or Regist_Visit.oBillID is  null) ");

                    }
                    break;
                case "3":
                    {
                        string registid = Request.QueryString["RegistID"].ToString().Trim();
                        h_RegistID.Value = registid;
                        //setting query param
                        conditions.Add("Regist_Visit.RegistID='" + SqlQuote(registid) + "'");
                        // Mode 3 ignores any VisitDate in the query string and uses the database
                        // server's current day, keeping only rows that have no oBillID.
                        conditions.Add("datediff(day,Regist_Visit.VisitDate,getdate() ) = 0");
                        conditions.Add("Regist_Visit.HospitalID='" + HospitalID + "'");
                        conditions.Add("Regist_Visit.oBillID is null");
                        Page.RegisterStartupScript("hide", "<script>Hide();</script>");
                    }
                    break;
                case "4"://会诊通知调用
                    {
                        // Mode 4 filters on the logged-in doctor and department from the session,
                        // not on query-string values, and limits RequiredDate to today.
                        conditions.Add("RequiredDept='" + DeptID + "'");
                        conditions.Add("RequiredDoctor='" + Doctor + "'");
                        conditions.Add("datediff(day,RequiredDate,getdate())=0");
                        conditions.Add("oDoct_Consultation.HospitalID='" + HospitalID + "'");
                        Page.RegisterStartupScript("hide", "<script>Hide();</script>");
                    }
                    break;
                case "5"://转诊门诊队列调用主界面函数(该界面是从弹窗中调用，而页面刷新时就会返回null,所以此处要复制一份为门诊的需求)
                    {
                        string registid = Request.QueryString["RegistID"].ToString().Trim();
                        h_RegistID.Value = registid;
                        string visitdate = Request.QueryString["VisitDate"].ToString().Trim();
                        string timeslice = Request.QueryString["TimeSlice"].ToString().Trim();

                        // Mode 5 uses the same date, slice, RegistID and hospital filters as mode
                        // 2, and also requires oBillID to be null.
                        conditions.Add("datediff(day,Regist_Visit.VisitDate,'" + SqlQuote(visitdate) + "')=0");
                        conditions.Add(" ( Regist_Visit.TimeSlice = '" + SqlQuote(timeslice) + "' or  isnull(Regist_Visit.TimeSlice,'')='' )");
                        conditions.Add("Regist_Visit.RegistID='" + SqlQuote(registid) + "'");
                        conditions.Add("Regist_Visit.HospitalID='" + HospitalID + "'");
                        conditions.Add("Regist_Visit.oBillID is null");
                    }
                    break;
            }

            // ViewState is restored before Load, so on postbacks this check fails and the list
            // rebuilt above is discarded. The base filter therefore stays as it was on the first
            // request.
            if (this.ViewState["Conditions"] == null)
            {
                this.ViewState["Conditions"] = conditions;//保存会话状态
            }

            ArrayList visitcond = new ArrayList();
            // SetCondition reads ViewState["Conditions"], so it must come after the save above.
            visitcond = SetCondition();
            string sql = "";
            string order = "";
            string orderType = "";

            // Default orders per mode: 1 is QueueNo desc, 2 is RegistDate asc, 3 and 5 are VisitNo
            // desc, and 4 is RequiredDate asc.
            switch (strEntrance)
            {

                case "1":
                    sql = oDoct_Operator.GetDispPatientSQL(visitcond);
                    order = "QueueNo";
                    orderType = "desc";
                    break;
                case "2":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "RegistDate";
                    orderType = "Asc";
                    break;
                case "3":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "VisitNo";
                    orderType = "desc";
                    break;
                case "4":
                    sql = oDoct_Operator.GetConsultationPatientSQL(visitcond);
                    order = "RequiredDate";
                    orderType = "asc";
                    break;
                case "5":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "VisitNo";
                    orderType = "desc";
                    break;
            }

            Bind(sql, order, orderType);
            // Every load resets the page index to 0. grv_PageIndexChanging runs later in the same
            // postback and stores the page that was requested.
            this.ViewState["Page_Index"] = 0;
            grv.PageIndex = (int)this.ViewState["Page_Index"];

        }

        #endregion

        #region  诊间队列数据加载检索

        /// <summary>
        /// 就诊状态过滤条件查询
        /// 全部:正在诊疗、等待诊治、治疗完毕
        /// 正在诊疗:获得正在诊治队列
        /// 等待诊治:获得等待诊治队列
        /// 治疗完毕:获得治疗完毕队列
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void rad_VisitCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebuilds the filters with the newly selected visit status and rebinds. Order
            // direction defaults to desc, and modes 2 and 4 override it to ascending.
            ArrayList visitcond = new ArrayList();
            visitcond = SetCondition();
            string sql = "";
            string order = "";
            string orderType = "desc";

            switch (h_EntranceFlag.Value.ToString().Trim())
            {
                case "1":
                    sql = oDoct_Operator.GetDispPatientSQL(visitcond);
                    order = "QueueNo";
                    break;
                case "2":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "RegistDate";
                    orderType = "Asc";
                    break;
                case "3":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "VisitNo";
                    Page.RegisterStartupScript("hide", "<script>Hide();</script>");
                    break;
                case "4":
                    sql = oDoct_Operator.GetConsultationPatientSQL(visitcond);
                    order = "RequiredDate";
                    orderType = "asc";
                    break;
                case "5":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "VisitNo";
                    Page.RegisterStartupScript("hide", "<script>Hide();</script>");
                    break;
            }
            Bind(sql, order, orderType);
        }
        #region 挂号队列显示
        /// <summary>
        /// 挂号队列（挂号状态）（过滤条件）
        /// 全部信息
        /// 本医生信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void rad_RegistCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only modes 1, 2 and 4 have a case here, and all of them bind in ascending order.
            // Mode 1 therefore sorts QueueNo ascending here, while it sorts descending on first
            // load.
            ArrayList visitcond = new ArrayList();
            visitcond = SetCondition();
            string sql = "";
            string order = "";
            switch (h_EntranceFlag.Value.ToString().Trim())
            {
                case "1":
                    sql = oDoct_Operator.GetDispPatientSQL(visitcond);
                    order = "QueueNo";
                    break;
                case "2":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "RegistDate";
                    break;
                case "4":
                    sql = oDoct_Operator.GetConsultationPatientSQL(visitcond);
                    order = "RequiredDate";
                    break;
            }
            // The order column chosen above is substituted into the SQL by CreateObjSrcPara.
            Bind(sql, order, "asc");
        }
        #endregion

        #region 优先就诊

        /// <summary>
        /// 优先就诊(过滤条件)：全部患者信息、优先患者信息、非优先患者信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void rad_AllCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Option "1" bypasses SetCondition. Any other option goes through SetCondition, where
            // "2" adds PriorityFlag = 0 and "3" adds PriorityFlag <> 0.
            ArrayList visitcond = new ArrayList();
            if (rad_AllCondition.SelectedValue.ToString().Trim().Equals("1"))
            {
                //当选中显示全部时，buscondition不能取visitcond，因为每次缓存都会加条件，所以应取缓存条件
                rad_VisitCondition.SelectedIndex = -1;
                // Clearing both lists leaves their SelectedValue empty, which matches no case in
                // SetCondition. Later sorts and refreshes therefore also add no visit-status or
                // doctor filter.
                rad_RegistCondition.SelectedIndex = -1;
                // Uses only the saved base fragments, so the patient and visit-number filters
                // added by SetCondition are dropped too.
                visitcond = this.ViewState["Conditions"] as ArrayList;
            }
            else
            {
                visitcond = SetCondition();
            }
            string sql = "";
            string order = "";
            switch (h_EntranceFlag.Value.ToString().Trim())
            {
                case "1":
                    sql = oDoct_Operator.GetDispPatientSQL(visitcond);
                    order = "QueueNo";
                    break;
                case "2":
                    sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
                    order = "RegistDate";
                    break;
                case "4":
                    sql = oDoct_Operator.GetConsultationPatientSQL(visitcond);
                    order = "RequiredDate";
                    break;
            }
            Bind(sql, order, "asc");
        }
        #endregion
        #endregion
        #region 队列通用方法
        /// <summary>
        /// 设置查询条件
        /// </summary>
        public ArrayList SetCondition()
        {
            // Each saved fragment is copied into a new list, so the appends below never change
            // ViewState["Conditions"]. If that entry is absent, visitcond is null and Count
            // throws.
            ArrayList visitcond = new ArrayList();
            visitcond = this.ViewState["Conditions"] as ArrayList;
            ArrayList condstr = new ArrayList();
            for (int i = 0; i < visitcond.Count; i++)
            {
                condstr.Add(visitcond[i].ToString());
            }

            // When h_CardFlag is "0", only a patient filter is added (modes 1 to 3), and the radio
            // lists are ignored. Example: mode 2 with PatientID P01 returns the base fragments
            // plus Regist_Visit.PatientID='P01'. Modes 4 and 5 get the base fragments only.
            if (h_CardFlag.Value.Equals("0"))//如果是非卡识别号查询
            {
                if (h_EntranceFlag.Value.Equals("1"))
                {
                    condstr.Add("Regist_Visit.PatientID='" + SqlQuote(h_PatientID.Value) + "'");
                }
                if (h_EntranceFlag.Value.Equals("2"))
                {
                    condstr.Add("Regist_Visit.PatientID='" + SqlQuote(h_PatientID.Value) + "'");
                }
                if (h_EntranceFlag.Value.Equals("3"))
                {
                    condstr.Add("Regist_Visit.PatientID='" + SqlQuote(h_PatientID.Value) + "'");
                }
                return condstr;
            }
            else
            {
                // For any other card flag, a non-empty OtherVisitNo narrows the query to that
                // visit and returns early, skipping all radio filters.
                if (h_OtherVisitNo.Value != "")
                {
                    condstr.Add("Regist_Visit.VisitNo='" + SqlQuote(h_OtherVisitNo.Value) + "'");
                    return condstr;
                }
                //就诊状态过滤条件设置
                string radvisitvalue = rad_VisitCondition.SelectedValue.ToString().Trim();
                // Visit status mapping: "1" gives VisitFlag '1' in mode 1 or RegistStatus '1' in
                // modes 2 and 3; "2" gives '2' or '4'; "3" gives '3' or '6'. No selection, and
                // modes 4 and 5, add nothing.
                switch (radvisitvalue)
                {
                    case "1":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.VisitFlag='1'");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("RegistStatus='1'");
                        }
                        if (h_EntranceFlag.Value.Equals("3"))
                        {
                            condstr.Add("RegistStatus='1'");
                        }
                        break;
                    case "2":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.VisitFlag='2'");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("RegistStatus='4'");
                        }
                        if (h_EntranceFlag.Value.Equals("3"))
                        {
                            condstr.Add("RegistStatus='4'");
                        }
                        break;
                    case "3":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.VisitFlag='3'");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("Regist_Visit.RegistStatus='6'");
                        }
                        if (h_EntranceFlag.Value.Equals("3"))
                        {
                            condstr.Add("Regist_Visit.RegistStatus='6'");
                        }
                        break;
                }

                // Mode 3 stops after the status filter and never gets the doctor or priority
                // filters.
                if (h_EntranceFlag.Value.Equals("3"))
                {
                    return condstr;
                }
                //医生过滤条件设置
                string radregist = rad_RegistCondition.SelectedValue;
                // "1" limits the query to the logged-in doctor from the session, and "2" limits it
                // to the RegistID held in the hidden field. Only modes 1 and 2 are affected.
                switch (radregist)
                {
                    case "1":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.Doctor='" + Doctor + "'");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("Regist_Visit.Doctor='" + Doctor + "'");
                        }
                        break;
                    case "2":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.RegistID='" + SqlQuote(h_RegistID.Value) + "'");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("Regist_Visit.RegistID='" + SqlQuote(h_RegistID.Value) + "'");
                        }
                        break;
                }
                //优先就诊设置
                string radallcond = rad_AllCondition.SelectedValue.ToString().Trim();
                // "1" adds nothing. Mode 1 compares the queue's PriorityFlag as a number, while
                // mode 2 compares the fee type's PriorityFlag with the string '0'.
                switch (radallcond)
                {
                    case "2":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.PriorityFlag=0");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("G_B_Fee_Type.PriorityFlag='0'");
                        }
                        break;
                    case "3":
                        if (h_EntranceFlag.Value.Equals("1"))
                        {
                            condstr.Add("oDisp_Pat_Queue.PriorityFlag <> 0");
                        }
                        if (h_EntranceFlag.Value.Equals("2"))
                        {
                            condstr.Add("G_B_Fee_Type.PriorityFlag <> 0");
                        }
                        break;
                }
            }
            // Example: mode 1 with visit status "2", doctor option "1" and priority "3" yields the
            // base fragments plus VisitFlag='2', Doctor='<session WorkerID>' and PriorityFlag <>
            // 0.
            return condstr;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlQuote(string value)
        {
            // Null passes through unchanged. Otherwise each single quote is doubled so the value
            // stays inside the surrounding SQL literal.
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region  获取参数

        // 获取挂号参数
        private Hashtable GetRegistParam()
        {
            // Reads the REGIST parameter group for the session hospital, and throws if HospitalID
            // is not in the session.
            return BLL.Admin.Parameter.getParameterInfo("REGIST", "", Session["HospitalID"].ToString());
        }
        #endregion

        #region 数据绑定
        /// <summary>
        /// Every rebind goes through here. It changes only the data source's parameters, and the
        /// grid pulls the new data through objSrcGridView.
        /// </summary>
        public void Bind(string strSQL, string order, string orderType )
        {
            CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }

        /// <summary>
        /// 修改对象数据源的参数
        /// </summary>
        /// <param name="objSrc"></param>
        public void CreateObjSrcPara(ObjectDataSource objSrc,string strSQL, string order, string orderType)
        {
            // Bind can run twice in one postback (from Page_Load and again from an event), so the
            // old parameters are cleared to avoid duplicates.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";

            Parameter strSQLParams = new Parameter("strSQL", TypeCode.String);
            Parameter orderParams = new Parameter("order", TypeCode.String);
            Parameter orderTypeParams = new Parameter("orderType", TypeCode.String);
            objSrc.SelectParameters.Add(strSQLParams);
            objSrc.SelectParameters.Add(orderParams);
            objSrc.SelectParameters.Add(orderTypeParams);
            // Every occurrence of the token OrderColumn in the SQL is replaced by the order
            // column. For example, with order QueueNo the token becomes QueueNo. The parameters
            // have no source binding, so their DefaultValue is what GetOnePageData receives.
            strSQLParams.DefaultValue = strSQL.Replace("OrderColumn", order);
            orderParams.DefaultValue = order;
            orderTypeParams.DefaultValue = orderType;
        }
        #endregion

        #region 队列列表状态改变动态事件
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only records the new page index; grv_Sorted reads it back after a sort.
            this.ViewState["Page_Index"] = e.NewPageIndex;
        }

        protected void grv_Sorted(object sender, EventArgs e)
        {
            // After a sort, the grid is put back on the page that was last stored, or on page 0 if
            // none was stored.
            if (this.ViewState["Page_Index"] != null)
            {
                grv.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                grv.PageIndex = 0;
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_Sorting(object sender, GridViewSortEventArgs e)
        {
            // The sort expression ends up inside the SQL through the OrderColumn replacement, so
            // only expressions declared on a grid column are accepted; anything else cancels the
            // sort.
            if (!IsGridSortExpression(e.SortExpression))
            {
                e.Cancel = true;
                return;
            }
            this.ViewState["SortExpression"] = e.SortExpression;

            // The direction starts at asc and flips on every sort, whichever column is clicked.
            // For example, sorting column A gives asc, and then sorting column B gives desc.
            if (this.ViewState["SortDirection"] == null)
            {
                this.ViewState["SortDirection"] = "asc";
            }
            else
            {
                if (this.ViewState["SortDirection"].ToString() == "asc")
                {
                    this.ViewState["SortDirection"] = "desc";
                }
                else
                {
                    this.ViewState["SortDirection"] = "asc";
                }
            }
            string sql = "";
            ArrayList visitcond = new ArrayList();
            if (this.ViewState["Condition_New"] != null)
            {
                visitcond = this.ViewState["Condition_New"] as ArrayList;
            }
            else
            {
                // Rebuilds the current filters so the sort keeps the status, doctor and priority
                // choices.
                visitcond = SetCondition();//排序时保留所选的就诊状态、医生等过滤条件
            }

            // The mode chooses the SQL builder in the same way as the other handlers.
            if (h_EntranceFlag.Value.Equals("1"))
            {
                sql = oDoct_Operator.GetDispPatientSQL(visitcond);
            }
            if (h_EntranceFlag.Value.Equals("2"))
            {
                sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
            }
            if (h_EntranceFlag.Value.Equals("3"))
            {
                sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
            }
            if (h_EntranceFlag.Value.Equals("4"))
            {
                sql = oDoct_Operator.GetConsultationPatientSQL(visitcond);
            }
            if (h_EntranceFlag.Value.Equals("5"))
            {
                sql = oDoct_Operator.GetRegistPatientSQL(visitcond);
            }
            // Bind is called with the column and direction just stored, rather than the mode's
            // default order.
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString(); ;
            
            Bind(sql, order, orderType);
        }

        /// <summary>
        /// 判断排序字段是否为列表列定义的排序字段
        /// </summary>
        private bool IsGridSortExpression(string sortExpression)
        {
            // Null or empty expressions are rejected. Otherwise the match is an exact,
            // case-sensitive string comparison against each column's SortExpression.
            if (string.IsNullOrEmpty(sortExpression))
            {
                return false;
            }
            foreach (DataControlField field in grv.Columns)
            {
                if (sortExpression == field.SortExpression)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 隐藏ID
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_RowCreated(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow || e.Row.RowType == DataControlRowType.Header)
            {
                // Cells 11 and 12 are hidden with CSS in the header and data rows, but they still
                // render in the HTML. The grid must have at least 13 cells per row or indexing
                // throws.
                e.Row.Cells[11].Style["DISPLAY"] = "none";
                e.Row.Cells[12].Style["DISPLAY"] = "none";
            }
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // A type cell whose text is exactly "普通" is shown red; any other text, including
                // empty, is shown green.
                if (e.Row.Cells[1].Text.Equals("普通"))
                {
                    e.Row.Cells[1].Attributes.Add("style", "color:red");

                }
                else
                {
                    e.Row.Cells[1].Attributes.Add("style", "color:green");

                }
            }

        }
        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView rowv = (System.Data.DataRowView)e.Row.DataItem;
                // Copies the trimmed VisitNo onto the row element as an HTML attribute so client
                // script can read it. The bound data must contain a VisitNo column.
                e.Row.Attributes.Add("VisitNo", rowv["VisitNo"].ToString().Trim());
            }
        }

        #endregion
        #region 刷新操作
        protected void btn_Reflush_Click(object sender, EventArgs e)
        {
            ArrayList arl_Condition = new ArrayList();
            // Keeps the current filters and uses the mode's default column, but always in
            // ascending order.
            arl_Condition = SetCondition();
            string sql = "";
            string order = "";
            switch (h_EntranceFlag.Value.ToString().Trim())
            {
                case "1":
                    sql = oDoct_Operator.GetDispPatientSQL(arl_Condition);
                    order = "QueueNo";
                    break;
                case "2":
                    sql = oDoct_Operator.GetRegistPatientSQL(arl_Condition);
                    order = "RegistDate";
                    break;
                case "3":
                    sql = oDoct_Operator.GetRegistPatientSQL(arl_Condition);
                    order = "VisitNo";
                    break;
                case "4":
                    sql = oDoct_Operator.GetConsultationPatientSQL(arl_Condition);
                    order = "RequiredDate";
                    break;
                case "5":
                    sql = oDoct_Operator.GetRegistPatientSQL(arl_Condition);
                    order = "VisitNo";
                    break;
            }
            Bind(sql, order, "asc");
        }
        #endregion
        #region 获取服务器时间
        //把调用服务器上getdate()改成调用ajax方法取得一个当前时间
        //从而避免刷新过于频繁在servu、filezilla服务器上导致驱动器满的情况
        /// <summary>
        /// 扫描并添加含[AjaxPro.AjaxMethodAttribute]的新AJAX方法
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public string GetDate()
        {
            // Returns the web server's local time as yyyy-MM-dd HH:mm:ss. It can be called from
            // the browser because Page_Load registers this type with AjaxPro.
            string strDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");//注意这里的返回值类型
            return strDate;
        }
        #endregion
        #region 查询证号ID转换
        protected void btn_res_Click(object sender, EventArgs e)
        {
            // Reuses the visit-status handler, so this rebinds with that handler's per-mode order
            // and direction.
            rad_VisitCondition_SelectedIndexChanged(sender, e);
        }
        #endregion
        #region 取得医保挂号费种代码
        public void InsuranceFeeType()
        {
            // Stores the fee-type code for the session hospital in a hidden field. This throws if
            // HospitalID is missing from the session.
            hidInsuranceFeeType.Value = oDoct_Operator.GetInsuranceFeeType(Session["HospitalID"].ToString());
        }
        #endregion
    }
}
