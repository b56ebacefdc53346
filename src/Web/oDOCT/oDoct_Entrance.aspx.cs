/*
 * Entry page for outpatient doctors. On every request it copies the logged-in hospital, doctor and
 * department into public fields and sets the current date. On the first request it loads the
 * registration parameter, then uses the EntranceFlag query value ("1" when absent) to pick a mode.
 * The mode decides which dropdowns BindTimeSlice, BindRegistTime or BindDirectRegist fill, which
 * name boxes show the doctor and department, and what h_EntranceFlag and EntraFlag hold.
 * btn_Disp_Click then passes the chosen values on with Server.Transfer; binding failures go to
 * ErrorManager's error page.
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

using DAL;
using BLL.oDoct;
using BLL.Admin;
using BLL;

namespace Web.oDOCT
{
    public partial class oDoct_Entrance : System.Web.UI.Page
    {
        /// <summary>
        /// These fields are filled from the session on each request and stay empty when the session
        /// has no HospitalID.
        /// </summary>
        public string HospitalID = "";             //医院ID
        public string EntranceFlag = "";           //首页查询参数
        public string DoctorID = "";               //医生ID
        public string DoctorName = "";             //医生姓名
        public string DeptID = "";                 //科室ID
        public string DeptName = "";               //科室名称
        /// <summary>
        /// Starts at "1" on every request and is changed only in the first-load switch, so on
        /// postbacks it is "1" again.
        /// </summary>
        public string EntraFlag = "1";             //跳转标识

        protected void Page_Load(object sender, EventArgs e)
        {
            #region session
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            #endregion

            #region ajax
            AjaxPro.Utility.RegisterTypeForAjax(typeof(Web.oDOCT.oDoct_Entrance));
            #endregion
            // Only HospitalID is checked for null; the other four session keys are read under that
            // one check.
            if (Session["HospitalID"] != null)//这里3个注意,空指针异常
            {
                HospitalID = Session["HospitalID"].ToString().Trim();       //医院ID
                DoctorID = Session["WorkerID"].ToString().Trim();        //医生

                //医生姓名
                DoctorName = Session["WorkerName"].ToString().Trim();    //医生姓名

                //科室
                DeptID = Session["DeptID"].ToString().Trim(); //科室

                DeptName = Session["DeptName"].ToString().Trim(); //科室名称
            }

            //加载时，默认设置当前时间（回发时保留所选的就诊日期）
            if (!Page.IsPostBack)
                txt_VisitDate.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
            // Set on every request, unlike the visit date box, which keeps the user's posted
            // choice.
            h_CurrentDate.Value = System.DateTime.Now.ToString("yyyy-MM-dd");

            if (!Page.IsPostBack)
            {
                // Needs HospitalID from above, so it must stay after the session block.
                GetParam();
                if (Request.QueryString["EntranceFlag"] != null)
                {
                    EntranceFlag = Request.QueryString["EntranceFlag"].ToString().Trim();
                }
                else
                {
                    EntranceFlag = "1";
                }

                #region 传值绑定数据
                // Modes: "1" fills time slices, registration IDs and stations; "2" and "5" fill
                // registration IDs and time slices by visit date; "3" and "4" fill the
                // direct-registration list; "5" also relabels btn_Disp so that its click takes the
                // referral branch. Any other value matches no case, so nothing is bound,
                // h_EntranceFlag keeps its markup value and EntraFlag stays "1".
                switch (EntranceFlag)
                {
                    case "1":
                        BindTimeSlice();
                        h_EntranceFlag.Value = "1";

                        txt_Doctor.Text = DoctorName;
                        txt_Dept.Text = DeptName;
                        EntraFlag = "1"; 
                        break;

                    case "2":
                        BindRegistTime();
                        h_EntranceFlag.Value = "2";

                        txt_Doctor.Text = DoctorName;
                        txt_Dept.Text = DeptName;
                        EntraFlag = "2"; 
                        break;

                    case "3":
                        BindDirectRegist();
                        h_EntranceFlag.Value = "3";

                        txt_DirectDoct.Text = DoctorName;
                        txt_DirectDept.Text = DeptName;
                        EntraFlag = "3"; 
                        break;

                    case "4":
                        BindDirectRegist();
                        txt_DirectDoct.Text = DoctorName;
                        txt_DirectDept.Text = DeptName;
                        h_EntranceFlag.Value = "4";
                        EntraFlag = "4"; 
                        break;

                    case "5":
                        BindRegistTime();
                        h_EntranceFlag.Value = "5";

                        txt_Doctor.Text = DoctorName;
                        txt_Dept.Text = DeptName;

                        btn_Disp.Text = "转诊登记";
                        EntraFlag = "5"; 
                        break;

                }
                #endregion
                // Queues the client function HideTable to run when the first response loads.
                Page.RegisterStartupScript("Hide", "<script>HideTable();</script>");
            }
        }

        /// <summary>
        /// 绑定时间
        /// </summary>
        public void BindTimeSlice()
        {
            // Time slices are bound by hospital only; registration IDs and stations are bound by
            // the logged-in doctor and hospital.
            try
            {
                DataTable dt_TimeSlice = oDoct_Operator.GetTimeSclice(HospitalID);
                drop_TimeSlice.DataSource = dt_TimeSlice;
                drop_TimeSlice.DataTextField = "TimeName";
                drop_TimeSlice.DataValueField = "TimeName";
                drop_TimeSlice.SelectedIndex = 0;
                drop_TimeSlice.DataBind();

                DataTable dt_RegistID = oDoct_Operator.GetRegistIDByDisp(DoctorID, HospitalID);
                drop_RegistID.DataSource = dt_RegistID;
                drop_RegistID.DataTextField = "RegistID";
                drop_RegistID.DataValueField = "RegistID";
                drop_RegistID.DataBind();

                DataTable dt_Station = oDoct_Operator.GetRegistStationByDisp(DoctorID, HospitalID);
                drop_Station.DataSource = dt_Station;
                drop_Station.DataTextField = "Station";
                drop_Station.DataValueField = "Station";
                drop_Station.DataBind();

            }
            catch (Exception ex)
            {
                // Any exception while binding, from any of the three lists, sends the user to the
                // error page with code 1 and the exception message.
                ErrorManager errorManager = new ErrorManager();
                errorManager.GoToErrorPage(1, ex.Message);
            }
        }

        /// <summary>
        /// Parses the visit date box, which holds today's date on first load because it is set
        /// before the mode switch runs. Day is the English weekday name, such as "Monday", and
        /// RegistDate is the same date as eight digits, year then month then day. The parse is
        /// outside the try block, so an unparsable date is not routed to the error page.
        /// </summary>
        public void BindRegistTime()
        {
            DateTime visitDate = System.Convert.ToDateTime(txt_VisitDate.Text.ToString());
            string Day = visitDate.DayOfWeek.ToString();
            string RegistDate = visitDate.ToString("yyyyMMdd");

            try
            {
                DataTable dt_RegistID = oDoct_Operator.GetRegistIDByRegistScheDoc(RegistDate, DoctorID,HospitalID);
                DataTable dt_TimeSlice = oDoct_Operator.GetTimeSliceByRegistScheDoc(RegistDate, DoctorID, HospitalID);

                // The choice rests on the registration-ID table alone. If the doctor's schedule
                // for that date has IDs, both lists come from the schedule; otherwise both come
                // from the department's weekday registrations.
                if (dt_RegistID.Rows.Count != 0)
                {
                    drop_TimeSlice.DataSource = dt_TimeSlice;
                    drop_TimeSlice.DataValueField = "TimeSlice";
                    drop_TimeSlice.DataTextField = "TimeSlice";
                    drop_TimeSlice.DataBind();

                    drop_RegistID.DataSource = dt_RegistID;
                    drop_RegistID.DataValueField = "RegistID";
                    drop_RegistID.DataTextField = "RegistID";
                    drop_RegistID.DataBind();
                }
                else
                {
                    DataTable dt_RegistID1 = oDoct_Operator.GetRegistIDByRegist(Day, DeptID, HospitalID);
                    DataTable dt_TimeSlice1 = oDoct_Operator.GetTimeSliceByRegist(Day, DeptID, HospitalID);
                    drop_TimeSlice.DataSource = dt_TimeSlice1;
                    drop_TimeSlice.DataValueField = "TimeSlice";
                    drop_TimeSlice.DataTextField = "TimeSlice";
                    drop_TimeSlice.DataBind();

                    drop_RegistID.DataSource = dt_RegistID1;
                    drop_RegistID.DataValueField = "RegistID";
                    drop_RegistID.DataTextField = "RegistID";
                    drop_RegistID.DataBind();
                }
            }
            catch (Exception ex)
            {
                ErrorManager errorManager = new ErrorManager();
                errorManager.GoToErrorPage(1, ex.Message);
            }
        }

        public void BindDirectRegist()
        {
            try
            {
                // The direct-registration list is looked up by the session's department and
                // hospital.
                DataTable dt_RegistID = oDoct_Operator.GetRegistByDirect(DeptID, HospitalID);

                drop_DirectRegistID.DataSource = dt_RegistID;
                drop_DirectRegistID.DataValueField = "RegistID";
                drop_DirectRegistID.DataTextField = "RegistID";
                drop_DirectRegistID.DataBind();
            }
            catch (Exception ex)
            {
                ErrorManager errorManager = new ErrorManager();
                errorManager.GoToErrorPage(1, ex.Message);
            }
        }

        public void BindConsultation()
        {
            ArrayList alHelp = new ArrayList();
        }

        /// <summary>
        /// The branch depends on the button's caption. The text "接 诊", with its inner space,
        /// transfers to the index page; any other caption, including the one set in mode "5", goes
        /// to referral registration. The doctor, department, registration ID, visit date and time
        /// slice are passed as query values.
        /// </summary>
        protected void btn_Disp_Click(object sender, EventArgs e)
        {
            string Doctor = txt_Doctor.Text.Trim();
            string Dept = txt_Dept.Text.Trim();
            string RegistID = drop_RegistID.SelectedValue.Trim();
            string VisitDate = txt_VisitDate.Text.Trim();
            string TimeSlice = drop_TimeSlice.SelectedValue.Trim();

            if (btn_Disp.Text == "接 诊")
            {
                Server.Transfer("./oDoct_Index.aspx");
            }
            else
            {
                Server.Transfer("./oDoct_ReferralRegistration.aspx?do=ReferRegist&RegistDoctor=" + Doctor + "&RegistDept=" + Dept + "&PatientRegistID=" + RegistID + "&VisitDate=" + VisitDate + "&TimeSlice=" + TimeSlice + "");
            }
        }

        /// <summary>
        /// 关闭转诊界面
        /// </summary>
        protected void img_btn_Close_Click(object sender, EventArgs e)
        {
            // Closing moves the request to a blank page on the server side.
            Server.Transfer("../OtherPage/black.htm");
        }

        /// <summary>
        /// 获取系统参数
        /// </summary>
        public void GetParam()
        {
            try
            {
                // Reads the hospital's REGIST parameters as a Hashtable. If the valid-days entry
                // is missing, the null lookup throws inside the try block and the user is sent to
                // the error page.
                Hashtable ht = BLL.Admin.Parameter.getParameterInfo("REGIST", "", HospitalID);
                h_RegistValidDay.Value = (ht["挂号有效天数"]).ToString();
            }
            catch (Exception ex)
            {
                ErrorManager errorManager = new ErrorManager();
                errorManager.GoToErrorPage(1, ex.Message);
            }
        }

        /// <summary>
        /// 挂号查询按钮
        /// </summary>

        protected void btn_RegistSearch_Click(object sender, EventArgs e)
        {
            // Sends the request to the registration search page on the server side.
            Server.Transfer("./oDoct_ReferRegistSearcht.aspx");
        }

    }
}
