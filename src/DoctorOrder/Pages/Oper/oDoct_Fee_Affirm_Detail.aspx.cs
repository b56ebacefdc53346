/*
 * Lists a doctor's pending outpatient prescriptions from the temporary recipe master/detail tables
 * in a paged, sortable grid, and marks which rows may have fees deducted here. Page_Load reads the
 * hospital and worker from the session and the deduction-type parameter. It takes a condition list
 * from the caller page on a cross-page post, then reads the query string. On the first load it
 * picks one of the SQL builders by ModuleFlag and Flag and hands the SQL text to the
 * ObjectDataSource through Bind and CreateObjSrcPara. The grid events share ViewState keys alCon,
 * Page_Index, SortExpression and SortDirection, and sorting reads the current SQL back from the
 * data source parameter.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace oDOCT
{
    public partial class oDoct_Fee_Affirm_Detail : System.Web.UI.Page
    {
        /// <summary>
        /// Set from the query string. When non-empty, it narrows Get_SQL and the registration-fee
        /// branch of Get_SQL2 to this one visit, and it is copied to the hidden field for the
        /// page's client side.
        /// </summary>
        public string VisitNo = "";
        public string PatientID = "";
        public string PerformDept = "";
        /// <summary>
        /// Page_Load compares this with "Drug" case-sensitively, while Get_SQL1 and Get_SQL2
        /// compare its lower-cased form with "drug", so "drug" in lower case reaches the else path
        /// in Page_Load.
        /// </summary>
        public string Flag = "";
        /// <summary>
        /// Only the value "1" selects the path built by Get_SQL(ArrayList); any other value,
        /// including empty, uses the union queries.
        /// </summary>
        public string ModuleFlag = "";
        /// <summary>
        /// Filled once per request in Page_Load from the hospital parameter; if the parameter text
        /// does not parse, TryParse leaves 0, so it then behaves like type 0 in grv_RowDataBound.
        /// </summary>
        public int iPreDucClass;//要预先扣费的类型。门诊医生可扣款的类型:0,医技科室;1,药剂科室；2，医技药剂科室；3，所有科室均可扣费。
        /// <summary>
        /// Both IDs come from the session on every request and are concatenated into nearly every
        /// condition the SQL builders emit, so those builders must run after Page_Load has set
        /// them.
        /// </summary>
        public string strHospitalID = "";
        public string strWorkerID = "";
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The session reads follow directly; if HospitalID or WorkerID is missing from the
            // session, ToString on the null entry throws.
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            strHospitalID = Session["HospitalID"].ToString();
            strWorkerID = Session["WorkerID"].ToString();

            string[] strReturnValue = { "", "" };
            // Only the first element of the returned array is used.
            strReturnValue = BLL.Admin.Parameter.GetParameterValue("门诊医生可扣款的类型", strHospitalID);
            int.TryParse(strReturnValue[0].ToString(), out iPreDucClass);

            // On a cross-page post from oDoct_Fee_Affirm, the caller's condition list replaces the
            // default one built below. A failed cast is swallowed by the empty catch, which leaves
            // alCon unset so the defaults apply.
            if (this.Page.PreviousPage != null)
            {
                try
                {
                    if (PreviousPage.IsCrossPagePostBack)
                    {
                        oDoct_Fee_Affirm feeAffirmPage = (oDoct_Fee_Affirm)PreviousPage;

                        this.ViewState["alCon"] = feeAffirmPage.al;

                    }
                }
                catch
                { }
            }

            // Each query-string value overwrites its "" default only when present and non-blank
            // after trimming.
            if (Request.QueryString["VisitNo"] != null && Request.QueryString["VisitNo"].ToString().Trim() != "")
            {
                this.VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                this.Hidden_VisitNo.Value = VisitNo;
            }
            if (Request.QueryString["PatientID"] != null && Request.QueryString["PatientID"].ToString().Trim() != "")
            {
                this.PatientID = Request.QueryString["PatientID"].ToString().Trim();
            }
            if (Request.QueryString["PerformDept"] != null && Request.QueryString["PerformDept"].ToString().Trim() != "")
            {
                this.PerformDept = Request.QueryString["PerformDept"].ToString().Trim();
            }
            if (Request.QueryString["Flag"] != null && Request.QueryString["Flag"].ToString().Trim() != "")
            {
                this.Flag = Request.QueryString["Flag"].ToString().Trim();
            }
            if (Request.QueryString["ModuleFlag"] != null && Request.QueryString["ModuleFlag"].ToString().Trim() != "")
            {
                this.ModuleFlag = Request.QueryString["ModuleFlag"].ToString().Trim();
            }
            if (!this.Page.IsPostBack)
            {
                string sql = "";
                string order = "";
                // Default conditions when no caller list was carried over: visits dated today
                // (only for ModuleFlag "1") and the current worker as ordering doctor. Outside
                // ModuleFlag "1" the list is stored but not read by this method.
                if (this.ViewState["alCon"] == null)
                {
                    ArrayList al = new ArrayList();
                    if (ModuleFlag == "1")
                    {
                        al.Add("datediff(dd,getdate(),VisitDate)=0");
                    }
                    al.Add("orderdoctor='" + strWorkerID + "'");
                    this.ViewState["alCon"] = al;

                }

                if (ModuleFlag == "1")
                {
                    // Get_SQL(ArrayList) appends its fixed conditions to this same list instance
                    // that ViewState holds.
                    sql = this.Get_SQL(this.ViewState["alCon"] as ArrayList);
                    order = "VisitNo ,RecipeNo ";
                    string orderType = "asc";

                    // Bind only configures the data source; the query itself runs when the grid
                    // binds to objSrcGridView.
                    Bind(sql, order, orderType);
                    // Saved so grv_Sorted can restore the page after a sort.
                    this.ViewState["Page_Index"] = 0;
                    grv.PageIndex = (int)this.ViewState["Page_Index"];
                }
                else
                {
                    if (Flag == "Drug")
                    {
                        // For the drug view, the patient's recipes for PerformDept on any date are
                        // combined with that patient's registration-fee recipes. The union is
                        // wrapped in a derived table named temp, so the order can use temp.VisitNo
                        // and temp.RecipeNo.
                        sql = Get_SQL1(this.PatientID, this.PerformDept) + " union all " + Get_SQL2(this.PatientID);
                        sql = "select temp.*,tempRowNumber from ( " + sql + ")temp";
                        order = "temp.VisitNo desc,temp.RecipeNo ";
                    }
                    else
                    {
                        // Today's recipes by the current doctor with registration items excluded,
                        // plus today's registration-fee recipes. "挂号费" is passed where Get_SQL2
                        // expects a patient ID and switches it to its today-only branch. union all
                        // works because Get_SQL, Get_SQL1 and Get_SQL2 select the same columns in
                        // the same order and differ only in how Class is computed.
                        sql = Get_SQL() + " union all " + Get_SQL2("挂号费");
                        sql = "select temp.*,tempRowNumber from ( " + sql + ")temp";
                        order = "temp.VisitNo desc,temp.RecipeNo ";
                    }
                    string orderType = "asc";

                    Bind(sql, order, orderType);
                    this.ViewState["Page_Index"] = 0;
                    grv.PageIndex = (int)this.ViewState["Page_Index"];
                }
            }
        }

        /// <summary>
        /// Every query change goes through here, so the ObjectDataSource parameters are the single
        /// holder of the current SQL, order and direction.
        /// </summary>
        public void Bind(string strSQL, string order, string orderType)
        {
            this.CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
        }
        #region Get_SQL
        /// <summary>
        /// Builds the query for today's recipes ordered by the current worker in this hospital,
        /// optionally for one visit. SourceFlag 12, 22 and 32 are dropped. A detail line is kept
        /// only if its PriceClass+PriceCode+PriceSpec+Unit string is not a registration or clinic
        /// item of regist_type. The filter works per joined detail row, so a recipe with at least
        /// one non-registration line still shows. A recipe with no detail rows gives a NULL key,
        /// which fails NOT IN and is left out.
        /// </summary>
        public string Get_SQL()
        {
            ArrayList al = new ArrayList();
            string fm = "";


            // The left join exists so the WHERE conditions can test detail columns; distinct in
            // the select list folds the repeated master rows back to one per recipe.
            fm = "oBill_Recipe_Master_Temp " +
                " left join obill_recipe_detail_temp " +
                " on oBill_Recipe_Master_Temp.visitno=obill_recipe_detail_temp.VisitNo and oBill_Recipe_Master_Temp.recipeNo=obill_recipe_detail_temp.recipeNo and oBill_Recipe_Master_Temp.HosPitalID=obill_recipe_detail_temp.HosPitalID";

            al.Add("datediff(dd,getdate(),VisitDate)=0");//今天
            al.Add("oBill_Recipe_Master_Temp.orderdoctor='" + strWorkerID + "'");
            if (this.VisitNo != "")
            {
                al.Add("oBill_Recipe_Master_Temp.VisitNo='" + this.VisitNo.Replace("'", "''") + "'");
            }

            //排除病区取药，病区退药，婴儿费
            al.Add("isnull(oBill_Recipe_Master_Temp.SourceFlag,0) not in (12,22,32)");
            //其中不包含挂号费
            al.Add("convert(varchar,PriceClass)+convert(varchar,PriceCode)+convert(varchar,PriceSpec)+convert(varchar,Unit) not in " +
                   "(select convert(varchar,RegistClass)+convert(varchar,RegistCode)+convert(varchar,RegistSpec)+convert(varchar,RegistUnit)" +
                   "from(" +
                   "select distinct RegistClass,RegistCode,RegistSpec,RegistUnit from regist_type where HospitalID='"+strHospitalID+"' union all " +
                   "select distinct ClinicClass,ClinicCode,ClinicSpec,ClinicUnit from regist_type where HospitalID='"+strHospitalID+"'" +
                   ")t)");
            al.Add("obill_recipe_master_temp.HospitalID='"+strHospitalID+"'");
            string[] strFm ={ fm };
            // Cost and Fee are summed over all detail lines of the recipe, registration lines
            // included, as decimal(8,2) and returned as real. PriceClass and PerformDept come from
            // the first detail line by ascending PriceClass, with B folded to A. Class uses
            // ApplyClass 1, 3 and 5 when ApplyClass is set, otherwise the price letter. Example:
            // ApplyClass empty and lines priced B and E gives PriceClass "A" and Class "药品类". A
            // NULL OrderDept or OrderDoctor fails its own CASE comparison and yields a NULL name.
            string[] Fd ={ " distinct Name,ltrim(rtrim(PatientID)) as 'PatientID',Sex,FeeType,VisitDate," +
                         "oBill_Recipe_Master_Temp.VisitNo,oBill_Recipe_Master_Temp.RecipeNo,OrderDept,OrderDoctor,oBill_Recipe_Master_Temp.ItemSet",    
                        " case OrderDept when OrderDept then (select top 1 DeptName from G_B_Dept where DeptID=OrderDept and G_B_Dept.HospitalID='" + strHospitalID + "') end as 'OrderDeptName'",
                        " case OrderDoctor when OrderDoctor then (select top 1 Name from G_B_Worker where WorkerID=OrderDoctor and G_B_Worker.HospitalID='" + strHospitalID + "') end as 'OrderDoctorName'",

                        "cast( (select sum(cast(Cost as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Cost'",
                        "cast( (select sum(cast(Fee as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Fee'",
                        "'InsuranceNo' = (select top 1 InsuranceNo  from Insurance_Outp_Cost_Master c inner join Regist_Visit v on c.oBillID=v.oBillID and c.HospitalID=v.HospitalID where v.VisitNo=oBill_Recipe_Master_Temp.VisitNo and v.HospitalID='" + strHospitalID + "')",
                        "'OrderFlag' = (select top 1 OrderNo from oDoct_Fee_Detail where VisitNo=oBill_Recipe_Master_Temp.VisitNo and RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and HospitalID='" + strHospitalID + "')",
                        "'PriceClass' = (select top 1 case PriceClass when 'A' then 'A' when 'B' then 'A' when 'C' then 'C' else PriceClass end as 'PriceClass' from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'PerformDept' = (select top 1 PerformDept from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'InvoiceClassName' = (select top 1 f.ClassName from obill_recipe_detail_temp e left join G_B_obill_invoice_class f on e.InvoiceClass=f.ClassCode and e.HospitalID=f.HospitalID where e.VisitNo=oBill_Recipe_Master_Temp.VisitNo and e.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and e.HospitalID='" + strHospitalID + "' order by e.InvoiceClass asc)",
                        "'Class' = case when (ApplyClass is not null and ApplyClass<>'') then (case ApplyClass when '1' then '检查' when '3' then '检验' when '5' then '手术' else '其他' end) else (select top 1 case PriceClass when 'A' then '药品类' when 'B' then '药品类' when 'C' then '药品类' else '项目类' end as 'PriceClass' from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)  end " };
            // GetSqlByCondition turns the table list, field list and condition list into the
            // SELECT text that Bind passes on.
            return BLL.DBSelect.GetSqlByCondition(strFm, Fd, al);
        }
        /// <summary>
        /// Unlike Get_SQL, there is no date limit and no registration-item filter: rows are chosen
        /// by patient and PerformDept in this hospital, with the same SourceFlag exclusion.
        /// </summary>
        public string Get_SQL1(string PatientID, string PerformDept)
        {
            ArrayList al = new ArrayList();
            string fm = "";


            fm = "oBill_Recipe_Master_Temp " +
                " left join obill_recipe_detail_temp " +
                " on oBill_Recipe_Master_Temp.visitno=obill_recipe_detail_temp.VisitNo and oBill_Recipe_Master_Temp.recipeNo=obill_recipe_detail_temp.recipeNo and oBill_Recipe_Master_Temp.HosPitalID=obill_recipe_detail_temp.HosPitalID";

            // Both values come from the query string and are empty when absent, which matches only
            // rows whose column equals "".
            al.Add("obill_recipe_master_temp.PatientID ='" + PatientID.Replace("'", "''") + "'");
            al.Add("PerformDept='" + PerformDept.Replace("'", "''") + "'");
            // From Page_Load this runs only when Flag is "Drug", so the ordering-doctor condition
            // is skipped and recipes from any doctor appear.
            if (this.Flag.ToLower()!="drug")
            {
                al.Add("oBill_Recipe_Master_Temp.orderdoctor='" + strWorkerID + "'");
            }
            //排除病区取药，病区退药，婴儿费
            al.Add("isnull(oBill_Recipe_Master_Temp.SourceFlag,0) not in (12,22,32)");
            al.Add("obill_recipe_master_temp.HospitalID='"+strHospitalID+"'");
            string[] strFm ={ fm };
            string[] Fd ={ " distinct Name,ltrim(rtrim(PatientID)) as 'PatientID',Sex,FeeType,VisitDate," +
                         "oBill_Recipe_Master_Temp.VisitNo,oBill_Recipe_Master_Temp.RecipeNo,OrderDept,OrderDoctor,oBill_Recipe_Master_Temp.ItemSet",    
                        " case OrderDept when OrderDept then (select top 1 DeptName from G_B_Dept where DeptID=OrderDept and G_B_Dept.HospitalID='" + strHospitalID + "') end as 'OrderDeptName'",
                        " case OrderDoctor when OrderDoctor then (select top 1 Name from G_B_Worker where WorkerID=OrderDoctor and G_B_Worker.HospitalID='" + strHospitalID + "') end as 'OrderDoctorName'",

                        "cast( (select sum(cast(Cost as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Cost'",
                        "cast( (select sum(cast(Fee as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Fee'",
                        "'InsuranceNo' = (select top 1 InsuranceNo  from Insurance_Outp_Cost_Master c inner join Regist_Visit v on c.oBillID=v.oBillID and c.HospitalID=v.HospitalID where v.VisitNo=oBill_Recipe_Master_Temp.VisitNo and v.HospitalID='" + strHospitalID + "')",
                        "'OrderFlag' = (select top 1 OrderNo from oDoct_Fee_Detail where VisitNo=oBill_Recipe_Master_Temp.VisitNo and RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and HospitalID='" + strHospitalID + "')",
                        "'PriceClass' = (select top 1 case PriceClass when 'A' then 'A' when 'B' then 'A' when 'C' then 'C' else PriceClass end as 'PriceClass' from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'PerformDept' = (select top 1 PerformDept from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'InvoiceClassName' = (select top 1 f.ClassName from obill_recipe_detail_temp e left join G_B_obill_invoice_class f on e.InvoiceClass=f.ClassCode and e.HospitalID=f.HospitalID where e.VisitNo=oBill_Recipe_Master_Temp.VisitNo and e.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and e.HospitalID='" + strHospitalID + "' order by e.InvoiceClass asc)",
                        "'Class' = case when (ApplyClass is not null and ApplyClass<>'') then (case ApplyClass when '1' then '检查' when '3' then '检验' when '5' then '手术' else '其他' end) else (select top 1 case PriceClass when 'A' then '药品类' when 'B' then '药品类' when 'C' then '药品类' else '项目类' end as 'PriceClass' from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)  end " };
            return BLL.DBSelect.GetSqlByCondition(strFm, Fd, al);
        }
        /// <summary>
        /// Selects recipes containing registration or clinic items from regist_type. The literal
        /// "挂号费" in place of a patient ID selects today's recipes by the current doctor with no
        /// ApplyNo and the optional visit filter. Any other value selects that patient's recipes on
        /// any date, filtered by doctor unless Flag is drug.
        /// </summary>
        public string Get_SQL2(string PatientID)
        {
            ArrayList al = new ArrayList();
            string fm = "";


            fm = "oBill_Recipe_Master_Temp " +
                " left join obill_recipe_detail_temp " +
                " on oBill_Recipe_Master_Temp.visitno=obill_recipe_detail_temp.VisitNo and oBill_Recipe_Master_Temp.recipeNo=obill_recipe_detail_temp.recipeNo and oBill_Recipe_Master_Temp.HosPitalID=obill_recipe_detail_temp.HosPitalID";
            // This comparison is the only thing separating the two modes, so a real patient ID
            // equal to this text would take the registration branch.
            if (PatientID == "挂号费")
            {
                al.Add("datediff(dd,getdate(),VisitDate)=0");//今天
                al.Add("(applyNo is null or ApplyNo='')");
                al.Add("oBill_Recipe_Master_Temp.orderdoctor='" + strWorkerID + "'");
                if (this.VisitNo != "")
                {
                    al.Add("oBill_Recipe_Master_Temp.VisitNo='" + this.VisitNo.Replace("'", "''") + "'");
                }
                //排除病区取药，病区退药，婴儿费
                al.Add("isnull(oBill_Recipe_Master_Temp.SourceFlag,0) not in (12,22,32)");
                //只包含挂号费
                al.Add("convert(varchar,PriceClass)+convert(varchar,PriceCode)+convert(varchar,PriceSpec)+convert(varchar,Unit) in " +
                       "(select convert(varchar,RegistClass)+convert(varchar,RegistCode)+convert(varchar,RegistSpec)+convert(varchar,RegistUnit)" +
                       "from(" +
                       "select distinct RegistClass,RegistCode,RegistSpec,RegistUnit from regist_type where HospitalID='"+strHospitalID+"' union all " +
                       "select distinct ClinicClass,ClinicCode,ClinicSpec,ClinicUnit from regist_type where HospitalID='"+strHospitalID+"'" +
                       ")t)");
                al.Add("obill_recipe_master_temp.HospitalID='"+strHospitalID+"'");
            }
            else
            {
                if (this.Flag.ToLower() != "drug")
                {
                    al.Add("oBill_Recipe_Master_Temp.orderdoctor='" + strWorkerID + "'");
                }
                al.Add("obill_recipe_master_temp.PatientID ='" + PatientID.Replace("'", "''") + "'");
                al.Add("isnull(oBill_Recipe_Master_Temp.SourceFlag,0) not in (12,22,32)");
                //只包含挂号费
                al.Add("convert(varchar,PriceClass)+convert(varchar,PriceCode)+convert(varchar,PriceSpec)+convert(varchar,Unit) in " +
                       "(select convert(varchar,RegistClass)+convert(varchar,RegistCode)+convert(varchar,RegistSpec)+convert(varchar,RegistUnit)" +
                       "from(" +
                       "select distinct RegistClass,RegistCode,RegistSpec,RegistUnit from regist_type where HospitalID='"+strHospitalID+"' union all " +
                       "select distinct ClinicClass,ClinicCode,ClinicSpec,ClinicUnit from regist_type where HospitalID='"+strHospitalID+"'" +
                       ")t)");
                al.Add("obill_recipe_master_temp.HospitalID='"+strHospitalID+"'");
            }
            string[] strFm ={ fm };
            // The select list matches Get_SQL and Get_SQL1 column for column so the union in
            // Page_Load lines up, but Class is fixed to "挂号费".
            string[] Fd ={ " distinct Name,ltrim(rtrim(PatientID)) as 'PatientID',Sex,FeeType,VisitDate," +
                         "oBill_Recipe_Master_Temp.VisitNo,oBill_Recipe_Master_Temp.RecipeNo,OrderDept,OrderDoctor,oBill_Recipe_Master_Temp.ItemSet",    
                        " case OrderDept when OrderDept then (select top 1 DeptName from G_B_Dept where DeptID=OrderDept and G_B_Dept.HospitalID='" + strHospitalID + "') end as 'OrderDeptName'",
                        " case OrderDoctor when OrderDoctor then (select top 1 Name from G_B_Worker where WorkerID=OrderDoctor and G_B_Worker.HospitalID='" + strHospitalID + "') end as 'OrderDoctorName'",

                        "cast( (select sum(cast(Cost as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Cost'",
                        "cast( (select sum(cast(Fee as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Fee'",
                        "'InsuranceNo' = (select top 1 InsuranceNo  from Insurance_Outp_Cost_Master c inner join Regist_Visit v on c.oBillID=v.oBillID and c.HospitalID=v.HospitalID where v.VisitNo=oBill_Recipe_Master_Temp.VisitNo and v.HospitalID='" + strHospitalID + "')",
                        "'OrderFlag' = (select top 1 OrderNo from oDoct_Fee_Detail where VisitNo=oBill_Recipe_Master_Temp.VisitNo and RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and HospitalID='" + strHospitalID + "')",
                        "'PriceClass' = (select top 1 case PriceClass when 'A' then 'A' when 'B' then 'A' when 'C' then 'C' else PriceClass end as 'PriceClass' from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'PerformDept' = (select top 1 PerformDept from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'InvoiceClassName' = (select top 1 f.ClassName from obill_recipe_detail_temp e left join G_B_obill_invoice_class f on e.InvoiceClass=f.ClassCode and e.HospitalID=f.HospitalID where e.VisitNo=oBill_Recipe_Master_Temp.VisitNo and e.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and e.HospitalID='" + strHospitalID + "' order by e.InvoiceClass asc)",
                        "'Class' = '挂号费' "};
            return BLL.DBSelect.GetSqlByCondition(strFm, Fd, al);
        }
        #endregion
        #region 获取SQL共用
        /// <summary>
        /// Appends to the caller's list rather than a copy, so calling it twice with the same list
        /// repeats these conditions. It queries the master table alone, so unqualified column names
        /// resolve there and no distinct is needed.
        /// </summary>
        public string Get_SQL(ArrayList al)
        {
            //排除病区取药，病区退药，婴儿费
            al.Add("isnull(oBill_Recipe_Master_Temp.SourceFlag,0) not in (12,22,32)");
            //预先扣费过的处方，不显示。
            al.Add("RecipeNo not in( select RecipeNo from Prepay_Deduction where visitNo=obill_recipe_master_temp.VisitNo and Patientid=obill_recipe_master_temp.Patientid and HospitalID=obill_recipe_master_temp.HospitalID and HandleType='1')");
            // Keeps only recipes whose visit has RegistStatus '6' in Regist_Visit for this
            // hospital; the previous condition already dropped recipes with a Prepay_Deduction
            // record of HandleType '1'.
            al.Add("VisitNo in (select VisitNo from Regist_Visit where obill_recipe_master_temp.VisitNo=Regist_Visit.VisitNo and RegistStatus='6' and HospitalID=obill_recipe_master_temp.HospitalID)");
            //去掉材料处方
            al.Add("(ApplyNo is null or ApplyNo='')");
            al.Add("HospitalID='"+strHospitalID+"'");
            string fm = "oBill_Recipe_Master_Temp";
            string[] strFm ={ fm };
            // Class is returned as an empty string on this path, so none of the class tests in
            // grv_RowDataBound match and the deduction cell is never blanked for ModuleFlag "1".
            string[] strField ={ "Name,ltrim(rtrim(PatientID)) as 'PatientID',Sex,FeeType,VisitDate,VisitNo,RecipeNo,OrderDept,OrderDoctor,ItemSet",
                        " case OrderDept when OrderDept then (select top 1 DeptName from G_B_Dept where DeptID=OrderDept and G_B_Dept.HospitalID='" + strHospitalID + "') end as 'OrderDeptName'",
                        " case OrderDoctor when OrderDoctor then (select top 1 Name from G_B_Worker where WorkerID=OrderDoctor and G_B_Worker.HospitalID='" + strHospitalID + "') end as 'OrderDoctorName'",

                        "cast( (select sum(cast(Cost as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Cost'",
                        "cast( (select sum(cast(Fee as decimal(8,2))) from oBill_Recipe_Detail_Temp dt where dt.VisitNo=oBill_Recipe_Master_Temp.VisitNo and dt.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and dt.HospitalID='" + strHospitalID + "') as real) as 'Fee'",
                        "'InsuranceNo' = (select top 1 InsuranceNo  from Insurance_Outp_Cost_Master c inner join Regist_Visit v on c.oBillID=v.oBillID and c.HospitalID=v.HospitalID where v.VisitNo=oBill_Recipe_Master_Temp.VisitNo and v.HospitalID='" + strHospitalID + "')",
                        "'OrderFlag' = (select top 1 OrderNo from oDoct_Fee_Detail where VisitNo=oBill_Recipe_Master_Temp.VisitNo and RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and HospitalID='" + strHospitalID + "')",
                        "'PriceClass' = (select top 1 case PriceClass when 'A' then 'A' when 'B' then 'A' when 'C' then 'C' else PriceClass end as 'PriceClass' from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'PerformDept' = (select top 1 PerformDept from obill_recipe_detail_temp d where d.VisitNo=oBill_Recipe_Master_Temp.VisitNo and d.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and d.HospitalID='" + strHospitalID + "' order by d.PriceClass asc)",
                        "'InvoiceClassName' = (select top 1 f.ClassName from obill_recipe_detail_temp e left join G_B_obill_invoice_class f on e.InvoiceClass=f.ClassCode and e.HospitalID=f.HospitalID where e.VisitNo=oBill_Recipe_Master_Temp.VisitNo and e.RecipeNo=oBill_Recipe_Master_Temp.RecipeNo and e.HospitalID='" + strHospitalID + "' order by e.InvoiceClass asc),'' as Class",
                        "tempRowNumber" };

            return BLL.DBSelect.GetSqlByCondition(strFm, strField, al);
        }
        #endregion
        #region CreateObjSrcPara
        /// <summary>
        /// Points the data source at GetOnePageData and replaces its three select parameters with
        /// the given SQL, order and direction. The names must match that method's parameter names
        /// for the ObjectDataSource to call it.
        /// </summary>
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing first matters because Bind is called again on sort; otherwise a second set
            // of same-named parameters would be added.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";

            System.Web.UI.WebControls.Parameter par1 = new System.Web.UI.WebControls.Parameter("strSQL", TypeCode.String);
            System.Web.UI.WebControls.Parameter par2 = new System.Web.UI.WebControls.Parameter("order", TypeCode.String);
            System.Web.UI.WebControls.Parameter par3 = new System.Web.UI.WebControls.Parameter("orderType", TypeCode.String);

            objSrc.SelectParameters.Add(par1);
            objSrc.SelectParameters.Add(par2);
            objSrc.SelectParameters.Add(par3);


            // The values go in as DefaultValue, and grv_Sorting later reads strSQL back from here
            // to re-sort the same result set.
            par1.DefaultValue = strSQL;
            par2.DefaultValue = order;
            par3.DefaultValue = orderType;
        }
        #endregion
        /// <summary>
        /// For each data row, copies keys and codes into HTML attributes for the page's client
        /// script and opens details from cell 7. It clears the selection cell 0 when the configured
        /// deduction type forbids this class, and runs one extra query per row to collect the
        /// recipe's invoice classes.
        /// </summary>
        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            #region
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView row = (DataRowView)e.Row.DataItem;


                // The column names read here exist in every select list the builders produce;
                // renaming a column in the SQL breaks these lookups at bind time.
                e.Row.Attributes.Add("OrderDeptID", row["OrderDept"].ToString().Trim());
                e.Row.Attributes.Add("OrderDoctorID", row["OrderDoctor"].ToString().Trim());
                e.Row.Attributes.Add("ItemSet", row["ItemSet"].ToString().Trim());
                e.Row.Attributes.Add("VisitNo", row["VisitNo"].ToString().Trim());
                e.Row.Attributes.Add("PatientID", row["PatientID"].ToString().Trim());
                e.Row.Attributes.Add("FeeType", row["FeeType"].ToString().Trim());
                e.Row.Attributes.Add("PriceClass",row["PriceClass"].ToString().Trim());
                e.Row.Attributes.Add("PerformDept", row["PerformDept"].ToString().Trim());
                e.Row.Attributes.Add("InsuranceNo", row["InsuranceNo"].ToString().Trim());
                e.Row.Cells[7].Attributes.Add("onclick", "OpenOrder()");
                e.Row.Cells[7].Style.Value = "cursor:hand";
                e.Row.Cells[7].ToolTip = "点击行即可查看明细信息！";
                //iPreDucClass:要预先扣费的类型。门诊医生可扣款的类型:0,医技科室;1,药剂科室；2，医技药剂科室；3，所有科室均可扣费。
                if (iPreDucClass < 2)
                {
                    // With type 0 only exam, lab and surgery classes (检查, 检验, 手术) are blocked;
                    // type 1 blocks only the drug class; type 2 and any value other than 0, 1 or 3
                    // block nothing.
                    if (iPreDucClass == 0)
                    {
                        if (row["Class"].ToString() == "检查" || row["Class"].ToString() == "检验" || row["Class"].ToString() == "手术")//医技处方
                        {
                            e.Row.Cells[0].Text = "";
                            e.Row.Cells[0].ToolTip = "系统配置：医技类处方不能在此扣费，可在收费处或医技科室扣费";
                        }


                    }
                    else if (iPreDucClass == 1)
                    {
                        if (row["Class"].ToString() == "药品类")
                        {
                            e.Row.Cells[0].Text = "";
                            e.Row.Cells[0].ToolTip = "系统配置：药品类处方不能在此扣费，可在收费处或发药科室扣费";
                        }

                    }
                }
                else if (iPreDucClass == 3)
                {
                    // Type 3 blocks all four classes. Example: type 3 and Class "药品类" clears cell
                    // 0's text and sets the tooltip, while Class "挂号费" or "" leaves the row
                    // selectable.
                    if (row["Class"].ToString() == "检查" || row["Class"].ToString() == "检验" || row["Class"].ToString() == "手术" || row["Class"].ToString() == "药品类")//医技处方
                    {
                        e.Row.Cells[0].Text = "";
                        e.Row.Cells[0].ToolTip = "系统配置：医技类、药品类处方不能在此扣费，可在收费处、医技科室或发药科室扣费";
                    }
                }
                e.Row.Attributes.Add("RecipeNo", row["RecipeNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderFlag", row["OrderFlag"].ToString().Trim());
                // Lists every detail line of this recipe with its invoice class name, so the row
                // attributes reflect all lines and not just the first one used for the
                // InvoiceClassName column.
                string strSQL = "select e.VisitNo,e.RecipeNo,e.InvoiceClass,f.ClassName,e.HospitalID" +
                     " from obill_recipe_detail_temp e left join G_B_obill_invoice_class f on e.InvoiceClass=f.ClassCode and e.HospitalID=f.HospitalID " +
                     " where e.VisitNo='" + row["VisitNo"].ToString().Trim().Replace("'", "''") + "' and e.RecipeNo='" + row["RecipeNo"].ToString().Trim().Replace("'", "''") + "' and e.HospitalID='"+strHospitalID+"' ";
                DataTable dt = new DataTable();
                SqlDataAdapter da = DAL.CBase.myDataAdapter(strSQL);
                SqlCommandBuilder sc = new SqlCommandBuilder(da);
                da.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                da.Fill(dt);
                string InvoiceClassName = "", InvoiceClass = "";
                // Joins class names and codes with commas. Example: lines with codes 01 and 03
                // give "01,,03," before trimming if the first line's class has no name, since
                // DBNull becomes "".
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    InvoiceClassName = InvoiceClassName + dt.Rows[i]["ClassName"].ToString() + ",";
                    InvoiceClass = InvoiceClass + dt.Rows[i]["InvoiceClass"].ToString() + ",";
                }
                // Each row adds a comma, so the text is non-empty exactly when the recipe has
                // detail lines; removing the last comma turns "01,03," into "01,03". With no
                // lines, both attributes stay empty.
                if (InvoiceClassName != "")
                {
                    InvoiceClassName = InvoiceClassName.Remove(InvoiceClassName.LastIndexOf(','));
                    InvoiceClass = InvoiceClass.Remove(InvoiceClass.LastIndexOf(','));
                }
                e.Row.Attributes.Add("InvoiceClassName", InvoiceClassName);
                e.Row.Attributes.Add("InvoiceClass", InvoiceClass);
            }
            #endregion
        }
        /// <summary>
        /// The index is stored so grv_Sorted can put the grid back on this page after a re-sort.
        /// </summary>
        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            this.ViewState["Page_Index"] = e.NewPageIndex;
            grv.PageIndex = e.NewPageIndex;
        }
        /// <summary>
        /// The direction toggles on every sort request regardless of column. Example: the first
        /// click on VisitNo sorts asc, and a following click on RecipeNo sorts desc.
        /// </summary>
        protected void grv_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;

            //排序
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

            // Re-uses the SQL text kept in the data source parameter; only the order and direction
            // change, replacing the initial multi-column order from Page_Load.
            string sql = objSrcGridView.SelectParameters["strSQL"].DefaultValue;
            string order = this.ViewState["SortExpression"].ToString();
            string orderType = this.ViewState["SortDirection"].ToString();

            Bind(sql, order, orderType);
        }
        /// <summary>
        /// Restores the page saved in ViewState after sorting, falling back to the first page when
        /// none was saved.
        /// </summary>
        protected void grv_Sorted(object sender, System.EventArgs e)
        {
            if (this.ViewState["Page_Index"] != null)
            {
                grv.PageIndex = (int)this.ViewState["Page_Index"];
            }
            else
            {
                grv.PageIndex = 0;
            }
        }

    }
}
