/*
 * Template picker page that searches drug or clinic templates and returns a chosen template's
 * details to client script. A search builds a list of condition strings, and Get_SQL turns them
 * into a select statement through DBSelect.GetSqlByCondition. Bind then hands that text, a sort
 * column and a direction to objSrcGridView as parameters of its GetOnePageData select method.
 * Page_Load registers the page with AjaxPro so the browser can call GetTemplateDetail, and it runs
 * the first search only on the initial load.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using AjaxPro;
using BLL;
using BLL.oDoct;
using HisControl;
using Label = System.Web.UI.WebControls.Label;

namespace Web.oDOCT
{
    public partial class oDoct_Drug_Template : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();

            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Drug_Template));
            Response.Expires = -1;
            this.Title = "模版选择";
            if (!Page.IsPostBack)
            {
                // FeeType must be in the query string on first load, or ToString throws. EntrFlag
                // falls back to "oDoct" when absent.
                this.h_FeeType.Value = Request.QueryString["FeeType"].ToString().Trim();
                this.h_EntrFlag.Value = Request.QueryString["EntrFlag"] == null ? "oDoct" : Request.QueryString["EntrFlag"].ToString().Trim();
                lb_Search_Click(sender, e);
            }
        }

        public void Bind(string strSQL, string order, string orderType)
        {
            try
            {
                // Any failure while setting the parameters goes to the error page with code 1 and
                // the exception message.
                CreateObjSrcPara(objSrcGridView, strSQL, order, orderType);
            }
            catch (Exception e)
            {
                ErrorManager em = new ErrorManager();
                em.GoToErrorPage(1, e.Message);
            }
        }

        //获取查询SQL
        public string Get_SQL(ArrayList al, string Flag)
        {
            string[] From;
            // Flag "1" selects drug templates, and any other value selects clinic templates.
            string table = Flag == "1" ? "Doct_Drug_Templet t" : "Doct_Clinic_Templet t";
            From = new string[] { table };

            string[] Field;
            // Each "case X when X then" runs its lookup only when the column is not null, since a
            // null compared with itself is not true. A null DeptCode, Doctor or DiagCode therefore
            // yields a null name.
            Field = new string[] { "TempletNo,TempletName," +
                                  "case DeptCode when DeptCode then " +
                                  "(select DeptName from G_B_Dept g where g.DeptID=t.DeptCode and g.HospitalID=t.HospitaliD) end as 'DeptName'," +
                                  "case Doctor when Doctor then" +
                                  "(select Name from G_B_Worker b where b.WorkerID=t.Doctor and b.HospitalID=t.HospitalID) end as 'DoctorName'," +
                                  "case DiagCode when DiagCode then (select DiagnosisName from G_S_Diagnosis s where s.DiagnosisCode=DiagCode ) end as 'DiagName'", 
                                "tempRowNumber" };

            return DBSelect.GetSqlByCondition(From, Field, al);
        }

        //动态创建已绑定的ObjectDataSource.Parameter参数
        public void CreateObjSrcPara(ObjectDataSource objSrc, string strSQL, string order, string orderType)
        {
            // Clearing first keeps repeated searches from piling up duplicate strSQL, order and
            // orderType parameters.
            objSrc.SelectParameters.Clear();
            objSrc.SelectMethod = "GetOnePageData";
            Parameter paraSQL = new Parameter("strSQL", TypeCode.String);
            Parameter paraOrder = new Parameter("order", TypeCode.String);
            Parameter paraOrderType = new Parameter("orderType", TypeCode.String);
            objSrc.SelectParameters.Add(paraSQL);
            objSrc.SelectParameters.Add(paraOrder);
            objSrc.SelectParameters.Add(paraOrderType);
            paraSQL.DefaultValue = strSQL;
            paraOrder.DefaultValue = order;
            paraOrderType.DefaultValue = orderType;
        }

        protected void grv_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Only the index changes here; the data source supplies the new page when the grid
            // binds.
            this.grv.PageIndex = e.NewPageIndex;
        }

        protected void grv_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DataRowView dr = (DataRowView)e.Row.DataItem;
                // The template number is put on the row element so client script can tell which
                // template a row holds.
                e.Row.Attributes.Add("TempletNo", dr["TempletNo"].ToString());
            }
            // This test is not limited to data rows, so a header with a third cell also gets the
            // click handler.
            if (e.Row.Cells.Count > 2)
            {
                e.Row.Cells[2].Attributes.Add("onclick", "GetTempSubDetail()");
                e.Row.Cells[2].Style.Value = "cursor:hand";
                e.Row.Cells[2].ToolTip = "点击查看模板明细";
            }
        }


        //查询
        protected void lb_Search_Click(object sender, EventArgs e)
        {
            //约束条件
            ArrayList al = new ArrayList();
            if (h_TempNo.Value != "")
                al.Add("TempletNo='" + h_TempNo.Value.Replace("'", "''") + "'");
            // Index 0 adds no OutInFlag filter.
            if (this.drop_TempHos.SelectedIndex == 1)
                al.Add("OutInFlag<3");
            else if (this.drop_TempHos.SelectedIndex == 2)
                al.Add("OutInFlag>1");

            // With boxes 0 and 2 checked, the text is "( 1=1  or (Doctor='W')  or (...) )", and
            // removing "1=1  or" leaves "(  (Doctor='W')  or (...) )". With none checked it stays
            // "( 1=1 )" and holds no "or". It is then replaced by the no-department, no-doctor
            // condition.
            string str_Condition = "( 1=1 ";
            if (ck_Condition.Items[0].Selected)
                str_Condition += " or (Doctor='" + Session["WorkerID"].ToString().Trim() + "') ";
            if (ck_Condition.Items[1].Selected)
                str_Condition += " or (DeptCode='" + Session["DeptID"].ToString().Trim() + "' and isnull(Doctor,'')='') ";
            if (ck_Condition.Items[2].Selected)
                str_Condition += " or (isnull(DeptCode,'')='' and isnull(Doctor,'')='') ";
            str_Condition += ")";
            if (str_Condition.IndexOf("or") < 0)
                str_Condition = "(isnull(DeptCode,'')='' and isnull(Doctor,'')='')";
            else
                str_Condition = str_Condition.Replace("1=1  or", "");

            al.Add(str_Condition);
            al.Add("HospitalID='" + Session["HospitalID"].ToString().Trim() + "'");

            // The first entry of drop_TempClass maps to drug templates (Flag 1), and any other
            // entry maps to clinic templates.
            int Flag = this.drop_TempClass.SelectedIndex == 0 ? 1 : 2;
            string strSQL = Get_SQL(al, Flag.ToString());

            string order = "TempletNo";
            string orderType = "asc";
            Bind(strSQL, order, orderType);
            //如果是新一次查询，页码还原到第1页
            this.ViewState["Page_Index"] = 0;
            grv.PageIndex = (int)this.ViewState["Page_Index"];
        }


        //获取模板明细
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        public string GetTemplateDetail(string TabFlag, string TempNo, string TempDetailNo, string FeeType, string TempFeeFlag,string DefaultDrugStock)
        {
            //0.key组
            string htmlModel = "";
            //1.value组
            string FeeStr = "";
            // TabFlag "1" reads a drug template, and anything else reads a clinic template.
            // DefaultDrugStock is used only for drug fees.
            if (TabFlag.Equals("1"))
            {
                try
                {
                    htmlModel = oDoct_Template.GetDrugTemplateDetail(TempNo, TempDetailNo, HttpContext.Current.Session["HospitalID"].ToString());
                    // The fee string is fetched only when TempFeeFlag is "1"; otherwise it stays
                    // empty.
                    if (TempFeeFlag == "1")
                    {
                        FeeStr = oDoct_Template.GetTempFee(TempNo, TempDetailNo, FeeType, 
                            HttpContext.Current.Session["HospitalID"].ToString(),
                            HttpContext.Current.Session["HospitalID"].ToString(),
                            HttpContext.Current.Session["HospitalID"].ToString(), DefaultDrugStock);
                    }
                }
                catch (Exception e)
                {
                    // On failure, the HTML part carries a prefixed message and the inner exception
                    // instead. The fee part keeps whatever was set before the throw.
                    htmlModel = "Contoso友情提示：" + e.Message + "\n" + e.InnerException;
                }
            }
            else
            {
                try
                {
                    htmlModel = oDoct_Template.GetClinicTemplateDetail(TempNo, TempDetailNo, HttpContext.Current.Session["HospitalID"].ToString());
                    if (TempFeeFlag == "1")
                    {
                        FeeStr = oDoct_Template.GetClinicTempFee(TempNo, TempDetailNo, FeeType, 
                            HttpContext.Current.Session["HospitalID"].ToString(),
                            HttpContext.Current.Session["HospitalID"].ToString(),
                            HttpContext.Current.Session["HospitalID"].ToString());
                    }
                }
                catch (Exception e)
                {
                    htmlModel = "Contoso友情提示：" + e.Message + "\n" + e.InnerException;
                }
            }
            // The "@" separator is always present, so a template with HTML "X" and no fee returns
            // "X@".
            return htmlModel + "@" + FeeStr;
            
        }
    }
}
