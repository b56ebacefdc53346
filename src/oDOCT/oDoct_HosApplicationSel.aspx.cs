/*
 * Lists the bed-application records for one patient in a pageable grid. Page_Load reads PatientID,
 * Name and Sex from the query string on every request and binds only on the first load.
 * BindPat_Apply_Bed turns those values into SQL filter strings and passes them to
 * oDoct_Pat_Apply_Bed_Main.Pat_Apply_Bed_GetInfo. Paging rebinds with the values read again from
 * the URL.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI.WebControls;

using HisControl;
using DAL;
using BLL.oDoct;

using log4net;

namespace Web.oDOCT
{
    public partial class oDoct_HosApplicationSel : System.Web.UI.Page
    {
        /// <summary>
        /// Public so it can be read from outside the code-behind. It is empty unless the PatientID
        /// query value is given.
        /// </summary>
        public string PatientID = "";
        private string sesHID = "";
        public string Name;
        public string Sex;
        protected void Page_Load(object sender, EventArgs e)
        {

            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();

            sesHID = Session["HospitalID"].ToString();
            if (Request.QueryString["PatientID"] != null)
            {
                PatientID = Request.QueryString["PatientID"].ToString();
            }
            if (Request.QueryString["Name"]!=null)
            {
                Name = Request.QueryString["Name"].ToString();
            }
            if (Request.QueryString["Sex"] != null)
            {
                Sex = Request.QueryString["Sex"].ToString();
            }

            if (!IsPostBack)
            {
                BindPat_Apply_Bed();
            }

        }
        protected void BindPat_Apply_Bed()
        {
            ArrayList list = new ArrayList();
            // A non-empty PatientID takes priority. Otherwise the filter falls back to Name and
            // Sex, with a missing value treated as an empty string.
            if (PatientID != null && PatientID!="")
            {
                // Single quotes are doubled for the SQL literal. For example, O'Neil becomes
                // O''Neil.
                list.Add("a.PatientID='" + PatientID.Replace("'", "''") + "'");
            }
            else
            {
                list.Add("a.Name='" + (Name ?? "").Replace("'", "''") + "'");
                list.Add("a.Sex='" + (Sex ?? "").Replace("'", "''") + "'");
            }
            
            // Always restricts the results to the hospital held in the session.
            list.Add("a.HospitalID ='" + sesHID + "'");
            DataTable dt = oDoct_Pat_Apply_Bed_Main.Pat_Apply_Bed_GetInfo(list);
            if (dt != null && dt.Rows.Count > 0)
            {
                gvInfo.DataSource = dt;
                gvInfo.DataBind();
            }
            else
            {
                gvInfo.DataSource = null;
                gvInfo.DataBind();
            }
        }

        /// <summary>
        /// Rebinds after changing the page index. The filters come from the query string again, so
        /// the page always shows the same patient.
        /// </summary>
        protected void gvInfo_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gvInfo.PageIndex = e.NewPageIndex;
            BindPat_Apply_Bed();
        }
    }
}
