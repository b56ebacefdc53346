/*
 * Shows a visit's executed outpatient orders and their fee lines so that quantities can be
 * changed, and saves the changes through an AjaxPro method. On first load, Inits copies
 * query-string and session keys into fields, hidden inputs and view state and reads the billing
 * rounding parameter. Orders are then read for one recipe or, when Flag is "1", for the whole
 * visit. Fee lines are read with amounts already returned for the recipe's charge date subtracted.
 * The two RowDataBound handlers copy row keys into HTML attributes and build input boxes for
 * client script. SaveUpdate passes the client-built strings and session identities to the business
 * layer.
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

namespace Web.oDOCT
{
    public partial class oDoct_Order_Update : System.Web.UI.Page
    {
        /// <summary>
        /// These fields are filled only by Inits on first load. On postback they stay empty, and
        /// the hidden fields and view state carry the keys instead.
        /// </summary>
        string VisitNo = "";
        string PatientID = "";
        string OrderNo = "";
        string OrderSubNo = "";
        string RecipeNo = "";
        string HospitalID = "";
        string Flag = "";//是否需要取处方的所有医嘱，默认为不需要

        protected void Page_Load(object sender, EventArgs e)
        {
            //判断是否登陆系统
            HisControl.HisLogin.ChkSession("");
            //设置页面不缓存
            HisControl.HisLogin.SetHeaderNoCache();
            // Registration runs on every request so client script can call SaveUpdate.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Order_Update));
            if (!this.Page.IsPostBack)
            {
                // Inits must run before the queries below, which read the fields it sets.
                Inits();
                
                try
                {
                    DataTable dt = null;
                    // With Flag "1", the recipe number is ignored and every executed order of the
                    // visit is listed.
                    if (Flag == "1")
                    {
                        dt = GetVisitOrderALL(VisitNo, HospitalID);
                    }
                    else
                    {
                        dt = GetVisitOrder(VisitNo, RecipeNo, HospitalID);
                    }
                    this.grv_Order.DataSource = dt;
                    this.grv_Order.DataBind();
                    // The charge date is read before the fee query because that query matches
                    // return records by this date; when no paid bill is found, an empty string is
                    // compared.
                    string RecipeDate = GetRecipeDate(VisitNo, RecipeNo, HospitalID);
                    DataTable dtFee = GetVisitFee(VisitNo, RecipeNo, HospitalID, RecipeDate);
                    this.grv_Fee.DataSource = dtFee;
                    this.grv_Fee.DataBind();
                   
                }
                catch (Exception exp)
                {
                    // The original exception is kept as the inner exception, and its message and
                    // inner exception text are added to the new message.
                    throw new ApplicationException("示例友情提示：" + exp.Message + "$\n" + exp.InnerException, exp);
                }
            }
        }

        /// <summary>
        /// 初始化方法
        /// </summary>
        private void Inits()
        {
            // Any missing key among VisitNo, PatientID, RecipeNo, OrderNo and OrderSubNo throws a
            // NullReferenceException; only Flag is optional.
            VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
            PatientID = Request.QueryString["PatientID"].ToString().Trim();
            RecipeNo = Request.QueryString["RecipeNo"].ToString().Trim();
            OrderNo = Request.QueryString["OrderNo"].ToString().Trim();
            OrderSubNo = Request.QueryString["OrderSubNo"].ToString().Trim();
            HospitalID = Session["HospitalID"].ToString().Trim();
            if (Request.QueryString["Flag"] != null)
            {
                Flag = Request.QueryString["Flag"].ToString().Trim();
            }
            // The hidden inputs expose the keys to client script.
            h_VisitNo.Value = VisitNo;
            h_PatientID.Value = PatientID;
            h_OrderNo.Value = OrderNo;
            h_OrderSubNo.Value = OrderSubNo;
            h_RecipeNo.Value = RecipeNo;
            h_HospitalID.Value = HospitalID;
            this.ViewState["VisitNo"] = VisitNo;
            this.ViewState["OrderNo"] = OrderNo;
            this.ViewState["OrderSubNo"] = OrderSubNo;
            this.ViewState["RecipeNo"] = RecipeNo;
            TitleTool1.Add("门诊医嘱", "");
            oBillParam();
        }

        /// <summary>
        /// 门诊收费参数列表
        /// </summary>
        private void oBillParam()
        {
            // The parameter table is keyed by name; when the rounding rule is absent, "A1" is
            // used.
            Hashtable ht_para = BLL.Admin.Parameter.getParameterInfo("oBILL", "", Session["HospitalID"].ToString().Trim());
            h_System_Money.Value = (ht_para["门诊收费舍入原则"] == null ? "A1" : ht_para["门诊收费舍入原则"].ToString().Trim());
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 得到病人处方明细
        /// </summary>
        /// <param name="VisitNo">病人序号</param>
        /// <param name="RecipeNo">处方号</param>
        /// <param name="HospitalID">医疗机构ID</param>
        private DataTable GetVisitOrder(string VisitNo,string RecipeNo,string HospitalID)
        {
            ArrayList alParm = new ArrayList();//查询条件
            alParm.Add("VisitNo='" + SqlText(VisitNo) + "'");
            alParm.Add("RecipeNo='" + SqlText(RecipeNo) + "'");
            alParm.Add("HospitalID='" + SqlText(HospitalID) + "'");
            // OrderFlag 3 is the code the OrderFlagName column below labels 执行, so only those
            // orders are listed.
            alParm.Add("OrderFlag=3");
            string[] strTableName = new string[] { "oDoct_Order" };
            // Each "case X when X then (lookup) end" compares the column with itself, so a
            // non-null code gets its looked-up name and a null code gives null. BillFlag and
            // OrderFlag codes outside the listed ones also give null labels.
            string[] strFieldName = new string[] { "VisitNo", "PatientID", "RecipeNo", "OrderNo", "OrderSubNo", 
             "OrderClass", "OrderCode", "case OrderClass when OrderClass then (select ClassName from G_B_Clinic_Class where ClassCode=OrderClass and G_B_Clinic_Class.HospitalID=oDoct_Order.HospitalID) end as 'ClassName'", 
                "OrderText", "cast(Dosage as real) as Dosage", "DosageUnit", "Administration", "Duration", "DurationUnit", "Frequecy", 
                "FreqDesc", "Dept", "Doctor", "FreqIntervalUnit", "FreqInterval", "FreqCounter","case Dept when Dept then (select DeptName from G_B_Dept where DeptID=Dept and G_B_Dept.HospitalID=oDoct_Order.HospitalID) end as 'DeptName'",
                "case Doctor when Doctor then (select Name from G_B_Worker where WorkerID=Doctor and G_B_Worker.HospitalID=oDoct_Order.HospitalID) end as 'DoctorName'", 
                "OrderResult", "Memo", "OrderFlag", "BillFlag",
                "case BillFlag when '0' then '尚未计费' when '1' then '正常计费' when '5' then '自带药' when '6' then '不计费' when '9' then '手工计费' end as 'BillFlagName'", 
                "case OrderFlag when 1 then '新开' when 3 then '执行' when 5 then '作废' when 6 then '退费' end as 'OrderFlagName'" };
            string strSQL = BLL.DBSelect.GetSqlByCondition(strTableName, strFieldName, alParm);
            DataTable dt = DAL.CBase.myDataTable(strSQL);
            return dt;
        }
        /// <summary>
        /// 得到病人处方明细
        /// </summary>
        private DataTable GetVisitOrderALL(string VisitNo, string HospitalID)
        {
            // Same as GetVisitOrder without the RecipeNo condition; the field list must stay
            // identical because both results bind to grv_Order.
            ArrayList alParm = new ArrayList();//查询条件
            alParm.Add("VisitNo='" + SqlText(VisitNo) + "'");
            alParm.Add("HospitalID='" + SqlText(HospitalID) + "'");
            alParm.Add("OrderFlag=3");
            string[] strTableName = new string[] { "oDoct_Order" };
            string[] strFieldName = new string[] { "VisitNo", "PatientID", "RecipeNo", "OrderNo", "OrderSubNo", 
                "OrderClass", "OrderCode", "case OrderClass when OrderClass then (select ClassName from G_B_Clinic_Class where ClassCode=OrderClass and G_B_Clinic_Class.HospitalID=oDoct_Order.HospitalID) end as 'ClassName'", 
                "OrderText", "cast(Dosage as real) as Dosage", "DosageUnit", "Administration", "Duration", "DurationUnit", "Frequecy", 
                "FreqDesc", "Dept", "Doctor", "FreqIntervalUnit", "FreqInterval", "FreqCounter","case Dept when Dept then (select DeptName from G_B_Dept where DeptID=Dept and G_B_Dept.HospitalID=oDoct_Order.HospitalID) end as 'DeptName'",
                "case Doctor when Doctor then (select Name from G_B_Worker where WorkerID=Doctor and G_B_Worker.HospitalID=oDoct_Order.HospitalID) end as 'DoctorName'", 
                "OrderResult", "Memo", "OrderFlag", "BillFlag",
                "case BillFlag when '0' then '尚未计费' when '1' then '正常计费' when '5' then '自带药' when '6' then '不计费' when '9' then '手工计费' end as 'BillFlagName'", 
                "case OrderFlag when 1 then '新开' when 3 then '执行' when 5 then '作废' when 6 then '退费' end as 'OrderFlagName'" };
            string strSQL = BLL.DBSelect.GetSqlByCondition(strTableName, strFieldName, alParm);
            DataTable dt = DAL.CBase.myDataTable(strSQL);
            return dt;
        }
        /// <summary>
        /// Each fee line is joined to drug info by price code and by a spec string of DrugSpec +
        /// '--' + SerialNo, so spec "10mg" with serial 3 matches PriceSpec "10mg--3". A second left
        /// join adds per-item sums of returned amount, cost and fee for this visit, recipe and
        /// charge date.
        /// </summary>
        private DataTable GetVisitFee(string VisitNo, string RecipeNo, string HospitalID,string RecipeDate)
        {
            ArrayList alParm = new ArrayList();//查询条件
            alParm.Add("ofd.VisitNo='" + SqlText(VisitNo) + "'");
            alParm.Add("ofd.RecipeNo='" + SqlText(RecipeNo) + "'");
            alParm.Add("ofd.HospitalID='" + SqlText(HospitalID) + "'");
            string[] strTableName = new string[] 
            { 
                @"oDoct_Fee_Detail ofd left join Drug_Info di on PriceCode=DrugCode and DrugSpec+'--'+convert(varchar(10),SerialNo)=PriceSpec and ofd.HospitalID=di.HospitalID 
                                 left join 
                                 (
                                   select VisitNo,RecipeNo,ItemNo,'CutAmount'=isnull(sum(Amount),0),'CutCost'=isnull(sum(Cost),0),'CutFee'=isnull(sum(Fee),0),HospitalID from Drug_ReRecipe_Detail 
                                   where VisitNo='" + SqlText(VisitNo)
                            + "' and RecipeNo='" + SqlText(RecipeNo)
                            + "' and HospitalID='" + SqlText(HospitalID)
                            + "' and RecipeDate='" + SqlText(RecipeDate)
                            +@"' group by RecipeDate,VisitNo,RecipeNo,ItemNo,HospitalID
                                 ) dt on ofd.VisitNo=dt.VisitNo and ofd.RecipeNo=dt.RecipeNo and ofd.RecipeSubNo=dt.ItemNo and ofd.HospitalID=dt.HospitalID"
            };
            // isnull turns missing return sums into 0, and missing drug pack sizes into 1, so
            // lines with no return or no drug match still compute.
            string[] strFieldName = new string[] {"ofd.VisitNo", "PatientID", "ofd.RecipeNo", "RecipeSubNo", "OrderNo", "OrderSubNo","OrderItemNo", 
                "PriceClass", "(select top 1 ClassName from G_B_Price_Class gbpc where gbpc.ClassCode=ofd.PriceClass and gbpc.HospitalID=ofd.HospitalID) as ClassName", "PriceCode", "PriceName", "PriceSpec","Unit","PerformDept",
                "(select DeptName from G_B_Dept gbd where gbd.DeptID=ofd.PerformDept and gbd.HospitalID=ofd.HospitalID) as 'PerformDeptName'","ofd.Price", "ofd.Amount", "ofd.ItemSet", 
                "ofd.Cost", "ofd.Fee","'CutAmount'=isnull(dt.CutAmount,0),'CutCost'=isnull(dt.CutCost,0),'CutFee'=isnull(dt.CutFee,0),FeeFlag,case FeeFlag when '0' then '正常交费' when '1' then '未交费' when '2' then '已退费' end as 'FeeFlagName'",
                "isnull(DosageAmount,1) as DosageAmount","isnull(PackageAmount,1) as PackageAmount"};
            string strSQL = BLL.DBSelect.GetSqlByCondition(strTableName, strFieldName, alParm);
            DataTable dt = DAL.CBase.myDataTable(strSQL);
            return dt;
        }

        /// <summary>
        /// grid数据绑定
        /// </summary>
        protected void grv_Order_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows are handled; header and footer rows skip this code.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // Row keys go into tr attributes for client script; NewRow "No" marks rows loaded
                // from the database.
                e.Row.Attributes.Add("VisitNo", drv["VisitNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderNo", drv["OrderNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderSubNo", drv["OrderSubNo"].ToString().Trim());
                e.Row.Attributes.Add("RecipeNo", drv["RecipeNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderClass", drv["OrderClass"].ToString().Trim());
                e.Row.Attributes.Add("OrderFlag", drv["OrderFlag"].ToString().Trim());
                e.Row.Attributes.Add("Duration", drv["Duration"].ToString().Trim());
                e.Row.Attributes.Add("OrderResult", drv["OrderResult"].ToString().Trim());
                e.Row.Attributes.Add("Frequecy", drv["Frequecy"].ToString().Trim());
                e.Row.Attributes.Add("FreqIntervalUnit", drv["FreqIntervalUnit"].ToString().Trim());
                e.Row.Attributes.Add("FreqInterval", drv["FreqInterval"].ToString().Trim());
                e.Row.Attributes.Add("FreqCounter", drv["FreqCounter"].ToString().Trim());
                e.Row.Attributes.Add("NewRow", "No");
                // Only order classes A, B and C get the frequency list filled; for the others,
                // cell 8 is blanked.
                if (drv["OrderClass"].ToString() == "A" || drv["OrderClass"].ToString() == "B" || drv["OrderClass"].ToString() == "C")
                {
                    DropDownList drop_NewFrequecy = e.Row.FindControl("drop_NewFrequecy") as DropDownList;
                    if (drop_NewFrequecy != null)
                    {
                        // The frequency table is read again for each matching row.
                        DataTable dtFre = BLL.oDoct.oDoct_Operator.GetOrder_Frequency();
                        drop_NewFrequecy.DataSource = dtFre;
                        drop_NewFrequecy.DataTextField = "FreqID";
                        drop_NewFrequecy.DataValueField = "FreqID";
                        drop_NewFrequecy.DataBind();
                        // Item i matches table row i because DataBind adds one item per row in
                        // order. The attributes let script read the chosen frequency's counter,
                        // interval and unit.
                        for (int i = 0; i < dtFre.Rows.Count; i++)
                        {
                            drop_NewFrequecy.Items[i].Attributes.Add("FreqCounter", dtFre.Rows[i]["FreqCounter"].ToString());
                            drop_NewFrequecy.Items[i].Attributes.Add("FreqInterval", dtFre.Rows[i]["FreqInterval"].ToString());
                            drop_NewFrequecy.Items[i].Attributes.Add("FreqIntervalUnit", dtFre.Rows[i]["FreqIntervalUnit"].ToString());
                        }
                    }
                }
                else
                {
                    e.Row.Cells[8].Text = "";
                }
                // When the class name contains 草药, the duration box is rendered disabled. In both
                // cases the value is attribute-encoded, and the box replaces cell 10 by position.
                if (drv["ClassName"].ToString().IndexOf("草药") >= 0)
                {
                    e.Row.Cells[10].Text = "<input type='text' name='txtDuration' value='" + HttpUtility.HtmlAttributeEncode(drv["Duration"].ToString()) + "' style='width:50px' disabled='1' />";
                }
                else
                {
                    e.Row.Cells[10].Text = "<input type='text' name='txtDuration' value='" + HttpUtility.HtmlAttributeEncode(drv["Duration"].ToString()) + "' style='width:50px' />";
                }
            }
        }

        /// <summary>
        /// 明细费用gird绑定
        /// </summary>
        protected void grv_Fee_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Only data rows are handled. Every fee key is copied to the row so client script can
            // rebuild the changed fee lines.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                //添加属性
                e.Row.Attributes.Add("VisitNo", drv["VisitNo"].ToString().Trim());
                e.Row.Attributes.Add("PatientID", drv["PatientID"].ToString().Trim());
                e.Row.Attributes.Add("OrderNo", drv["OrderNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderSubNo", drv["OrderSubNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderItemNo", drv["OrderItemNo"].ToString().Trim());
                e.Row.Attributes.Add("RecipeNo", drv["RecipeNo"].ToString().Trim());
                e.Row.Attributes.Add("RecipeSubNo", drv["RecipeSubNo"].ToString().Trim());
                e.Row.Attributes.Add("FeeFlag", drv["FeeFlag"].ToString().Trim());
                e.Row.Attributes.Add("DosageAmount", drv["DosageAmount"].ToString().Trim());
                e.Row.Attributes.Add("PackageAmount", drv["PackageAmount"].ToString().Trim());
                e.Row.Attributes.Add("Cost", drv["Cost"].ToString().Trim());
                e.Row.Attributes.Add("CutCost", drv["CutCost"].ToString().Trim());
                e.Row.Attributes.Add("Fee", drv["Fee"].ToString().Trim());
                e.Row.Attributes.Add("CutFee", drv["CutFee"].ToString().Trim());
                e.Row.Attributes.Add("NewRow", "No");
                e.Row.Attributes.Add("PriceClass", drv["PriceClass"].ToString().Trim());
                //实际花费，金额，并赋值。
                e.Row.Cells[9].Text = (Convert.ToDouble(drv["Cost"].ToString().Trim()) - Convert.ToDouble(drv["CutCost"].ToString().Trim())).ToString();
                e.Row.Cells[10].Text = (Convert.ToDouble(drv["Fee"].ToString().Trim()) - Convert.ToDouble(drv["CutFee"].ToString().Trim())).ToString(); 
                //用于下面计算收费总金额
                e.Row.Attributes.Add("LeftCost", (Convert.ToDouble(drv["Cost"].ToString().Trim()) - Convert.ToDouble(drv["CutCost"].ToString().Trim())).ToString());
                e.Row.Attributes.Add("LeftFee", (Convert.ToDouble(drv["Fee"].ToString().Trim()) - Convert.ToDouble(drv["CutFee"].ToString().Trim())).ToString());
                //修改数量列赋值
                string leftAmount = (Convert.ToDouble(drv["Amount"].ToString()) - Convert.ToDouble(drv["CutAmount"].ToString())).ToString();
                e.Row.Cells[5].Text = "<input type='text' name='txtNewAmount' value='" + leftAmount + "' onblur='SetCost(this)' style='width:50px' />";
                e.Row.Attributes.Add("Count", leftAmount);
            }
        }

        /// <summary>
        /// 保存修改数据方法
        /// </summary>
        /// <param name="VisitNo">就诊序号</param>
        /// <param name="PatientID">病人ID</param>
        /// <param name="RecipeNo">处方号</param>
        /// <param name="Flag">是否计费0退0，1退1</param>
        /// <param name="DrugFlag">药品退药标识1并分单退药，2直接退药</param>
        /// <param name="strOrder">医嘱串联</param>
        /// <param name="strFee">费用串联</param>
        /// <param name="strNewRecipe">重开处方串联</param>
        /// <param name="DrugAmountChange">退药退费标识</param>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string SaveUpdate(string VisitNo, string PatientID, string RecipeNo, int Flag, string DrugFlag, string strOrder, string strFee, string strNewRecipe, string DrugAmountChange)
        {
            // Session values are read through HttpContext.Current, which the ReadWrite requirement
            // makes available to the AjaxPro call. The business layer's result string is returned
            // unchanged.
            string strInfo = BLL.oDoct.oDoct_Fee.SaveUpdate(VisitNo, PatientID, RecipeNo, Flag, DrugFlag, strOrder, strFee, strNewRecipe, DrugAmountChange, System.Web.HttpContext.Current.Session["WorkerID"].ToString(),
                System.Web.HttpContext.Current.Session["HospitalID"].ToString(), System.Web.HttpContext.Current.Session["DeptID"].ToString());
            return strInfo;
        }

        /// <summary>
        /// 得到收费日期
        /// </summary>
        private string GetRecipeDate(string VisitNo, string RecipeNo, string HospitalID)
        {
            string strDate = "";
            // Finds the bill date through the recipe's bill entry and an invoice with FeeFlag 1,
            // all within this hospital, reading with nolock hints.
            string strSql = @"select bm.FeeDate from obill_master bm (nolock) inner join 
                            (select oBillID,InvoiceNo,HospitalID from obill_recipe_master (nolock) where VisitNo='" + SqlText(VisitNo)
                        + "' and RecipeNo='" + SqlText(RecipeNo) + "' and HospitalID='" + SqlText(HospitalID) +@"'
                            ) m on m.obillid=bm.obillid and m.hospitalID=bm.hospitalID 
                            inner join obill_Invoice i (nolock) on m.InvoiceNo=i.InvoiceNo and m.obillid=i.obillid and m.hospitalID=i.hospitalID where i.FeeFlag=1 and i.HospitalID='" + SqlText(HospitalID) +@"'  and bm.HospitalID='" + SqlText(HospitalID) +"'";
            DataTable dt = DAL.CBase.myDataTable(strSql);
            // Only the first row is used when several match, and an empty string is returned when
            // none do.
            if (dt.Rows.Count > 0)
            {
                strDate = dt.Rows[0][0].ToString().Trim();
            }
            return strDate;
        }
    }
}
