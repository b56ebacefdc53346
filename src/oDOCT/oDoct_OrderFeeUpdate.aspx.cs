/*
 * On first load, fills the price-class drop-down, stores the outpatient fee rounding rule, and
 * writes two lists of performing departments into hidden fields as JSON for client script.
 * Page_Load reads the hospital ID from session on every request before Bind, GetSystemMoney and
 * SetDept use it to build their filter conditions. Any exception from those three calls goes to
 * the error page with code 1.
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


using AjaxPro;
using BLL.Admin;
using AdminBLL.oBill;
using DAL;
using System.Data.SqlClient;
using YYControls;
using BLL;
using BLL.oDoct;
namespace Web.oDOCT
{
     public partial class oDoct_OrderFeeUpdate : System.Web.UI.Page
    {
         /// <summary>
         /// Stays empty when the session has no hospital ID, and the filters then compare against
         /// an empty string.
         /// </summary>
         private string HospitalID = "";
       protected void Page_Load(object sender, EventArgs e){
           HisControl.HisLogin.ChkSession("");
           HisControl.HisLogin.SetHeaderNoCache();

            // Department ID and name are copied into hidden fields on every request, not only the
            // first, so client script always has the ordering department.
            if (Session["HospitalID"] != null)
            {
                HospitalID = Session["HospitalID"].ToString().Trim();
                h_OrderDeptID.Value = Session["DeptID"].ToString().Trim();
                h_OrderDeptName.Value = Session["DeptName"].ToString().Trim();

            }
            if (!Page.IsPostBack)
            {
                try
                {
                 Bind();
                 GetSystemMoney();
                 SetDept();
                }
                catch (Exception ex)
                {
                    ErrorManager err = new ErrorManager();
                    err.GoToErrorPage(1, ex.Message);
                }
             }
         }

       private void Bind()
        {
            //门诊类别
            ArrayList als = new ArrayList();
            // Conditions are passed to the business layer as text fragments, with the hospital ID
            // placed inside quotes as it stands.
            als.Add("HospitalID='" + HospitalID + "'");
           DataTable dt = AdminBLL.oBill.obill_base.GetGBPriceClass(als);
            drop_PriceClass.DataSource = dt;
           drop_PriceClass.DataValueField= "ClassCode";
           drop_PriceClass.DataTextField = "ClassName";
            drop_PriceClass.DataBind();
        }

       /// <summary>
       /// 获取医嘱项目的金额进位原则
       /// </summary>
       public void GetSystemMoney()
       {
           //门诊收费_舍入原则
           try
           {
               System.Collections.Hashtable ht = BLL.Admin.Parameter.getParameterInfo("oBill", "", HospitalID);
               // A missing key gives null from the Hashtable, so ToString throws, and that
               // exception is rewrapped below.
               h_System_Money.Value = ht["门诊收费舍入原则"].ToString();
           }
           catch (Exception ex)
           {
               // Page_Load's handler passes this message, with the inner exception text appended,
               // to the error page.
               throw new ApplicationException("中科友情提示：" + ex.Message + "$\n" + ex.InnerException, ex);
           }
       }

       //获取药房与收费窗口信息
       public void SetDept()
       {
           //执行科室
           ArrayList als = new ArrayList();
           als.Add("HospitalID='" + HospitalID + "'");
           als.Add("ClinicFlag=4");
           als.Add("OutInFlag >1");
           als.Add("DrugFlag in ('2','3')");
           string strSQL = oBill_Operate.GetPerformDeptsSQL(als);
           DataTable dt = CBase.myDataTable(strSQL);
           dt.TableName = "DrugDept";
           // With no departments an empty string is stored instead of JSON, so client script can
           // test for an empty value.
           if (dt.Rows.Count == 0)
           {
               h_DrugDept.Value = "";
           }
           else
           {
               string sJson = oDoct_Operator.DataTable2Json(dt);
               h_DrugDept.Value = sJson;
           }

           // A fresh condition list is needed so the drug-department filters do not carry over
           // into the clinic-department query.
           als = new ArrayList();
           als.Add("HospitalID='" + HospitalID + "'");
           als.Add("(ClinicFlag=1 or ClinicFlag=2)");
           als.Add("(OutInFlag=2 or OutInFlag=3)");  //将门诊和门诊住院都显示出来
           strSQL = oBill_Operate.GetPerformDeptsSQL(als);
           dt = CBase.myDataTable(strSQL);
           dt.TableName = "ClinicDept";
            if (dt.Rows.Count == 0)
           {
               h_ClinicDept.Value = "";
           }
           else
           {
               string sJson = oDoct_Operator.DataTable2Json(dt);
               h_ClinicDept.Value = sJson;
           }
       }
    }
}
