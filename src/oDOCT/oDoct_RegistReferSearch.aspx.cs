/*
 * Serves a referral registration form that stores a patient visit in regist_visit and its referral
 * details in oDoct_Transfer, either as a new pair of rows or as an update to an existing visit.
 * The do query value sets up the first load: RegistReferSearch carries an existing VisitNo into a
 * hidden field and hides Cancel, and ReferRegist fills the doctor, department and registration
 * fields from Session and the query string. Both paths then fill the nation and fee-type lists and
 * the hospital name. On confirm, an empty hid_VisitNo means insert with a new VisitNo and serial
 * number; otherwise both tables are updated by VisitNo and HospitalID. The AjaxPro methods let
 * client script read stored rows back as comma-joined strings.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Security.Cryptography;
using YYControls;


namespace Web.oDOCT
{
    public partial class oDoct_ReferralRegistration : System.Web.UI.Page
    {
        /// <summary>
        /// These fields are set per request from Session or the query string. They are lost across
        /// postbacks because a new page object is created for each request, so each handler reads
        /// Session again.
        /// </summary>
        public string HospitalID = "";
        public string DoctorID = "";
        public string DoctorName = "";
        public string DeptID = "";
        public string DeptName = "";
        public string PatientRegistID = "";
        protected void Page_Load(object sender, EventArgs e)
        {

            // Registers the page type with AjaxPro so client script can call the methods marked
            // AjaxMethod below.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_ReferralRegistration)); 

            TitleTool1.Add("转诊登记", "");
            if (!IsPostBack)
            {
                // Request["do"] must be present, since ToString is called on it. The two values
                // are checked separately, so any other value skips both set-up blocks but still
                // binds the lists.
                if (Request["do"].ToString() == "RegistReferSearch")
                {
                    if (Request["VisitNo"].ToString() != "")
                    {
                        hid_VisitNo.Value = Request["VisitNo"].ToString();
                    }
                    this.btnCancel.Visible = false;
                }
                if (Request["do"].ToString() == "ReferRegist")
                {
                    // These Session keys must already be set; ToString is called on each one.
                    this.DoctorID = Session["WorkerID"].ToString().Trim();
                    this.DoctorName = Session["WorkerName"].ToString().Trim();
                    this.DeptID = Session["DeptID"].ToString().Trim();
                    this.DeptName = Session["DeptName"].ToString().Trim();
                    txt_ReceiveDoctor.Text = this.DoctorName;

                    txt_RegistDeptID.Text = DeptID ;
                    // For ReferRegist, PatientRegistID, VisitDate and TimeSlice must all be in the
                    // query string. TimeSlice is written into regist_visit later on confirm.
                    this.PatientRegistID = Request["PatientRegistID"].ToString();
                    this.txt_PatientRegistID.Text = PatientRegistID;
                    hid_VisitDate.Value = Request["VisitDate"].ToString();
                    hid_TimeSlice.Value = Request["TimeSlice"].ToString();
                   
                }
                // Must be set before BindFeeType and GetHospitalName, which both read HospitalID.
                HospitalID = Session["HospitalID"].ToString();
                BindNation();
                BindFeeType();
                 GetHospitalName();
                 hid_OperDate.Value = System.DateTime.Now.ToString();
           
            }
            // Runs on every request, postbacks included; only the value "1" changes the hidden
            // field.
            if (Request["Type"] == "1")
            {
                this.hid_BackToRegist.Value = "0";
            }
            
          
        }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil
        /// becomes O''Neil. A null value is returned as null, which concatenates as empty.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Fills the nation list in phonetic-code order, using the name as both text and value, and
        /// copies each row's two lookup codes onto its item as attributes. The placeholder is
        /// inserted after the loop so item i still matches row i while the attributes are copied.
        /// </summary>
        private void BindNation()
        {
            System.Data.DataTable dtNation = AdminBLL.REGIST.Regist_Base.BindNation("PhoneticCode", "asc");
            if (dtNation != null && dtNation.Rows.Count > 0)
            {
                this.drop_Nation.DataSource = dtNation;
                this.drop_Nation.DataTextField = "NationName";
                this.drop_Nation.DataValueField = "NationName";
                this.drop_Nation.DataBind();
            }
            int i;
            for (i = 0; i < dtNation.Rows.Count; i++)
            {
                this.drop_Nation.Items[i].Attributes.Add("wangCode", dtNation.Rows[i]["wangCode"].ToString());
                this.drop_Nation.Items[i].Attributes.Add("phoneticCode", dtNation.Rows[i]["phoneticCode"].ToString());
            }
            ListItem li = new ListItem("请选择...", "");
            this.drop_Nation.Items.Insert(0, li);
            // The placeholder gets empty code attributes, so it carries the same two attributes as
            // the other items.
            this.drop_Nation.Items[0].Attributes.Add("wangCode", "");
            this.drop_Nation.Items[0].Attributes.Add("phoneticCode", "");
        }

        private void BindFeeType()
        {
            DataTable dt = AdminBLL.oBill.obill_base.GetFeeTypeInur(HospitalID);
            drop_FeeType.DataSource = dt;
            drop_FeeType.DataTextField = "FeeType";
            drop_FeeType.DataValueField = "FeeType";
            drop_FeeType.DataBind();
            // Selects the first fee type returned.
            drop_FeeType.SelectedIndex = 0;
        }

        private void GetHospitalName()
        {
            // At least one G_B_Hospital row must exist for the session's hospital, or Rows[0]
            // throws.
            string sql = "select  HospitalName from G_B_Hospital  where HospitalID='" + HospitalID + "'";
            System.Data.DataTable dt_SHospital = DAL.CBase.myDataTable(sql);
           
            this.hid_HospitalName.Value = dt_SHospital.Rows[0]["HospitalName"].ToString();
        }

        /// <summary>
        /// Returns the next serial number for this registration on this day: the highest stored
        /// SerialNo plus one, or 1 when there is none, through isnull(...,0). datediff(day,...)=0
        /// matches any time on the same date, and the stored RegistID is trimmed before comparing.
        /// E.g. stored serials 1 and 2 on that day give 3.
        /// </summary>
        public int GetSerialNo(string RegistID, string VisitDate, string HospitalID)
        {
            string strsql = "select isnull(max(SerialNo),0)+1 as max from Regist_Visit  where  datediff(day,VisitDate,'" + SqlText(VisitDate) + "')=0 and rtrim(ltrim(RegistID))='" + SqlText(RegistID) + "' and HospitalID='" + HospitalID + "'";
            System.Data.DataTable dt = DAL.CBase.myDataTable(strsql);
            return int.Parse(dt.Rows[0]["max"].ToString());
        }

       
        protected void btnConfrim_Click(object sender, EventArgs e)
        {
            // Read from Session again because the values set in Page_Load are not kept across the
            // postback.
            HospitalID = Session["HospitalID"].ToString();
            DoctorID = Session["WorkerID"].ToString().Trim();
            string flag = this.hid_flag.Value;
            hid_OperDate.Value = System.DateTime.Now.ToString();
            // A new VisitNo is fetched on every confirm, but it is written only on the insert
            // path.
            string visitNo = AdminBLL.REGIST.Regist_ReferralRegistration.GetTempID("VisitNo", HospitalID);
            AdminBLL.REGIST.Regist_ReferralRegistration.GetTempID("oBillID", HospitalID);
            if (hid_VisitNo.Value == "")
            {
                PatientRegistID = Request["PatientRegistID"].ToString();
            }
            // The save goes ahead only when hid_flag holds any value other than "false".
            if (flag != "false")
            {
               
                string tableName_Transfer = "oDoct_Transfer";
                System.Collections.Hashtable ht_Transfer = new System.Collections.Hashtable();
                // VisitNo and HospitalID are added only on insert. On update they are left out, so
                // the key columns used in the WHERE condition are not rewritten.
                if (hid_VisitNo.Value == "")
                {
                    ht_Transfer.Add("VisitNo", visitNo);
                }
                ht_Transfer.Add("TransferHospital", this.txt_TransferHospital.Text.Trim());
                ht_Transfer.Add("TransferDoctor", this.txt_TransferDoctor.Text.Trim());
                ht_Transfer.Add("TransferDate", this.txt_TransferDate.Text.Trim());
                ht_Transfer.Add("TransferAim", this.txt_TransferAim.Text.Trim());
                ht_Transfer.Add("DiagCode", this.txt_DiagCode.Text.Trim());
                ht_Transfer.Add("DiagDesc", this.txt_DiagDesc.Text.Trim());
                ht_Transfer.Add("RegistDept", this.txt_RegistDeptID.Text.Trim()); 
                ht_Transfer.Add("ReceiveHospital", this.txt_ReceiveHospital.Text.Trim());
                ht_Transfer.Add("RegistDoctor", DoctorID);
                ht_Transfer.Add("ReceiveDate", this.txt_ReceiveDate.Text.Trim());
                ht_Transfer.Add("OperDate", hid_OperDate.Value.Trim());
                if (hid_VisitNo.Value == "")
                {
                    ht_Transfer.Add("HospitalID",Session["HospitalID"].ToString().Trim() );
                    
                }
                ht_Transfer.Add("ReceiveFlag ", "1");

                string tableName = "regist_visit";
                System.Collections.Hashtable ht = new System.Collections.Hashtable();
                if (hid_VisitNo.Value == "")
                {
                    ht.Add("VisitNo", visitNo);
                }
                ht.Add("RegistID", this.txt_PatientRegistID.Text.Trim());
                ht.Add("PatientID", this.txt_PatientID.Text.Trim());
                ht.Add("FeeType", this.drop_FeeType.SelectedValue.Trim());
                ht.Add("PatientName", this.txt_Name.Text.Trim());
                ht.Add("Sex", this.drop_Sex.SelectedValue.Trim());
                ht.Add("Age", this.txt_Age.Text.Trim());
                ht.Add("Birthday",this.txt_Birthday.Text.Trim());
                ht.Add("NationName", this.drop_Nation.SelectedValue.Trim());
                ht.Add("Address", this.txt_Address.Text.Trim());
                if (hid_VisitNo.Value == "")
                {
                    ht.Add("HospitalID", Session["HospitalID"].ToString().Trim());   
                }
                ht.Add("RegistDate", this.txt_TransferDate.Text.Trim());
                ht.Add("VisitDate", this.txt_ReceiveDate.Text.Trim());
                // oBillID is written as null on both insert and update.
                ht.Add("oBillID", null);
                // The serial number is computed from the receive date, which is also stored as
                // VisitDate.
                if (hid_VisitNo.Value == "")    //修改时保留原序号
                {
                    int SerialNo;
                    SerialNo = GetSerialNo(this.txt_PatientRegistID.Text.Trim(), this.txt_ReceiveDate.Text.Trim(), HospitalID);
                    ht.Add("SerialNo", SerialNo);
                }
                // The visit is stored with status 1 and every fee set to zero.
                ht.Add("RegistStatus", "1");
                ht.Add("RegistFee", "0");
                ht.Add("ClinicFee", "0");
                ht.Add("extensionFee", "0");
                ht.Add("RegistFeeScarcity", "0");
                ht.Add("TimeSlice", hid_TimeSlice.Value.Trim());


                // Both tables are matched on VisitNo plus the session's HospitalID.
                string[] condition = new string[2];
                condition[0] = "VisitNo='" + SqlText(hid_VisitNo.Value) + "'";
                condition[1] = "HospitalID='" + HospitalID + "'";
                if (hid_VisitNo.Value != "")//修改
                {
                    // The transfer row is updated first. If that fails, && short-circuits and
                    // regist_visit is not updated.
                    if (DAL.DataOper.UpdateTable(tableName_Transfer, ht_Transfer, condition) && (DAL.DataOper.UpdateTable(tableName, ht, condition)))
                    {

                        Response.Write("<script   language=javascript> alert( '修改成功 ') </script>");
                        Server.Transfer("oDoct_ReferRegistSearcht.aspx");

                        hid_VisitNo.Value = "";
                        this.Reset();
                    }
                    else
                    {
                        Response.Write("<script   language=javascript> alert( '修改失败 ') </script>");
                       
                    }

                }
                else
                {
                    // Inserts run in the opposite order to updates: regist_visit goes first, and
                    // oDoct_Transfer is inserted only if that succeeds.
                    if (BLL.Admin.FeeManage.InsertTable(tableName, ht) && (BLL.Admin.FeeManage.InsertTable(tableName_Transfer, ht_Transfer)))
                    {
                        Response.Write("<script   language=javascript> alert( '添加成功 ') </script>");
                        
                        // Sends the new visit number and patient details to the patient list in
                        // the query string.
                        Response.Redirect("../oDoct/oDoct_Pat_List.htm?refer=1" + "&visitno=" + visitNo + "&patientid=" + this.txt_PatientID.Text.Trim() + "&registid=" + this.txt_PatientRegistID.Text.Trim() + "&patname=" + txt_Name.Text.Trim() + "&feetype=" + this.drop_FeeType.SelectedValue.Trim());
                        this.Reset();
                    }
                    else
                    {
                        Response.Write("<script   language=javascript> alert( '添加失败 ') </script>");
                    }
                }
            }
        }
        /// <summary>
        /// Clears the referral and patient fields and resets both dates to the current time. The
        /// fee type goes back to "自费", which must be one of the bound fee types.
        /// </summary>
        private void Reset()
        {
            this.txt_TransferHospital.Text = "";
            this.txt_TransferDoctor.Text = "";
            this.txt_TransferDate.Text = "";
            this.txt_TransferAim.Text = "";
            this.txt_DiagCode.Text = "";
            this.txt_DiagDesc.Text = "";
            this.txt_ReceiveHospital.Text = "";
            hid_OperDate.Value = System.DateTime.Now.ToString();
            txt_ReceiveDate.Text =  System.DateTime.Now.ToString();


            this.txt_PatientID.Text = "";
            this.drop_FeeType.SelectedValue = "自费";
            this.txt_Name.Text = "";
            this.drop_Sex.Text = "";
            this.txt_Age.Text = "";
            this.txt_Birthday.Text = "";
            this.drop_Nation.Text = "";
            this.txt_Address.Text = "";
        }
        protected void btnCancel_Click(object sender, EventArgs e)
        {
            this.Reset();
        }
        /// <summary>
        /// Returns ten fields of the visit's referral row joined by commas in a fixed order, which
        /// the caller must split in that same order. The left join to G_B_Worker adds the
        /// registering doctor's Name, which is empty when no worker matches. A matching row must
        /// exist, or Rows[0] throws. Session read access is requested because HospitalID comes from
        /// Session.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string Get_oDoct_Transfer(string VisitNO)//根据VisitNO，HospitalID得到 oDoct_Transfer中信息
        {
            HospitalID = Session["HospitalID"].ToString();
            string sql = "select TransferHospital,TransferDoctor,TransferDate,TransferAim,DiagDesc,DiagCode,ReceiveHospital,RegistDoctor,ReceiveDate,Name from oDoct_Transfer a left join G_B_Worker b on a.HospitalID=b.HospitalID and a.RegistDoctor=b.WorkerID  where a.HospitalID='" + HospitalID + "' and a.VisitNo='" + SqlText(VisitNO) + "'"; ;
            DataTable dt = DAL.CBase.myDataTable(sql);
            string s = "";
            s = dt.Rows[0]["TransferHospital"].ToString() + ","
                + dt.Rows[0]["TransferDoctor"].ToString() + ","
                + dt.Rows[0]["TransferDate"].ToString() + ","
                + dt.Rows[0]["TransferAim"].ToString() + ","
                + dt.Rows[0]["DiagDesc"].ToString() + ","
                + dt.Rows[0]["DiagCode"].ToString() + ","
                + dt.Rows[0]["ReceiveHospital"].ToString() + ","
                + dt.Rows[0]["RegistDoctor"].ToString() + ","
                + dt.Rows[0]["ReceiveDate"] .ToString()+ "," 
                + dt.Rows[0]["Name"] .ToString();
            return s;           
        }

         /// <summary>
         /// Returns nine regist_visit fields joined by commas in the order selected, with Address
         /// last and no trailing comma. A matching row must exist, or Rows[0] throws.
         /// </summary>
         [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string Get_regist_visit(string VisitNO)//根据VisitNO，HospitalID得到 regist_visit中信息
        {
            HospitalID = Session["HospitalID"].ToString();
            string sql = "select RegistID,PatientID,FeeType,PatientName , Sex ,Age, Birthday,NationName,Address from regist_visit  where HospitalID='" + HospitalID + "' and VisitNo='" + SqlText(VisitNO) + "' "; ;
            DataTable dt = DAL.CBase.myDataTable(sql);
            string s = "";
            s = dt.Rows[0]["RegistID"].ToString() + ","
                + dt.Rows[0]["PatientID"].ToString() + ","
                + dt.Rows[0]["FeeType"].ToString() + ","
                + dt.Rows[0]["PatientName"].ToString() + ","
                + dt.Rows[0]["Sex"].ToString() + ","
                + dt.Rows[0]["Age"].ToString() + ","
                + dt.Rows[0]["Birthday"].ToString() + ","
                + dt.Rows[0]["NationName"].ToString() + ","
                + dt.Rows[0]["Address"]; 
            return s;          
        }


         /// <summary>
         /// Returns the stored RegistStatus of one visit; if no visit matches, Rows[0] throws.
         /// </summary>
         [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
         public string Get_RegistStatus(string VisitNO)
         {
             HospitalID = Session["HospitalID"].ToString();
             string sql_SRegistStatus = "select RegistStatus from regist_visit  where HospitalID='" + HospitalID + "' and VisitNo='" + SqlText(VisitNO) + "' "; ;
             DataTable dt_SRegistStatus = DAL.CBase.myDataTable(sql_SRegistStatus);
             return dt_SRegistStatus.Rows[0]["RegistStatus"].ToString();             
         }


        /// <summary>
        /// Returns the patient's nation and address as "nation,address". Address comes from the
        /// left-joined extension table, so it is empty when the patient has no extension row.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
        public string Get_Pat_Info(string PatientID)//根据PatientID，HospitalID得到 Pat_Info中的民族和家庭住址
        {

            //--------------信息读取--------------------
            HospitalID = Session["HospitalID"].ToString();
            string sql_Pat_Info = "select 民族 ,Address from View_Pat_Info left join Pat_Extension_Info pei on pei.PatientID=View_Pat_Info.病人ID  where View_Pat_Info.HospitalID='" + HospitalID + "' and View_Pat_Info.病人ID='" + SqlText(PatientID) + "'";
            string s_Pat_Info = "";
            DataTable dt_Pat_Info = DAL.CBase.myDataTable(sql_Pat_Info);
            s_Pat_Info = dt_Pat_Info.Rows[0]["民族"].ToString() + "," + dt_Pat_Info.Rows[0]["Address"].ToString();
            return s_Pat_Info;
        }
    }
}
