/*
 * Adds, updates or deletes rows of the daily-order common-item table Doct_Drug_Templet_Daily.
 * ProcessRequest reads all posted fields, takes the hospital from the session and dispatches on
 * ActMothed to one of three private helpers. Each helper turns the strings into a Hashtable of
 * column values, a pair of where clauses, or both, and hands them to oDoct_Templet_Admin.
 * Conversion and data-layer exceptions are caught in ProcessRequest, echoed to the client and
 * logged. Replies are plain text and not cached.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections;
using System.Web.Services;
using System.Web.Services.Protocols;
using BLL.oDoct;

namespace Web.oDOCT
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    public class oDcot_DrugDaily_Templet_Admin : IHttpHandler, System.Web.SessionState.IReadOnlySessionState
    {
        /// <summary>
        /// One logger, named after this class, shared by all instances.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";
            context.Response.Cache.SetCacheability(HttpCacheability.NoCache);//不缓存，下次访问时返回新数据

            // Every field is read even when ActMothed needs only ItemNo; absent fields are null.
            string str_ItemNo = context.Request.Form["ItemNo"];
            string str_OrderClass = context.Request.Form["OrderClass"];
            string str_OrderCode = context.Request.Form["OrderCode"];
            string str_OrderText = context.Request.Form["OrderText"];
            string str_Dosage = context.Request.Form["Dosage"];
            string str_DosageUnit = context.Request.Form["DosageUnit"];
            string str_Administration = context.Request.Form["Administration"];
            string str_Duration = context.Request.Form["Duration"];
            string str_DurationUnit = context.Request.Form["DurationUnit"];
            string str_Frequecy = context.Request.Form["Frequecy"];
            string str_FreqCounter = context.Request.Form["FreqCounter"];
            string str_FreqInterVal = context.Request.Form["FreqInterVal"];
            string str_FreqIntervalUnit = context.Request.Form["FreqIntervalUnit"];
            string str_ItemSet = context.Request.Form["ItemSet"];
            string str_DiagCode = context.Request.Form["DiagCode"];
            string str_DeptCode = context.Request.Form["DeptCode"];
            string str_Doctor = context.Request.Form["Doctor"];
            string str_ListNo = context.Request.Form["ListNo"];
            string str_OutInFlag = context.Request.Form["OutInFlag"];
            string str_Specification = context.Request.Form["Specification"];
            string str_Unit = context.Request.Form["Unit"];
            string str_PhoneticCode = context.Request.Form["PhoneticCode"];
            string str_WangCode = context.Request.Form["WangCode"];
            // The hospital is always the session's and a HospitalID form field is ignored; a
            // missing session value throws here, outside the try block.
            string str_HospitalID = context.Session["HospitalID"].ToString();//医院取登录者的，不取客户端所传
            string ActMothed = context.Request.Form["ActMothed"];
            try
            {
                // The three checks are independent ifs, but ActMothed holds one value, so at most
                // one runs; an unknown or missing ActMothed writes nothing. Add requires only
                // ItemNo.
                if (ActMothed == "Add" && str_ItemNo != null)
                {
                    if (Add_DrugDaily(str_ItemNo, str_OrderClass, str_OrderCode, str_OrderText, str_Dosage, str_DosageUnit, 
                        str_Administration, str_Duration, str_DurationUnit, str_Frequecy, str_FreqCounter, str_FreqInterVal, str_FreqIntervalUnit, str_ItemSet, str_DiagCode,
                        str_DeptCode, str_Doctor, str_ListNo, str_OutInFlag, str_Specification, str_Unit, str_PhoneticCode, str_WangCode, str_HospitalID))
                    {
                        context.Response.Write(" 数据：添加操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("添加操作失败！");
                    }
                }
                if (ActMothed == "Update" && str_ItemNo != null && str_HospitalID != null)
                {
                    if (Update_DrugDaily(str_ItemNo, str_OrderClass, str_OrderCode, str_OrderText, str_Dosage, str_DosageUnit,
                        str_Administration, str_Duration, str_DurationUnit, str_Frequecy, str_FreqCounter, str_FreqInterVal, str_FreqIntervalUnit, str_ItemSet, str_DiagCode,
                        str_DeptCode, str_Doctor, str_ListNo, str_OutInFlag, str_Specification, str_Unit, str_PhoneticCode, str_WangCode, str_HospitalID))
                    {
                        context.Response.Write(" 更新操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("更新操作失败！");
                    }
                }
                if (ActMothed == "Delete" && str_ItemNo != null && str_HospitalID != null)
                {
                    if (Delete_DrugDaily(str_ItemNo, str_HospitalID))
                    {
                        context.Response.Write(" 删除操作成功！ ");
                    }
                    else
                    {
                        context.Response.Write("删除操作失败！");
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the text before the first '$' is logged, while the full message goes to the
                // client; for "Duplicate item$detail" the log gets "Duplicate item".
                string[] infoStr = ex.Message.Split('$');
                context.Response.Write(ex.Message);
                if (log.IsErrorEnabled)
                {
                    //在错误日志中记录发生错误的时间和错误内容。
                    log.Error("错误日志:\n错误信息:" + infoStr[0] + "\n操作人:" + context.Session["WorkerName"].ToString() + "\n操作帐号:" + context.Session["AccountID"].ToString() + "\n操作时间:" + System.DateTime.Now + ";操作页面：oDoct_DrugDaily_Templet_Admin.ashx" );
                }
                return;
            } 
        }
        
        /// <summary>
        /// Returning false makes ASP.NET create a new handler for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
        
        #region "每日医嘱常用项目设置处理过程"
        /// <summary>
        /// Converts the form strings into typed values keyed by column name and inserts one row.
        /// Convert.ToInt32 and its kin return 0 for a null string but throw FormatException for ""
        /// or text like "abc". Convert.ToInt16 throws OverflowException above 32767, for example
        /// Duration "40000". All of these reach ProcessRequest's catch.
        /// </summary>
        private bool Add_DrugDaily(string str_ItemNo, string str_OrderClass, string str_OrderCode, string str_OrderText, string str_Dosage, string str_DosageUnit,
                        string str_Administration, string str_Duration, string str_DurationUnit, string str_Frequecy, string str_FreqCounter, string str_FreqInterVal, string str_FreqIntervalUnit, string str_ItemSet, string str_DiagCode,
                        string str_DeptCode, string str_Doctor, string str_ListNo, string str_OutInFlag, string str_Specification, string str_Unit, string str_PhoneticCode, string str_WangCode, string str_HospitalID)
        {
            Hashtable data = new Hashtable();
            // ItemNo is converted to int for a new row, while Update and Delete match it as text.
            data.Add("ItemNo", Convert.ToInt32(str_ItemNo));
            data.Add("OrderClass", str_OrderClass);
            data.Add("OrderCode", str_OrderCode);
            data.Add("OrderText", str_OrderText);
            data.Add("Dosage", Convert.ToDecimal(str_Dosage));
            data.Add("DosageUnit", str_DosageUnit);
            data.Add("Administration", str_Administration);
            // Duration, FreqCounter, FreqInterval, ItemSet and OutInFlag are Int16, so they accept
            // -32768 to 32767.
            data.Add("Duration", Convert.ToInt16(str_Duration));
            data.Add("DurationUnit", str_DurationUnit);
            data.Add("Frequecy", str_Frequecy);
            data.Add("FreqCounter", Convert.ToInt16(str_FreqCounter));
            // Form names and keys differ in places: FreqInterVal is stored as FreqInterval and
            // DeptCode as Deptcode, and the keys are what the data layer receives.
            data.Add("FreqInterval", Convert.ToInt16(str_FreqInterVal));
            data.Add("FreqIntervalUnit", str_FreqIntervalUnit);
            data.Add("ItemSet", Convert.ToInt16(str_ItemSet));
            data.Add("DiagCode", str_DiagCode);
            data.Add("Deptcode", str_DeptCode);
            data.Add("Doctor", str_Doctor);
            data.Add("ListNo", Convert.ToInt32(str_ListNo));
            data.Add("OutInFlag", Convert.ToInt16(str_OutInFlag));
            data.Add("PhoneticCode", str_PhoneticCode);
            data.Add("WangCode", str_WangCode);
            // HospitalID is the session value, so an inserted row always carries the caller's
            // hospital.
            data.Add("HospitalID", str_HospitalID);
            data.Add("Specification", str_Specification);
            data.Add("Unit", str_Unit); 
            // Returns whatever the data layer reports; false makes ProcessRequest write the
            // failure message.
            return oDoct_Templet_Admin.Insert_DrugDaily("Doct_Drug_Templet_Daily", data);
        }
        /// <summary>
        /// Uses the same conversions as Add_DrugDaily, but ItemNo and HospitalID are left out of
        /// the values and used only in the where clauses, so an update never changes them.
        /// </summary>
        private bool Update_DrugDaily(string str_ItemNo, string str_OrderClass, string str_OrderCode, string str_OrderText, string str_Dosage, string str_DosageUnit,
                        string str_Administration, string str_Duration, string str_DurationUnit, string str_Frequecy, string str_FreqCounter, string str_FreqInterVal, string str_FreqIntervalUnit, string str_ItemSet, string str_DiagCode,
                        string str_DeptCode, string str_Doctor, string str_ListNo, string str_OutInFlag, string str_Specification, string str_Unit, string str_PhoneticCode, string str_WangCode, string str_HospitalID)
        {
            // ItemNo is matched as a quoted string and not converted, so a non-numeric ItemNo does
            // not throw here; doubling quotes keeps each value inside its literal.
            string str_whereCase1 = "ItemNo='" + str_ItemNo.Replace("'", "''") + "'";
            string str_whereCase2 = "HospitalID='" + str_HospitalID.Replace("'", "''") + "'";
            string[] whereCases = { str_whereCase1, str_whereCase2 };
            Hashtable values = new Hashtable();
            values.Add("OrderClass", str_OrderClass);
            values.Add("OrderCode", str_OrderCode);
            values.Add("OrderText", str_OrderText);
            values.Add("Dosage", Convert.ToDecimal(str_Dosage));
            values.Add("DosageUnit", str_DosageUnit);
            values.Add("Administration", str_Administration);
            values.Add("Duration", Convert.ToInt16(str_Duration));
            values.Add("DurationUnit", str_DurationUnit);
            values.Add("Frequecy", str_Frequecy);
            values.Add("FreqCounter", Convert.ToInt16(str_FreqCounter));
            values.Add("FreqInterval", Convert.ToInt16(str_FreqInterVal));
            values.Add("FreqIntervalUnit", str_FreqIntervalUnit);
            values.Add("ItemSet", Convert.ToInt16(str_ItemSet));
            values.Add("DiagCode", str_DiagCode);
            values.Add("Deptcode", str_DeptCode);
            values.Add("Doctor", str_Doctor);
            values.Add("ListNo", Convert.ToInt32(str_ListNo));
            values.Add("OutInFlag", Convert.ToInt16(str_OutInFlag));
            values.Add("PhoneticCode", str_PhoneticCode);
            values.Add("WangCode", str_WangCode);
            values.Add("Specification", str_Specification);
            values.Add("Unit", str_Unit); 
            return oDoct_Templet_Admin.Update_DrugDaily("Doct_Drug_Templet_Daily", values, whereCases);
        }
        /// <summary>
        /// Removes the row matching both ItemNo and HospitalID, with the where clauses built as in
        /// Update_DrugDaily.
        /// </summary>
        private bool Delete_DrugDaily(string str_ItemNo, string str_HospitalID)
        {
            string str_whereCase1 = "ItemNo='" + str_ItemNo.Replace("'", "''") + "'";
            string str_whereCase2 = "HospitalID='" + str_HospitalID.Replace("'", "''") + "'";
            string[] whereCases = { str_whereCase1, str_whereCase2 };
            return oDoct_Templet_Admin.Delete_DrugDaily("Doct_Drug_Templet_Daily", whereCases);
        }
        #endregion
    }
}
