/*
 * A script-callable web service: each method passes prefixText, count and, where needed, the
 * session's hospital to a BLL list query, and Items turns the resulting DataTable into completion
 * strings. Every method enables the session because the HospitalID property reads it. The result
 * array keeps the query's row order and length.
 */
using System;
using System.Data;
using System.Web.Services;

namespace Web.oDOCT
{
    /// <summary>
    /// 输入提示服务：各页 AutoCompleteExtender 的 ServicePath。每个方法按输入的前缀 prefixText 取一个字典的前 count 项；
    /// 字典的表有 HospitalID 时只取本院（会话的 HospitalID）的。带编码的项由 CreateAutoCompleteItem(文字, 编码) 做成，
    /// 多个编码以“,”相连；只有文字的项即是填入的值
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    public class oDoct_AutoComplete : WebService
    {
        /// <summary>地区（籍贯）：地区名称，带地区编码</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetArea(string prefixText, int count)
        {
            // GetArea and GetDiagnosis pass no hospital, so they never touch the session and still
            // answer after it expires.
            return Items(BLL.oDoct.oDoct_Apply.GetAreaList(prefixText, count));
        }

        /// <summary>病人ID</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetPatient(string prefixText, int count)
        {
            return Items(BLL.oDoct.oDoct_Apply.GetPatientIDList(prefixText, count, HospitalID));
        }

        /// <summary>诊断：诊断名称，带诊断编码</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetDiagnosis(string prefixText, int count)
        {
            return Items(BLL.oDoct.oDoct_Templet_Admin.GetDiagnosisList(prefixText, count));
        }

        /// <summary>药品（价表项目）：名称，带“类别,代码,规格,单位”</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetPriceItem(string prefixText, int count)
        {
            return Items(BLL.oDoct.oDoct_Template.GetPriceItemList(prefixText, count, HospitalID));
        }

        /// <summary>诊疗项目：名称，带“类别,代码,规格,单位”</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetClinicItem(string prefixText, int count)
        {
            return Items(BLL.oDoct.oDoct_Templet_Admin.GetClinicItemList(prefixText, count, HospitalID));
        }

        /// <summary>模板：contextKey 为模板类别（Visit 就诊、Order 药品与诊疗、Daily 常用药），见 oDoct_Templet_Admin.GetTempletList</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetTemplate(string prefixText, int count, string contextKey)
        {
            // contextKey is passed through unchanged as the template category. An extender sends
            // it only when its UseContextKey is set; otherwise it arrives as null.
            return Items(BLL.oDoct.oDoct_Templet_Admin.GetTempletList(contextKey, prefixText, count, HospitalID));
        }

        /// <summary>医生：姓名，带工号</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetDoctor(string prefixText, int count)
        {
            return Items(BLL.Admin.Worker_Info.GetWorkerList(prefixText, count, HospitalID));
        }

        /// <summary>科室：科室名称，带科室编号</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetDept(string prefixText, int count)
        {
            return Items(BLL.Admin.Dept.GetDeptList(prefixText, count, HospitalID));
        }

        /// <summary>号别</summary>
        [WebMethod(EnableSession = true)]
        public string[] GetRegistID(string prefixText, int count)
        {
            return Items(BLL.oDoct.oDoct_Operator.GetRegistIDList(prefixText, count, HospitalID));
        }

        string HospitalID
        {
            get
            {
                // When the session has expired the call fails with this message instead of
                // returning an empty list.
                if (Session["HospitalID"] == null)
                    throw new ApplicationException("登录已失效，请重新登录！");
                return Session["HospitalID"].ToString();
            }
        }

        // 第一列为文字；其余列（编码）以“,”相连，作为项的值
        static string[] Items(DataTable dt)
        {
            // One string per row, so an empty table gives an empty array and the list shows
            // nothing.
            string[] items = new string[dt.Rows.Count];
            for (int i = 0; i < items.Length; i++)
            {
                object[] v = dt.Rows[i].ItemArray;
                string text = v[0].ToString().Trim();
                if (v.Length == 1)
                {
                    items[i] = text;
                    continue;
                }
                // Every column after the first is trimmed and joined with commas. For example, a
                // row ("Aspirin", "Y", "A01", DBNull, "box") gives text "Aspirin" and value
                // "Y,A01,,box", so a null code keeps its position as an empty field.
                string[] codes = new string[v.Length - 1];
                for (int j = 1; j < v.Length; j++) codes[j - 1] = v[j].ToString().Trim();
                items[i] = AjaxControlToolkit.AutoCompleteExtender.CreateAutoCompleteItem(text, string.Join(",", codes));
            }
            return items;
        }
    }
}
