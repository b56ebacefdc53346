/*
 * Saves order templates and looks up a visit's orders for the template page, using two AjaxPro
 * methods called from client script. The first load sets the title and fills hidden fields:
 * EntrFlag from the query string, and doctor and department from the session. SaveTemplet sends
 * the master and detail strings to the drug or clinic template save, depending on EntrFlag.
 * GetSaveTempletSpec returns a visit's orders joined with their fee details as JSON. Both methods
 * catch exceptions and return a prompt text instead of throwing.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.Configuration;
using Microsoft.Reporting.WebForms;
using AjaxPro;

namespace Web.oDOCT
{
    public class oDoct_Templete_Add : System.Web.UI.Page
    {
        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HiddenField h_FeeType;
        protected HiddenField h_DeptID;
        protected HiddenField h_DoctorID;
        protected HiddenField h_EntrFlag;
        protected ScriptManager ScriptManager1;
        protected Web.UserCtrl.TitleTool TitleTool1;
        protected DropDownList drop_TempClass;
        protected DropDownList drop_TempHos;
        protected RadioButtonList ck_Condition;
        protected TextBox txt_TempName;
        protected TextBox txt_Disage;

        protected void Page_Load(object sender, EventArgs e)
        {
            #region session,httpheader
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            // Registered on every request so the client proxies for both AJAX methods exist after
            // postbacks too.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_Templete_Add));
            #endregion
            if (!Page.IsPostBack)
            {
                TitleTool1.Add("医嘱模板", "");
                // ToString throws if EntrFlag is missing from the query string.
                h_EntrFlag.Value = Request.QueryString["EntrFlag"].ToString().Trim();
                h_DoctorID.Value = Session["WorkerID"].ToString().Trim();
                h_DeptID.Value = Session["DeptID"].ToString().Trim();
            }
        }

        // ajax  保存模板
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string SaveTemplet(string strMaster, string strDetail,string EntrFlag)
        {
            // "1" is the success value; any exception replaces it with text made of a prompt, the
            // message and the inner exception, so callers must compare the result with "1".
            string sReturn = "1";
            try
            {
                // "1" selects the drug template save and any other value the clinic save; a null
                // EntrFlag throws inside the try and comes back as error text.
                if (EntrFlag.Equals("1"))
                {
                    BLL.oDoct.oDoct_Template.SaveDrugTemplet(strMaster, strDetail, System.Web.HttpContext.Current.Session["HospitalID"].ToString());
                }
                else
                    BLL.oDoct.oDoct_Template.SaveClinicTemplet(strMaster, strDetail, System.Web.HttpContext.Current.Session["HospitalID"].ToString());
            }
            catch (Exception ex)
            {
                sReturn = "中科友情提示：" + ex.Message + "\n" + ex.InnerException + "$\n" + ex.InnerException;
            }
            return sReturn;
        }

        //医嘱查询
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.ReadWrite)]
        public string GetSaveTempletSpec(string VisitNo)
        {
            string strjson = "";
            try
            {
                // Each order is matched to fee detail rows with the same visit, order, sub-order
                // and hospital and a price class equal to its order class, so one order with two
                // matching fee rows gives two result rows; quotes in VisitNo are doubled and null
                // becomes empty.
                string sql = "select d.OrderNo,d.OrderSubNo,d.OrderClass,d.OrderCode,f.PriceSpec,f.Unit from oDoct_Order d inner join oDoct_Fee_Detail f on d.VisitNo=f.VisitNo and d.OrderNo=f.OrderNo and d.OrderSubNo=f.OrderSubNo and d.HospitalID=f.HospitalID and d.OrderClass=f.PriceClass where d.VisitNo='" + (VisitNo ?? "").Replace("'", "''") + "' and d.HospitalID='" + System.Web.HttpContext.Current.Session["HospitalID"].ToString() + "' ";
                DataTable dt = DAL.CBase.myDataTable(sql);
                dt.TableName = "dtorder";
                // With no rows the method returns an empty string rather than JSON.
                if (dt.Rows.Count > 0)
                { strjson = BLL.BLL.DataTable2Json(dt); }
            }
            catch (Exception ex)
            {
                
                strjson = "中科友情提示：" + ex.Message + "\n" + ex.InnerException + "$\n" + ex.InnerException;
            }
            return strjson;
        }
    }
}
