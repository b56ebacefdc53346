/*
 * Shows the orders of one visit, named by the VisitNo query string, in a grid, and exposes three
 * AjaxPro methods for deleting, cancelling and checking orders. On the first request Page_Load
 * loads the insurance fee types into strFeeType, binds the grid and puts a service address from
 * the hospital parameters into a hidden field. grv_RowDataBound copies each order's columns onto
 * its row as HTML attributes and, by status, reissue number, order class and bill flag, sets
 * enabled or greyed buttons and print links. The Ajax methods take the hospital from the session,
 * not from their argument.
 */
namespace Web.oDOCT
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using AjaxPro;

    /// <summary>
    /// 类
    /// </summary>
    public class oDoct_Order_Detail : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected YYControls.SmartGridView grv;
        protected HiddenField hidServerUrl;

        /// <summary>
        /// Page_Load方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // Registering the page type lets AjaxPro generate client proxies for the three
            // AjaxMethod members below; it runs on postbacks too.
            Utility.RegisterTypeForAjax(typeof(oDoct_Order_Detail));
            if (!this.Page.IsPostBack)
            {
                //从查询URL中取得各个查询条件
                string VisitNo = Request.QueryString["VisitNo"].ToString().Trim();
                // strFeeType must be filled before Bind, because binding raises grv_RowDataBound,
                // which calls strFeeType.Contains on every drug row.
                this.strFeeType = BLL.oDoct.oDoct_Operator.GetInsuranceFeeType(Session["HospitalID"].ToString());
                this.Bind(VisitNo, Session["HospitalID"].ToString());
                //合理用药服务地址
                Hashtable ht = BLL.Admin.Parameter.getParameterInfo("", "", Session["HospitalID"].ToString());
                // The parameter must exist: a missing key gives null and ToString throws a
                // NullReferenceException.
                this.hidServerUrl.Value = ht["合理用药服务地址"].ToString().Trim();
            }
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="VisitNo"></param>
        /// <param name="HospitalID"></param>
        private void Bind(string VisitNo, string HospitalID)
        {
            // The returned table must have every column grv_RowDataBound reads, such as
            // AmountPrice, ReOrderNo, OrderNewFlag and FeeType, or binding throws.
            DataTable dt = BLL.oDoct.oDoct_Fee.GetOrderDetail(VisitNo, HospitalID);
            this.grv.DataSource = dt;
            this.grv.DataBind();

        }

        /// <summary>
        /// 在每一行被绑定数据时被调用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView drv = (DataRowView)e.Row.DataItem;
                // Each attribute is rendered on the row's tr element, carrying the order's keys
                // and values to the browser; NewRow is No for every bound row.
                e.Row.Attributes.Add("NewRow", "No");
                e.Row.Attributes.Add("PatientID", drv["PatientID"].ToString().Trim());
                e.Row.Attributes.Add("VisitNo", drv["VisitNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderNo", drv["OrderNo"].ToString().Trim());
                e.Row.Attributes.Add("OrderSubNo", drv["OrderSubNo"].ToString().Trim());
                e.Row.Attributes.Add("RecipeNo", drv["RecipeNo"].ToString().Trim());
                e.Row.Attributes.Add("ClinicClass", drv["OrderClass"].ToString().Trim());
                e.Row.Attributes.Add("OrderCode", drv["OrderCode"].ToString().Trim());
                // AmountPrice is a comma-separated list read by position: 0 amount, 1 price, 2
                // spec, 3 unit. For "2,3.5,10mg,box" the row gets OrderSpec 10mg and OrderUnit
                // box; fewer than four parts throws IndexOutOfRangeException.
                e.Row.Attributes.Add("OrderSpec", drv["AmountPrice"].ToString().Split(',')[2]);
                e.Row.Attributes.Add("OrderUnit", drv["AmountPrice"].ToString().Split(',')[3]);
                e.Row.Attributes.Add("FreqCounter", drv["FreqCounter"].ToString().Trim());
                e.Row.Attributes.Add("FreqInterval", drv["FreqInterval"].ToString().Trim());
                e.Row.Attributes.Add("FreqIntervalUnit", drv["FreqIntervalUnit"].ToString().Trim());
                e.Row.Attributes.Add("OrderDept", drv["Dept"].ToString().Trim());
                e.Row.Attributes.Add("OrderDoctor", drv["Doctor"].ToString().Trim());
                e.Row.Attributes.Add("BillFlag", drv["BillFlag"].ToString().Trim());
                e.Row.Attributes.Add("Dosage", drv["Dosage"].ToString().Trim());
                e.Row.Attributes.Add("Duration", drv["Duration"].ToString().Trim());
                e.Row.Attributes.Add("OrderStatus", drv["OrderFlag"].ToString().Trim());
                e.Row.Attributes.Add("InsurRecipe", drv["InsurRecipeFlag"].ToString().Trim());
                e.Row.Attributes.Add("DrugInsurClass", "");
                e.Row.Attributes.Add("Amount", drv["AmountPrice"].ToString().Split(',')[0]);
                e.Row.Attributes.Add("Price", drv["AmountPrice"].ToString().Split(',')[1]);
                e.Row.Attributes.Add("DrugForm", drv["DrugForm"].ToString().Trim());     

                // OrderFlag 5 greys out both the update and delete buttons; their onclick stays
                // but each image is marked disabled.
                if (drv["OrderFlag"].ToString().Trim() == "5")
                {
                    e.Row.Cells[0].Text = "<img name='btn_Up' onclick='Update()' src='../Image/Gridbutton/DisImg/dot_6.gif' disabled='1'></img>";
                    e.Row.Cells[1].Text = "<img name='btn_Del' onclick='Delete()' src='../Image/Gridbutton/DisImg/delete.gif' disabled='1'></img>";
                }
                // OrderFlag 6 greys both buttons too, and when OrderNewFlag is 1 cell 16 becomes a
                // Cancel link showing the status name.
                if (drv["OrderFlag"].ToString().Trim() == "6")
                {
                    e.Row.Cells[0].Text = "<img name='btn_Up' onclick='Update()' src='../Image/Gridbutton/DisImg/dot_6.gif' disabled='1'></img>";
                    e.Row.Cells[1].Text = "<img name='btn_Del' onclick='Delete()' src='../Image/Gridbutton/DisImg/delete.gif' disabled='1'></img>";
                    //医生作废的药品可以取消作废
                    if (drv["OrderNewFlag"].ToString() == "1")
                    {
                        e.Row.Cells[16].Text = "<span style='cursor:hand' title='取消作废' onclick='Cancel()'><u>" + drv["OrderFlagName"].ToString().Trim() + "</u></span>";
                    }
                }
                // OrderFlag 3 enables only the update button, with a different image and tooltip;
                // delete stays disabled.
                if (drv["OrderFlag"].ToString().Trim() == "3")
                {
                    e.Row.Cells[0].Text = "<img name='btn_Up' onclick='Update()' src='../Image/Gridbutton/chongxiao.gif' style='cursor:hand' title='医嘱改费用'></img>";
                    e.Row.Cells[1].Text = "<img name='btn_Del' onclick='Delete()' src='../Image/Gridbutton/DisImg/delete.gif' disabled='1'></img>";
                }
                // Runs after the status checks, so for any row with a ReOrderNo it overrides their
                // buttons: flag 3 keeps update enabled, every other flag gets both buttons
                // disabled without onclick.
                if (drv["ReOrderNo"].ToString().Trim() != "")
                {
                    if (drv["OrderFlag"].ToString().Trim() == "3")
                    {
                        e.Row.Cells[0].Text = "<img name='btn_Up' onclick='Update()'  src='../Image/Gridbutton/chongxiao.gif' style='cursor:hand' title='医嘱改费用'></img>";
                        e.Row.Cells[1].Text = "<img name='btn_Del' src='../Image/Gridbutton/DisImg/delete.gif' disabled='1'></img>";
                    }
                    else
                    {
                        e.Row.Cells[0].Text = "<img name='btn_Up' src='../Image/Gridbutton/DisImg/dot_6.gif' disabled='1'></img>";
                        e.Row.Cells[1].Text = "<img name='btn_Del' src='../Image/Gridbutton/DisImg/delete.gif' disabled='1'></img>";
                    }
                }
                // Classes A, B and C get Drug print links on cells 2 and 3, unless BillFlag is 6.
                if (drv["OrderClass"].ToString().Trim() == "A" || drv["OrderClass"].ToString().Trim() == "B" || drv["OrderClass"].ToString().Trim() == "C")
                {
                    if (drv["BillFlag"].ToString().Trim() != "6")
                    {
                        e.Row.Cells[2].Attributes.Add("style", "font-weight:bold;text-decoration:underline;cursor:hand");
                        e.Row.Cells[2].Attributes.Add("onclick", "PrintRecipe('Drug')");
                        e.Row.Cells[2].ToolTip = "点击打印处方单！";

                        e.Row.Cells[3].Attributes.Add("style", "font-weight:bold;text-decoration:underline;cursor:hand");
                        e.Row.Cells[3].Attributes.Add("onclick", "Print_SYD('Drug')");
                        e.Row.Cells[3].ToolTip = "点击打印输液单！";
                    }
                }
                // Every class other than A to E gets the Item print links under the same BillFlag
                // rule; D and E get no print link.
                if (drv["OrderClass"].ToString().Trim() != "A" && drv["OrderClass"].ToString().Trim() != "B" && drv["OrderClass"].ToString().Trim() != "C" && drv["OrderClass"].ToString().Trim() != "D" && drv["OrderClass"].ToString().Trim() != "E" && drv["BillFlag"].ToString().Trim() != "6")
                {
                    e.Row.Cells[2].Attributes.Add("style", "font-weight:bold;text-decoration:underline;cursor:hand");
                    e.Row.Cells[2].Attributes.Add("onclick", "PrintRecipe('Item')");
                    e.Row.Cells[2].ToolTip = "点击打印处方单！";

                    e.Row.Cells[3].Attributes.Add("style", "font-weight:bold;text-decoration:underline;cursor:hand");
                    e.Row.Cells[3].Attributes.Add("onclick", "Print_SYD('Item')");
                    e.Row.Cells[3].ToolTip = "点击打印输液单！";
                }
                //医保处方
                if (drv["OrderClass"].ToString().Trim() == "A" || drv["OrderClass"].ToString().Trim() == "B" || drv["OrderClass"].ToString().Trim() == "C")
                {
                    // Contains is a substring test on the fee-type string loaded in Page_Load, so
                    // a FeeType matches if it appears anywhere in it.
                    if (strFeeType.Contains(drv["FeeType"].ToString().Trim()))
                    {
                        if (drv["InsurRecipeFlag"].ToString().Trim() == "0")
                        {
                            // The note is appended to any print tooltip set above; with BillFlag 6
                            // there is none, so the tooltip is just the note. InsurRecipeFlag
                            // values other than 0 and 1 add nothing.
                            e.Row.Cells[2].ToolTip += "该处方为医保外处方。";
                            e.Row.Cells[2].ForeColor = System.Drawing.Color.Red;
                        }
                        else if (drv["InsurRecipeFlag"].ToString().Trim() == "1")
                        {
                            e.Row.Cells[2].ToolTip += "该处方为医保内处方。";
                        }
                    }
                }


                //行双击事件
                e.Row.Attributes.Add("ondblclick", "GetOrderFeeDetail(" + (e.Row.RowIndex + 1).ToString() + ",0);");
                // Clicking cell 6 calls LiftQuery(1), while any mouse-up on the row calls
                // LiftQuery(2) and RightQuery.
                e.Row.Cells[6].Attributes.Add("onclick", "LiftQuery(1)");
                e.Row.Attributes.Add("onmouseup", "LiftQuery(2);RightQuery()");
            }
            //全选
            if (e.Row.RowIndex == -1)
            {
                // Rows with RowIndex -1 are the grid's non-data rows such as the header; their
                // first cell gets the UpdteAll handler.
                e.Row.Cells[0].Attributes.Add("onclick", "UpdteAll()");
            }
        }

        /// <summary>
        /// Needs read access to session state because the hospital is taken from the session; the
        /// HospitalID argument is not used.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string DeleteOrder(string VisitNo, string OrderNo, string OrderSubNo, string HospitalID)
        {
            string result = BLL.oDoct.oDoct_Fee.DeleteOrder(VisitNo, OrderNo, OrderSubNo, HttpContext.Current.Session["HospitalID"].ToString());
            return result;
        }

        /// <summary>
        /// Same pattern as DeleteOrder: the HospitalID argument is ignored and the session's value
        /// is passed on with the RecipeNo.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string CancelOrder(string VisitNo, string RecipeNo, string HospitalID)
        {
            string result = BLL.oDoct.oDoct_Fee.CancelOrder(VisitNo, RecipeNo, HttpContext.Current.Session["HospitalID"].ToString());
            return result;
        }

        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string ValidReFee(string VisitNo, string RecipeNo, string HospitalID)
        {
            // Quotes are doubled before the values are concatenated into the SQL text.
            VisitNo = SqlEscape(VisitNo);
            RecipeNo = SqlEscape(RecipeNo);
            HospitalID = SqlEscape(HttpContext.Current.Session["HospitalID"].ToString());//医院取登录者的，不取客户端所传
            // Counts rows for this visit and recipe in obill_recipe_master plus Prepay_Deduction
            // rows with HandleType below 9; union all keeps duplicates, so a match in either table
            // gives a count above zero.
            string strSql = "select count(*) from (select visitNo from obill_recipe_master where visitNo='"
                            + VisitNo + "' and recipeNo='" + RecipeNo + "' and HospitalID='" + HospitalID
                            + "' union all select visitNo from Prepay_Deduction where VisitNo='"
                            + VisitNo + "' and recipeNo='" + RecipeNo + "' and HospitalID='" + HospitalID + "' and HandleType<9 ) t ;";
            DataTable dt = DAL.CBase.myDataTable(strSql);
            // Returns 1 when any row matched and 0 otherwise; Convert.ToInt16 throws
            // OverflowException on a count above 32767.
            if (System.Convert.ToInt16(dt.Rows[0][0].ToString()) > 0)
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside one SQL string literal, e.g. a'b
        /// becomes a''b; null becomes an empty string.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }


        /// <summary>
        /// Filled in Page_Load before Bind and read by grv_RowDataBound; it is not kept across
        /// requests, so it is empty again on a postback.
        /// </summary>
        public string strFeeType = "";
    }
}
