/*
 * Prepares a doctor's outpatient start page. Page_Load copies the logged-in worker, department and
 * hospital from the session into public fields. On first load only, it fills the registration
 * lists, the hidden fields for client script, a date range of today, the registration validity
 * days and the user's rights string. Bind_Nation_FeeType_RegistID loads each list from the
 * business layer using the hospital, department and doctor read earlier, so it must run after
 * those fields are set.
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
using BLL.oDoct;
using BLL.Admin;
using HisControl;

namespace Web.oDOCT
{
    public partial class oDoct_Index_New : System.Web.UI.Page
    {
        public string HospitalID = "";
        public string EntranceFlag = "";
        public string DoctorID = "";
        public string DoctorName = "";
        public string DeptID = "";
        public string DeptName = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisLogin.ChkSession("");
            HisLogin.SetHeaderNoCache();

            //页面初始获取用户登录信息。
            if (Session["HospitalID"] != null)
            {
                // These fields stay empty if the session has no hospital, but the first-load block
                // below still reads the session directly.
                this.HospitalID = Session["HospitalID"].ToString().Trim();
                DoctorID = Session["WorkerID"].ToString().Trim();
                DoctorName = Session["WorkerName"].ToString().Trim();
                DeptID = Session["DeptID"].ToString().Trim();
                DeptName = Session["DeptName"].ToString().Trim();
            }
            if (!this.Page.IsPostBack)
            {
                // Runs before the hidden fields are set and relies on the fields filled above.
                Bind_Nation_FeeType_RegistID();
                this.h_deptid.Value = Session["DeptID"].ToString();
                this.h_hospitalid.Value = Session["HospitalID"].ToString();
                this.h_workerid.Value = Session["WorkerID"].ToString();

                // The requesting department and doctor default to the logged-in user.
                this.h_reqdeptid.Value = Session["DeptID"].ToString();
                this.h_reqdoctor.Value = Session["WorkerID"].ToString();

                // Both ends of the visit date range default to today.
                this.txt_VisitDateStart.Text = DateTime.Now.ToString("yyyy-MM-dd");
                this.txt_VisitDateEnd.Text = DateTime.Now.ToString("yyyy-MM-dd");
                Hashtable ht = BLL.Admin.Parameter.getParameterInfo("REGIST", "", HospitalID);
                // The validity days fall back to 99 when the REGIST parameter is missing.
                h_RegistValidDate.Value = ht["挂号有效天数"] == null ? "99" : ht["挂号有效天数"].ToString();
                //界面权限控制，获得界面权限
                BLL.Admin.UserPower userPower = new BLL.Admin.UserPower();
                // The user's oDOCT rights string is handed to client script as it stands.
                h_Rights.Value = userPower.getSysRights(Session["AccountID"].ToString(), "oDOCT", HospitalID);
            }
        }

        public void Bind_Nation_FeeType_RegistID()
        {
            try
            {
                //FeeType
                DataTable dt_FeeType = BLL.oDoct.oDoct_Templet_Admin.getFeeType(HospitalID);
                drp_Regist_FeeType.DataSource = dt_FeeType;
                drp_Regist_FeeType.DataValueField = "FeeType";
                drp_Regist_FeeType.DataTextField = "FeeType";
                drp_Regist_FeeType.DataBind();

                //Nation           
                DataTable dt_Nation = BLL.oDoct.oDoct_Templet_Admin.Get_Nation_Info();
                drp_Regist_Nation.DataSource = dt_Nation;
                drp_Regist_Nation.DataValueField = "NationCode";
                drp_Regist_Nation.DataTextField = "NationName";
                drp_Regist_Nation.DataBind();

                //挂号类型
                DataTable dt_Reg = oDoct_Operator.GetRegistByDirect(DeptID, HospitalID);
                //出诊时段
                DataTable dt_TimeSlice = oDoct_Operator.GetTimeSclice(HospitalID);
                // Time slices use the time name as both text and value.
                drop_TimeSlice.DataSource = dt_TimeSlice;
                drop_TimeSlice.DataTextField = "TimeName";
                drop_TimeSlice.DataValueField = "TimeName";
                drop_TimeSlice.SelectedIndex = 0;
                drop_TimeSlice.DataBind();

                // The same registration-type table, fetched for the user's department, feeds both
                // registration-type lists.
                this.drp_RegistType.DataSource = dt_Reg;
                this.drp_RegistType.DataTextField = "RegistID";
                this.drp_RegistType.DataValueField = "RegistID";
                this.drp_RegistType.DataBind();

                this.drp_Regist_RegistType.DataSource = dt_Reg;
                this.drp_Regist_RegistType.DataValueField = "RegistID";
                this.drp_Regist_RegistType.DataTextField = "RegistID";
                this.drp_Regist_RegistType.DataBind();

                //看诊站点
                DataTable dt_Station = oDoct_Operator.GetRegistStationByDisp(DoctorID, HospitalID);
                // Lists the stations configured for the logged-in doctor.
                drp_Station.DataSource = dt_Station;
                drp_Station.DataTextField = "Station";
                drp_Station.DataValueField = "Station";
                drp_Station.DataBind();
            }
            catch (Exception ex)
            {
                // Any failure while loading the lists sends the user to the error page with the
                // exception message.
                ErrorManager em = new ErrorManager();
                em.GoToErrorPage(1, ex.Message);
            }
        }

    }
}
