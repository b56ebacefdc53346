/*
 * Serves an outpatient page that files a hospital-admission application for one patient, or
 * applies and admits in one step. Page_Load reads the login from session and the patient from the
 * query string into hidden fields. On first load it fills the drop-downs and then loads any stored
 * master, application and in-hospital data, which decides whether Save or Delete is enabled.
 * btnSave_Click joins the form values into comma-separated strings in a fixed order and passes
 * them to oDoct_Apply or oDoct_Diag_Main. Two methods are exposed to client script through AjaxPro
 * and take the hospital from session.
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
using System.Web.Services;

using DataTable = System.Data.DataTable;
using BLL.oDoct;
using BLL.Admin;
using DAL;

using AjaxPro;

namespace Web.oDOCT
{
    public partial class oDoct_hosApplication : System.Web.UI.Page
    {
        /// <summary>
        /// Login values copied from session at the start of every request, because the page object
        /// does not carry them between requests.
        /// </summary>
        private string sesHID = "";
        private string Dept = "";
        private string Doctor = "";
        private string Operator = "";
        /// <summary>
        /// Set only on the first load. It decides whether the direct-admission radio button is
        /// shown.
        /// </summary>
        private string sParameter = "";
        /// <summary>
        /// Refilled from the query string on each request, so the visit-diagnosis lookup and the
        /// save call both see the visit the page was opened for.
        /// </summary>
        private string VisitNo = "";
        private string str_Birthday = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            // The session check runs before any session value is read. Each of the following
            // ToString calls throws if its key is missing.
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            
            sesHID = Session["HospitalID"].ToString();
            Dept = Session["DeptID"].ToString();
            Operator = Session["WorkerID"].ToString();
            Doctor = Session["WorkerName"].ToString();
            hidHospitalID.Value = sesHID;
            hidDept.Value = Dept;
            lb_Mess.Text = "";

            // Registers the page type with AjaxPro so client script can call the methods marked
            // AjaxMethod, such as GetWard_DeptID and PatInHospital_Exist.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_hosApplication));
            // Each query-string value overwrites its hidden field only when the key is present, so
            // a missing key keeps the value the field already holds.
            if (Request.QueryString["PatientID"] != null)
            {
                hidPatientID.Value = Request.QueryString["PatientID"].ToString();
            }
            if (Request.QueryString["Name"] != null)
            {
                hidName.Value = Request.QueryString["Name"].ToString();
            }
            if (Request.QueryString["Sex"] != null)
            {
                hidSex.Value = Request.QueryString["Sex"].ToString();
            }
            if (Request.QueryString["FeeType"] != null)
            {
                hidFeeType.Value = Request.QueryString["FeeType"].ToString();
            }
            if (Request.QueryString["VisitNo"] != null)
            {
                VisitNo = Request.QueryString["VisitNo"].ToString();
            }
            if (Request.QueryString["Birthday"] != null)
            {
                Hid_BirthDay.Value=Request.QueryString["Birthday"].ToString();
            }
            // The order matters. The lists are bound before BindData sets SelectedValue on them,
            // so stored codes can be matched to list items. The visit diagnosis is read before
            // BindData, so a stored application's diagnosis replaces it.
            if (!IsPostBack)
            {
                this.rbtnAppyl.Checked = true;
                btnDelete.Enabled = false;
                BindG_S_Country();
                BindG_S_Nation();

                BindDept();
                BindWardCode();

                BindG_S_Occupation();
                BindG_S_ADMIllnessState();
                oDoct_Diag_GetInfo();
                GetHospitalCode();

                BindData(hidPatientID.Value);
 
                // Runs after BindData, so a non-empty Nation in the query string wins over the
                // nation stored in the patient record.
                if (Request.QueryString["Nation"] != null && Request.QueryString["Nation"].ToString() != "")
                {
                    ddlNation.SelectedValue = Request.QueryString["Nation"].ToString();
                }

                Hashtable ht1 = BLL.Admin.Parameter.getParameterInfo("oDoct", "", sesHID);
                // A missing key is treated as "0", which hides the direct-admission option, just
                // like an explicit "0".
                sParameter = ht1["门诊医生是否允许直接入院标志"] == null ? "0" : ht1["门诊医生是否允许直接入院标志"].ToString();
                if (sParameter == "0")
                {
                    rbtnInHos.Visible = false;
                }
            }
            // The name is always shown from the hidden field. On the first load BindData has
            // already set that field from the stored record when one exists.
            txtName.Text = hidName.Value;
            // BindData has already run on the first load, so a stored birthday fills the box
            // first. The query-string value is only a fallback for patients with no stored date.
            if (!IsPostBack && txtBirthday.Text == "")     //无档案出生日期时取所传的，不盖过档案与所改的
                txtBirthday.Text = Hid_BirthDay.Value;
            // The operation date and the applying doctor are refreshed on every request. They show
            // today's date and the logged-in worker's name, not stored values.
            txtOperateDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            txtApplyDoctor.Text = Doctor;
        }


        //记录就诊号　诊断
        public void oDoct_Diag_GetInfo()
        {
            // Takes only the diagnosis with DiagNo 1 for this visit, and from it only the first
            // row returned. If no VisitNo was passed, the filter compares against an empty string.
            System.Collections.ArrayList arr_DWhere = new System.Collections.ArrayList();
            arr_DWhere.Add("VisitNo='" + SqlEscape(VisitNo) + "'");
            arr_DWhere.Add("DiagNo='1'");
            System.Data.DataTable tb = BLL.oDoct.oDoct_Diag_Main.oDoct_Diag_GetAllInfo(arr_DWhere);
            if (tb != null && tb.Rows.Count > 0)
            {
                hidDiagCode.Value = tb.Rows[0]["DiagCode"].ToString();
                txtClinicDiagDesc.Text = tb.Rows[0]["DiagDesc"].ToString();
            }

        }
        /// <summary>
        /// The session is opened read-only for this client-callable method, so it can read
        /// HospitalID. It returns the wards (ClinicFlag 3 on the joined table) linked to the given
        /// department.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public System.Data.DataTable GetWard_DeptID(string DeptID, string HospitalID)
        {
            ArrayList strWhere = new ArrayList();
            strWhere.Add("a.DeptCode='" + SqlEscape(DeptID) + "'");
            strWhere.Add("b.ClinicFlag='3'");
            strWhere.Add("a.HospitalID='" + SqlEscape(HttpContext.Current.Session["HospitalID"].ToString()) + "'");//医院取登录者的，不取客户端所传
            return oDoct_Apply.GetWard_DeptID(strWhere);
        }

        /// <summary>
        /// Collects every form value, fills in missing patient and inpatient numbers, then runs the
        /// branch for each radio button that is checked. The two checks are separate ifs, not an
        /// else chain.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {

            //主表::患者表
            string patientID = hidPatientID.Value.Trim();
            string name = hidName.Value.Trim();
            string sex = hidSex.Value.Trim();
            string birthday = txtBirthday.Text.Trim();
            string country = ddlCountry.SelectedValue.Trim();
            string native = hidNativeCode.Value.Trim();
            string nation = ddlNation.SelectedValue.Trim();
            string married = ddlMarriage.SelectedValue.Trim();
            string certificateNo = txtCertificateNo.Text.Trim();
            string occupation = ddlOccupation.SelectedValue.Trim();
            string bloodType = ddlBloodType.SelectedValue.Trim();
            string address = txtAddress.Text.Trim();
            string zipCode = txtZipCode.Text.Trim();
            string email = txtEMail.Text.Trim();
            string mobilePhone = txtMobilePhone.Text.Trim();
            string linkMan = txtLinkman.Text.Trim();
            string linkManPhone = txtLMPhone.Text.Trim();
            string clinicDiag = hidDiagCode.Value.Trim();
            string clinicDiagDesc = txtClinicDiagDesc.Text.Trim();
            string illnessState = ddlPatientCondition.SelectedValue.Trim();
            string applyDept = ddlDept.SelectedValue.Trim();
            string wardCode = ddlWardCode.SelectedValue.Trim();
            // The applying doctor is stored as the worker ID from session. The doctor name shown
            // in txtApplyDoctor is not used here.
            string applyDoctor = Operator;
            string operateTime;
            operateTime = System.DateTime.Now.ToString();

            string guarantor = this.txtGuarantor.Text.Trim();
            string guarantorOrg = this.txtGuarantorOrg.Text.Trim();
            string guarantorPhone = this.txtGuarantorPhone.Text.Trim();

            string feeType = hidFeeType.Value.Trim();
            string outpNo = hidOutpNo.Value.Trim();
            // When the patient has no inpatient number on record, one is fetched from the highest
            // numeric InpNo already stored.
            string inpNo = hidInpNo.Value.Trim() == "" ? MaxInpNo(Session["HospitalID"].ToString()) : hidInpNo.Value.Trim();
            string enName = hidenName.Value;
            string deleteFlag = "0";
            string certificateType = "身份证";

            // Fixed placeholder values that fill positions in the joined strings below. Each one
            // must stay in its slot even when empty, so later fields keep their positions.
            string spare1 = "";
            string spare2 = "";
            string addr = "";
            string phone = "";
            string fax = "";
            string email1 = "";
            string relation = "";
            string contact = "";
            string contactAddr = "";
            string contactphone = "";
            string hospitalarea = "";
            string workaddress = "";
            string transferin = "";
            string transferholder = "";
            string transferdate = "";
            string transferreason = "";
            string inward = "0";
            string inwarddelete = "0";
            string bedNo = "";
            string bedState = "0";
            string diagState = "0";
            string d16 = "1";
            string d17 = "+";
            string d18 = "+";
            string feeType2 = "门诊";
            string createID = "";
            string content2 = "2";
            string content = "4";
            string doctorLayouts = "";
            string remark = "";

            // A new patient with no ID gets one derived from the highest numeric patient ID in the
            // master table.
            if (patientID == "")
            {
                patientID = MaxPatientID();
            }

            //从表::申请入院表
            //****************申请入院**************************
            if (rbtnAppyl.Checked)
            {
                //*************************Pat_Master_Extension表***************************
                string patApply = patientID + "," + outpNo + "," +
                               inpNo + "," +
                               name + "," +
                               enName + "," +
                               sex + "," +
                               birthday + "," +
                               country + "," +
                               native + "," +
                               nation + "," +
                               bloodType + "," +
                               certificateType + "," +
                               certificateNo + "," +
                               married + "," +
                               occupation + "," +
                               feeType + "," +
                               address + "," +
                               zipCode + "," +
                               email + "," +
                               mobilePhone + "," +
                               linkMan + "," +
                               linkManPhone + "," +
                               clinicDiag + "," +
                               illnessState + "," +
                               applyDept + "," +
                               wardCode + "," +
                               applyDoctor + "," +
                               operateTime + "," +
                               deleteFlag + "," +
                               guarantor + "," +
                               guarantorOrg + "," +
                               guarantorPhone + "," +
                               clinicDiagDesc;

                // Each string is positional: its order of values is the contract with the
                // receiving method. Adding, removing or moving a value means changing both sides.
                string patMaster = patientID + "," + outpNo + "," +
                               inpNo + "," +
                               name + "," +
                               enName + "," +
                               sex + "," +
                               birthday + "," +
                               country + "," +
                               native + "," +
                               nation + "," +
                               bloodType + "," +
                               certificateType + "," +
                               certificateNo + "," +
                               married + "," +
                               occupation + "," +
                               feeType + "," +
                               deleteFlag + "," +
                               spare1 + "," +
                               spare2 + "," +
                               operateTime + "," +
                               Operator;

                string patContact = patientID + "," +
                              address + "," +
                              zipCode + "," +
                              email + "," +
                              mobilePhone + "," +
                              linkMan + "," +
                              linkManPhone;

                // The application number is put in front after the string is built, so it becomes
                // the first field, ahead of patientID.
                string applyNo = MaxApplyNo();
                patApply = applyNo + "," + patApply;

                // The master-record count is taken outside the try block and passed to the insert
                // together with the three strings.
                int PatExist = ExistPatInfo(patientID);
                try
                {
                    // Stops a second application for the same patient in this hospital. An
                    // existing one only disables Save and enables Delete.
                    int ApplyExist = ExistPatApplyInfo(patientID);
                    //保存之前判断 病人申请信息表有没有该人
                    if (ApplyExist == 0)
                    {
                        // The hospital ID is passed twice and VisitNo last, along with fixed
                        // arguments 1 and "1". On a false result nothing is shown and the buttons
                        // stay as they were.
                        bool bResult = oDoct_Diag_Main.Pat_Master_Extension_Insert(patApply, patMaster, patContact,
                                                        sesHID, 1, PatExist, "1", sesHID, VisitNo);
                        if (bResult)
                        {
                            lblMsg.Text = "添加成功！";
                            // Clearing first and then rebinding reloads the just-saved application
                            // from the database. That confirms what was stored and leaves Save
                            // disabled.
                            ClearData();
                            BindData(patientID);
                            btnSave.Enabled = false;
                            btnDelete.Enabled = true;
                        }
                    }
                    else
                    {
                        // Response.Write puts the alert script ahead of the page markup, so it
                        // pops up as the response loads.
                        Response.Write("<script>alert('该病人已申请！')</script>");
                        btnSave.Enabled = false;
                        btnDelete.Enabled = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the check or the insert goes to the shared error page with
                    // code 1 and the exception text.
                    ErrorManager errMag = new ErrorManager();
                    errMag.GoToErrorPage(1, ex.Message);
                }
            }

            //****************申请入院并且入院**********
            if (rbtnInHos.Checked)
            {
                // Gets a count-style Num for the patient in this hospital. It falls back to "0"
                // when no row comes back, and that value is used as the admission ID in every
                // string below.
                string AdmissionID = GetAdmissionID(patientID);

                string patMaster = patientID + "," +
                               outpNo + "," +
                               inpNo + "," +
                               name + "," +
                               enName + "," +
                               sex + "," +
                               birthday + "," +
                               country + "," +
                               native + "," +
                               nation + "," +
                               bloodType + "," +
                               certificateType + "," +
                               certificateNo + "," +
                               married + "," +
                               occupation + "," +
                               feeType + "," +
                               deleteFlag + "," +
                               spare1 + "," +
                               spare2 + "," +
                               operateTime + "," +
                               Operator;

                // This contact string has more slots than the one in the application branch. The
                // extra positions are filled with the empty placeholders declared above.
                string patContact = patientID + "," +
                               addr + "," +
                               address + "," +
                               zipCode + "," +
                               email + "," +
                               mobilePhone + "," +
                               phone + "," +
                               fax + "," +
                               email1 + "," +
                               linkMan + "," +
                               relation + "," +
                               contact + "," +
                               contactAddr + "," +
                               linkManPhone + "," +
                               contactphone + "," +
                               hospitalarea + "," +
                               workaddress + "," +
                               transferin + "," +
                               transferholder + "," +
                               transferdate + "," +
                               transferreason;

                string admission = patientID + "," +
                               AdmissionID + "," +
                               applyDept + "," +
                               operateTime + "," +
                               occupation + "," +
                               married + "," +
                               feeType + "," +
                               feeType2 + "," +
                               createID + "," +
                               operateTime + "," +
                               illnessState + "," +
                               applyDoctor + "," +
                               Operator + "," +
                               bloodType + "," +
                               inward + "," +
                               inwarddelete + "," +
                               wardCode;

                string admContact = patientID + "," +
                               AdmissionID + "," +
                               hospitalarea + "," +
                               workaddress + "," +
                               transferin + "," +
                               addr + "," +
                               address + "," +
                               zipCode + "," +
                               email + "," +
                               mobilePhone + "," +
                               phone + "," +
                               fax + "," +
                               linkMan + "," +
                               relation + "," +
                               contact + "," +
                               contactAddr + "," +
                               linkManPhone + "," +
                               contactphone + "," +
                               guarantor + "," +
                               guarantorOrg + "," +
                               guarantorPhone;

                string inHospital = patientID + "," +
                               AdmissionID + "," +
                               applyDept + "," +
                               wardCode + "," +
                               operateTime + "," +
                               clinicDiag + "," +
                               clinicDiagDesc + "," +
                               applyDoctor + "," +
                               bedState + "," +
                               diagState + "," +
                               bedNo;

                // With an empty bedNo this becomes the ward code plus a trailing comma. For
                // example, ward "W01" gives "W01,". No bed is assigned at this step.
                string bed = wardCode + "," + bedNo;

                string transfer = patientID + "," +
                               AdmissionID + "," +
                               applyDept + "," +
                               wardCode + "," +
                               operateTime + "," +
                               applyDoctor;

                string wardIn = patientID + "," +
                               AdmissionID + "," +
                               d16 + "," +
                               operateTime + "," +
                               wardCode + "," +
                               applyDept;

                string statistic = patientID + "," +
                               d17 + "," +
                               d18 + "," +
                               operateTime + "," +
                               applyDept + "," +
                               wardCode + "," +
                               AdmissionID;

                string diaryNo = "";

                string bedLog = patientID + "," +
                               AdmissionID + "," +
                               wardCode + "," +
                               '0' + " ," +
                               bedNo + "," +
                               operateTime + "," +
                               Operator + "," +
                               '1' + "," +
                               sesHID;
                try
                {
                    // Every row of the admission (master, contact, admission, in-hospital, bed,
                    // transfer, ward entry, statistics and bed log) goes in one call. The trailing
                    // empty strings fill parameters this page does not use.
                    string strResult = oDoct_Apply.Admission_Insert(patMaster,
                                                                 patContact,
                                                                 admission,
                                                                 admContact,
                                                                 inHospital,
                                                                 bed,
                                                                 transfer,
                                                                 wardIn,
                                                                 statistic,
                                                                 diaryNo,
                                                                 bedLog,
                                                                 content2,
                                                                 content,
                                                                 sesHID,
                                                                 doctorLayouts,
                                                                 wardCode,
                                                                 bedNo,
                                                                 bedState,
                                                                 remark,
                                                                 "",
                                                                 "",
                                                                 "",
                                                                 "",
                                                                 "",
                                                                 "",
                                                                 "");
                    // The result is read as "|"-separated parts, and a first part of "1" means
                    // success. A result of one character or less is ignored with no message.
                    if (strResult.Length > 1)
                    {
                        Hashtable ht = BLL.Admin.Parameter.getParameterInfo("PrePay", "", sesHID);
                        string bPrintFlag = ht["打印预缴金收据标志"] == null ? "0" : ht["打印预缴金收据标志"].ToString();

                        string[] strReturns = strResult.Split('|');
                        string strScript = "";
                        if (strReturns[0] == "1")
                        {
                            // With no ApplyNo in the query string the page stays open and shows
                            // the result. When opened with ApplyNo, it returns '1' through
                            // window.returnValue and closes, so the opening window can react.
                            if (Request.QueryString["ApplyNo"] == null)
                            {
                                lblMsg.Text = "住院成功！";
                                ClearData();
                                btnSave.Enabled = false;
                            }
                            else
                            {
                                strScript = "<script>window.returnValue='1';window.close();</script>";
                                Page.RegisterStartupScript("跳转", strScript);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A null result from the admission call would throw at its Length check, and
                    // that also lands here on the error page.
                    ErrorManager errHandler = new ErrorManager();
                    errHandler.GoToErrorPage(1, ex.Message);
                }

            }

        }

        #region 类方法
        /// <summary>
        /// 如果存在该患者的入院申请,绑定
        /// </summary>
        /// <param name="PatientID"></param>
        protected void BindData(string PatientID)
        {
            // Loads the patient master data by PatientID alone, without a hospital filter, while
            // the application lookup below is limited to the logged-in hospital.
            ArrayList alProperty = new ArrayList();
            alProperty.Add("a.PatientID='" + SqlEscape(PatientID) + "'");
            DataTable dt = oDoct_Apply.GetPatInfo(alProperty);

            ArrayList arr = new ArrayList();
            arr.Add("PatientID='" + SqlEscape(PatientID) + "'");
            arr.Add("HospitalID='" + sesHID + "'");
            System.Data.DataTable dt2 = BLL.oDoct.oDoct_Apply.PatApplyBed(arr);
            // A stored application fills the diagnosis, department, ward and guarantor fields and
            // switches the page to delete mode. Without one, Save is enabled and Delete is not.
            if (dt2.Rows.Count > 0)
            {
                hidDiagCode.Value = dt2.Rows[0]["ClinicDiag"].ToString();
                txtClinicDiagDesc.Text = dt2.Rows[0]["ClinicDiagDesc"].ToString();
                ddlPatientCondition.SelectedValue = dt2.Rows[0]["IllnessState"].ToString();
                ddlDept.SelectedValue = dt2.Rows[0]["ApplyDept"].ToString();
                ddlWardCode.SelectedValue = dt2.Rows[0]["WardCode"].ToString();
                txtGuarantor.Text = dt2.Rows[0]["Guarantor"].ToString();
                txtGuarantorOrg.Text = dt2.Rows[0]["GuarantorOrg"].ToString();
                txtGuarantorPhone.Text = dt2.Rows[0]["GuarantorPhone"].ToString();

                lb_Mess.Text = "存在该患者的入院申请";
                btnSave.Enabled = false;
                btnDelete.Enabled = true;
            }
            else
            {
                lb_Mess.Text = "";
                btnSave.Enabled = true;
                btnDelete.Enabled = false;
            }

            // Checked after the application state, so an in-hospital patient always has Save
            // disabled and this message replaces the application message.
            if (PatInHospital_Exist(PatientID, sesHID) > 0)
            {
                lb_Mess.Text = "该患者已经在院";
                btnSave.Enabled = false;
            }

            if (dt.Rows.Count > 0)
            {
                txtName.Text = dt.Rows[0]["Name"].ToString();
                // The patient ID is taken back from the stored record. Later saves then use the
                // stored ID rather than the query-string value.
                hidPatientID.Value = dt.Rows[0]["病人ID"].ToString();
                hidName.Value = dt.Rows[0]["Name"].ToString();
                hidSex.Value = dt.Rows[0]["Sex"].ToString();
                txtBirthday.Text = dt.Rows[0]["BirthdayNew"].ToString();
                // Drop-downs are set only for non-empty stored codes, so a blank value keeps the
                // list's current selection instead of trying to select an empty item.
                if (dt.Rows[0]["Country"].ToString() != "")
                {
                    ddlCountry.SelectedValue = dt.Rows[0]["Country"].ToString();
                }
                hidNativeCode.Value = dt.Rows[0]["Native"].ToString();
                if (dt.Rows[0]["Nation"].ToString() != "")
                {
                    ddlNation.SelectedValue = dt.Rows[0]["Nation"].ToString();
                }
                if (dt.Rows[0]["Marriage"].ToString() != "")
                {
                    ddlMarriage.SelectedValue = dt.Rows[0]["Marriage"].ToString();
                }
                txtCertificateNo.Text = dt.Rows[0]["CertificateNo"].ToString();
                if (dt.Rows[0]["Occupation"].ToString().Trim() != "")
                {
                    ddlOccupation.SelectedValue = dt.Rows[0]["Occupation"].ToString();
                }
                if (dt.Rows[0]["BloodType"].ToString() != "")
                {
                    ddlBloodType.SelectedValue = dt.Rows[0]["BloodType"].ToString();
                }
                txtAddress.Text = dt.Rows[0]["Address"].ToString();
                txtZipCode.Text = dt.Rows[0]["ZipCode"].ToString();
                txtEMail.Text = dt.Rows[0]["EMail"].ToString();
                txtMobilePhone.Text = dt.Rows[0]["MobilePhone"].ToString();
                txtLinkman.Text = dt.Rows[0]["Linkman"].ToString();
                txtLMPhone.Text = dt.Rows[0]["LMPhone"].ToString();
                txtNative.Text = dt.Rows[0]["AreaName"].ToString();
                hidenName.Value = dt.Rows[0]["enName"].ToString();


                // Fee type and outpatient and inpatient numbers are kept in hidden fields so
                // btnSave_Click can reuse them. An empty InpNo there makes save fetch one from
                // MaxInpNo.
                hidFeeType.Value = dt.Rows[0]["FeeType"].ToString();
                hidOutpNo.Value = dt.Rows[0]["OutpNo"].ToString();
                hidInpNo.Value = dt.Rows[0]["InpNo"].ToString();
            }
        }
        /// <summary>
        /// 申请结束返回最大号
        /// </summary>
        /// <returns></returns>
        protected string MaxApplyNo()
        {
            // Scoped to the logged-in hospital, so application numbers come from that hospital's
            // rows only.
            ArrayList alProperty = new ArrayList();
            alProperty.Add("HospitalID='" + sesHID + "'");

            return oDoct_Apply.MaxNum_Pat_Apply_Bed(alProperty);
        }
        /// <summary>
        /// 返回病人登记号字符串
        /// </summary>
        /// <returns></returns>
        protected string MaxPatientID()
        {
            // Only patient IDs that SQL Server's ISNUMERIC accepts are considered. The filter has
            // no hospital condition, so the lookup spans every hospital.
            ArrayList alProperty = new ArrayList();
            alProperty.Add("ISNUMERIC(patientid)=1");
            return oDoct_Apply.MaxNum_PatMasterInfo(alProperty);
        }
        /// <summary>
        /// 判断病人登记信息表是否存在
        /// </summary>
        /// <param name="PatientID"></param>
        /// <returns></returns>
        protected int ExistPatInfo(string PatientID)
        {
            // Looks in the master table by PatientID alone. The count is handed to the save call,
            // not tested here.
            ArrayList alProperty = new ArrayList();
            alProperty.Add("PatientID='" + SqlEscape(PatientID) + "'");

            return BLL.oDoct.oDoct_Apply.isExist_Pat_Master_Info(alProperty);
        }
        /// <summary>
        /// 判断病人申请信息表是否存在
        /// </summary>
        /// <param name="PatientID"></param>
        /// <returns></returns>
        protected int ExistPatApplyInfo(string PatientID)
        {
            // Unlike ExistPatInfo, this check is limited to the logged-in hospital. A non-zero
            // result blocks a new application.
            ArrayList alProperty = new ArrayList();
            alProperty.Add("PatientID='" + SqlEscape(PatientID) + "'");
            alProperty.Add("HospitalID='" + sesHID + "'");
            return oDoct_Apply.isExist_PatApplyBed(alProperty);
        }
        public string GetAdmissionID(string PatientID)
        {
            // Starts at "0" so a null or empty table still yields a usable value for the admission
            // strings.
            string strReturn = "0";
            ArrayList alProperty = new ArrayList();
            alProperty.Add("PatientID='" + SqlEscape(PatientID) + "'");
            alProperty.Add("HospitalID='" + Session["HospitalID"].ToString() + "'");
            DataTable dt = oDoct_Apply.GetAdmissionID(alProperty);
            if (dt != null && dt.Rows.Count > 0)
            {
                strReturn = dt.Rows[0]["Num"].ToString();
            }
            return strReturn;
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            //***************************表:患者申请表*************************
          
            try
            {
                // Removes only the newest application (highest applyno) of this patient in this
                // hospital. If the patient has none, the subquery gives NULL, the equality matches
                // no row, and nothing is deleted.
                string sqlStr = "delete from Pat_Apply_Bed "
                            + "where HospitalID='" + SqlEscape(sesHID) + "' and applyno =(select max(applyno) from Pat_Apply_Bed"
                            + " where PatientID='" + SqlEscape(hidPatientID.Value.Trim()) + "'"
                            + " and HospitalID='" + SqlEscape(sesHID) + "')";
                // The labels and buttons switch back to "not applied" only when the delete call
                // reports success.
                if (oDoct_Pat_Apply_Bed_Main.Pat_Apply_Bed_Delete(sqlStr))
                {
                    lblMsg.Text = "删除成功！";

                    btnDelete.Enabled = false;
                    btnSave.Enabled = true;
                    lb_Mess.Text = "该患者未申请入院";
                }
            }
            catch (Exception ex)
            {
                ErrorManager errMag = new ErrorManager();
                errMag.GoToErrorPage(1, ex.Message);
            }

        }
        /// <summary>
        /// 获取当前医院地区编码
        /// </summary>
        private void GetHospitalCode()
        {
            // The left join keeps the hospital row even without a matching area. AreaName then
            // comes back as DBNull, and ToString turns it into an empty string.
            string strSql = "select a.AreaCode, AreaName from G_B_hospital a left join G_S_Area b on a.AreaCode=b.AreaCode where hospitalID='" + Session["HospitalID"].ToString() + "'";
            DataTable dt = DAL.CBase.myDataTable(strSql);
            if (dt != null && dt.Rows.Count > 0)
            {
                hidHospitalAreaCode.Value = dt.Rows[0]["AreaCode"].ToString();
                hidHospitalAreaName.Value = dt.Rows[0]["AreaName"].ToString();
            }
        }
        /// <summary>
        /// 获取数据库最大号
        /// </summary>
        /// <returns></returns>
        public string MaxInpNo(string HospitalID)
        {
            // Only InpNo values that ISNUMERIC accepts are compared when finding the highest
            // number.
            ArrayList alProperty = new ArrayList();
            alProperty.Add("ISNUMERIC(InpNo)=1");
            return oDoct_Apply.MaxNumInpNo_PatMasterInfo(alProperty);
        }

        /// <summary>
        /// Called by client script through AjaxPro and also on the server from BindData. A result
        /// above zero means the patient is currently in hospital.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public int PatInHospital_Exist(string PatientID, string HospitalID)
        {
            int isExist = 0;
            ArrayList alProperty = new ArrayList();
            alProperty.Add("PatientID='" + SqlEscape(PatientID) + "'");
            alProperty.Add("HospitalID='" + SqlEscape(HttpContext.Current.Session["HospitalID"].ToString()) + "'");//医院取登录者的，不取客户端所传
            DataTable dt = oDoct_Pat_Apply_Bed_Main.Pat_In_Hospital_GetAdmissionID(alProperty);
            if (dt != null && dt.Rows.Count > 0)
            {
                // The Num column is converted to an int. An empty or non-numeric value makes
                // Convert.ToInt32 throw.
                isExist = Convert.ToInt32(dt.Rows[0]["Num"].ToString());
            }
            return isExist;
        }
        /// <summary>
        /// Resets the entry fields after a save. The name and the hidden patient, fee-type and
        /// number fields are not touched, so the patient can be rebound right after.
        /// </summary>
        protected void ClearData()
        {
            txtBirthday.Text = "";
            ddlCountry.SelectedIndex = 0;
            hidNativeCode.Value = "";
            txtNative.Text = "";
            ddlNation.SelectedIndex = 0;
            ddlMarriage.SelectedIndex = 0;
            txtCertificateNo.Text = "";
            ddlOccupation.SelectedIndex = 0;
            ddlBloodType.SelectedIndex = 0;
            txtAddress.Text = "";
            txtZipCode.Text = "";
            txtEMail.Text = "";
            txtMobilePhone.Text = "";
            txtLinkman.Text = "";
            txtLMPhone.Text = "";
            txtClinicDiagDesc.Text = "";
            ddlPatientCondition.SelectedIndex = 0;
            ddlDept.SelectedIndex = 0;
            ddlWardCode.SelectedIndex = 0;
            txtGuarantor.Text = "";
            txtGuarantorOrg.Text = "";
            txtGuarantorPhone.Text = "";

        }



        
        protected void BindG_S_Country()
        {
            // The list is bound only when the first table has rows. Otherwise it keeps whatever
            // items it already has.
            DataSet ds = Person.Get_G_S_Country();
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                ddlCountry.DataSource = ds;
                ddlCountry.DataTextField = "CountryName";
                ddlCountry.DataValueField = "CountryCode";
                ddlCountry.DataBind();
            }
        }
        protected void BindG_S_Nation()
        {
            DataSet ds = Person.Get_G_S_Nation();
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                ddlNation.DataSource = ds;
                ddlNation.DataTextField = "NationName";
                ddlNation.DataValueField = "NationCode";
                ddlNation.DataBind();
            }
        }


        /// <summary>
        /// Departments that can receive an application: ClinicFlag 1 with OutInFlag 2 or 3, in the
        /// logged-in hospital.
        /// </summary>
        protected void BindDept()
        {
            ArrayList alProperty = new ArrayList();
            alProperty.Add("ClinicFlag = 1");
            alProperty.Add("OutInFlag in (2,3)");
            alProperty.Add("HospitalID='" + sesHID + "'");
            DataTable dt = BLL.Admin.Dept.GetDeptInfo(alProperty);
            if (dt != null && dt.Rows.Count > 0)
            {
                ddlDept.DataSource = dt;
                ddlDept.DataTextField = "DeptName";
                ddlDept.DataValueField = "DeptID";
                ddlDept.DataBind();
            }
        }
        /// <summary>
        /// Wards are department rows with ClinicFlag 3, the same flag GetWard_DeptID filters on for
        /// the client-side ward list.
        /// </summary>
        protected void BindWardCode()
        {
            ArrayList alProperty = new ArrayList();
            alProperty.Add("ClinicFlag = 3");
            alProperty.Add("HospitalID='" + sesHID + "'");
            DataTable dt = BLL.Admin.Dept.GetDeptInfo(alProperty);
            if (dt != null && dt.Rows.Count > 0)
            {
                ddlWardCode.DataSource = dt;
                ddlWardCode.DataTextField = "DeptName";
                ddlWardCode.DataValueField = "DeptID";
                ddlWardCode.DataBind();
            }
        }
        
        protected void BindG_S_Occupation()
        {
            DataSet ds = Person.Get_G_S_Occupation();
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                ddlOccupation.DataSource = ds;
                ddlOccupation.DataTextField = "OccupationName";
                ddlOccupation.DataValueField = "OccupationCode";
                ddlOccupation.DataBind();
            }
        }

        protected void BindG_S_ADMIllnessState()
        {
            DataSet ds = oDoct_Apply.Get_G_S_ADMIllnessState();
            if (ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
            {
                ddlPatientCondition.DataSource = ds;
                ddlPatientCondition.DataTextField = "IllnessStateName";
                // The illness-state name is used as both the text and the value. The saved
                // illnessState is therefore the name, and BindData selects the stored name back.
                ddlPatientCondition.DataValueField = "IllnessStateName";
                ddlPatientCondition.DataBind();
            }
        }

        /// <summary>
        /// Doubles each single quote so the value stays inside a quoted SQL literal. For example,
        /// O'Neil becomes O''Neil. Null is returned as null, which adds nothing when concatenated.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? value : value.Replace("'", "''");
        }
        #endregion
    }
}
