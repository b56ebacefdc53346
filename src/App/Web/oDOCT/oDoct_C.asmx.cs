/*
 * Implements a session-bound ASMX web service that outpatient doctor pages call with an XML
 * request string and that answers with an XmlDocument. Each web method parses the request with
 * external resolution turned off and reads values through NodeVal, which yields a trimmed string
 * or "" when a node is absent. It then combines them with the hospital, worker and department held
 * in the ASP.NET session, queries the data layer, and builds the reply as concatenated XML text.
 * CR/LF are stripped from that text before it is reparsed. Patient lists are paged: an entry-flag
 * switch picks a builder that fills a Hashtable for oDoct_Main.GetMyPageBySQL, and GetHtoPatXml
 * renders the returned "dt" table and "page" value. Every method that reads Session throws if the
 * expected keys are missing.
 */
using System;
using System.Collections;
using System.Text;
using System.Data;
using System.Xml;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using BLL;
using GatherBLL;
using DAL;


using BLL.Admin;
using AdminBLL.oDOCT;
namespace Web.oDOCT
{
    /// <summary>
    /// 调用计价和数据传输的Webservice接口
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]

    public class oDoct_CService : System.Web.Services.WebService
    {

        #region 获取本次病历Xml

        /// <summary>
        /// 获取本次病历Xml
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public XmlDocument GetoChronicXml(string xml)
        {
            string sXml = "";

            // With XmlResolver set to null, LoadXml does not fetch external DTDs or entities named
            // in the request; malformed request text still makes LoadXml throw XmlException.
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            CommonGather commonGather = CommonGather.GetInstance();

            // Missing visitno or patientid nodes reach GetChronicXML as empty strings, while
            // missing session keys throw NullReferenceException here before any lookup runs.
            sXml = commonGather.GetChronicXML(NodeVal(doc, "root/visitno"), NodeVal(doc, "root/patientid"), Session["WorkerID"].ToString(), Session["HospitalID"].ToString(), Session["HospitalName"].ToString());

            XmlDocument doc0 = new XmlDocument();

            // Line breaks are removed before parsing, so the returned document has no CR/LF text
            // nodes; an empty or malformed reply from GetChronicXML makes LoadXml throw.
            doc0.LoadXml(sXml.Replace("\r", "").Replace("\n", ""));

            return doc0;
        }

        #endregion

        #region 页面运行参数

        /// <summary>
        /// 获取页面数据
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public XmlDocument GetPageData(string xml)
        {
            // Settings are looked up by their Chinese parameter names for the session's hospital.
            // An absent key falls back to a default: both system URLs to "", the XML structured
            // EMR flag to "0", and the Word EMR, prepaid-deposit deduction and
            // diagnosis-before-orders flags to "1".
            Hashtable ht = Parameter.getParameterInfo("+", "", Session["HospitalID"].ToString());

            string gatherurl = ht["数据采集系统URL"] == null ? "" : ht["数据采集系统URL"].ToString();

            string chronicurl = ht["慢病系统接口URL"] == null ? "" : ht["慢病系统接口URL"].ToString();

            string emrflag = ht["采用XML结构化电子病历"] == null ? "0" : ht["采用XML结构化电子病历"].ToString();

            string emrword = ht["采用Word电子病历"] == null ? "1" : ht["采用Word电子病历"].ToString();

            string cardflag = ht["门诊使用预交金扣款"] == null ? "1" : ht["门诊使用预交金扣款"].ToString();

            string diagflag = ht["门诊医生开医嘱前必须输入诊断"] == null ? "1" : ht["门诊医生开医嘱前必须输入诊断"].ToString();


            string feetypeinfo = "";


            // feeright stays "0" unless three conditions hold together: the login department is
            // its own belong-to department, G_B_Dept has a row for this hospital and department
            // with ClinicFlag '7', and the oBill rights string contains ",收费," (charging).
            string feeright = "0";
            string[] tabname = { "G_B_Dept" };
            ArrayList conditions = new ArrayList();
            conditions.Add("HospitalID = '" + Session["HospitalID"].ToString() + "'");
            conditions.Add("DeptID = '" + Session["DeptID"].ToString() + "'");
            conditions.Add("ClinicFlag = '7'");
            // The answer is used only as a yes/no flag for whether a department row matches all
            // three conditions at once.
            bool isClinicDept = BLL.BLL.ExitOrNot(tabname, conditions);
            BLL.Admin.UserPower userpower = new BLL.Admin.UserPower();
            string rights = userpower.getSysRights(Session["AccountID"].ToString().Trim(), "oBill", Session["HospitalID"].ToString());
            if (Session["DeptID"].ToString() == Session["BelongToDeptID"].ToString())
            {
                // The search includes the surrounding commas, so it matches a whole comma-wrapped
                // entry: ",挂号,收费," matches, but a string that starts with "收费," and has no leading
                // comma does not.
                if (isClinicDept && rights.IndexOf(",收费,") >= 0)
                {
                    feeright = "1";
                }
            }


            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");

            // These element names are what the page script reads. feetypeinfo is wrapped in CDATA
            // so that markup placed in it would not break the document; here it stays empty.
            sb.Append("<workerid>" + Session["WorkerID"].ToString() + "</workerid><deptid>" + Session["DeptID"].ToString() + "</deptid><hospitalid>" + Session["HospitalID"].ToString() + "</hospitalid><cardflag>" + cardflag + "</cardflag><emrflag>" + emrflag + "</emrflag><emrword>" + emrword + "</emrword><gather>" + gatherurl + "</gather><chronic>" + chronicurl + "</chronic><diagflag>" + diagflag + "</diagflag><feetypeinfo><![CDATA[" + feetypeinfo + "]]></feetypeinfo><feeright>" + feeright + "</feeright>");

            sb.Append("</root>");

            XmlDocument doc0 = new XmlDocument();

            doc0.LoadXml(sb.ToString().Replace("\r", "").Replace("\n", ""));

            return doc0;
        }


        /// <summary>
        /// 获取病人类型信息
        /// </summary>
        /// <param name="HospitalID"></param>
        /// <returns></returns>
        public string GetFeeType(string HospitalID)
        {
            // Not marked [WebMethod], so ASMX does not publish it as an operation. It returns XML
            // text rather than an XmlDocument, with one <row> per fee type in the order
            // GetFeeTypeAndInur returns.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");

            DataTable dt = GetFeeTypeAndInur(HospitalID);
            DataRow dr = null;

            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];
                // pnum and dnum carry PriceNumerator and PriceDenominator. Insurance columns come
                // from a left join, so a fee type with no matching insurance row yields empty
                // insurancetype and serverint, because DBNull.ToString() is "".
                sb.Append("<row><feetype>" + dr["FeeType"].ToString() + "</feetype><pnum>" + dr["PriceNumerator"].ToString() + "</pnum><dnum>" + dr["PriceDenominator"].ToString() + "</dnum><priceflag>" + dr["PriceFlag"].ToString() + "</priceflag><printflag>" + dr["InvoicePrintFlag"].ToString() + "</printflag><itemlimit>" + dr["ItemLimit"].ToString() + "</itemlimit><outpdaylimit>" + dr["OutpDayLimit"].ToString() + "</outpdaylimit><chronicdaylimit>" + dr["ChronicDayLimit"].ToString() + "</chronicdaylimit><emergencydaylimit>" + dr["EmergencyDayLimit"].ToString() + "</emergencydaylimit><recipecostlimit>" + dr["RecipeCostLimit"].ToString() + "</recipecostlimit><maxmedicationadvance>" + dr["MaxMedicationAdvance"].ToString() + "</maxmedicationadvance><insurancetype>" + dr["InsuranceType"].ToString() + "</insurancetype><serverint>" + dr["ServerInt"].ToString() + "</serverint></row>");
            }

            sb.Append("</root>");

            return sb.ToString();
        }

        /// <summary>
        /// 查询病人类型和接口
        /// </summary>
        /// <param name="HospitalID"></param>
        /// <returns></returns>
        public DataTable GetFeeTypeAndInur(string HospitalID)
        {
            // Insurance types whose BIZInsuranceFlag is '1' are excluded, with null counted as 0.
            // A fee type matches when it appears in the insurance row's comma-separated FeeType
            // list, and wrapping both sides in commas prevents partial matches. For example, 'A1'
            // finds ',A1,' inside ',A1,B2,', while 'A' does not. A fee type listed in two
            // insurance rows produces two result rows.
            string[] tabname = { "G_B_Fee_Type gbft left join (select * from G_S_InsuranceType where isnull(BIZInsuranceFlag,0)<>'1') gsit on gbft.HospitalID=gsit.HospitalID and charindex(','+gbft.FeeType+',' , ','+gsit.FeeType+',')>0 " };
            string[] fields = { "gbft.FeeType,PriceNumerator,PriceDenominator,PriceFlag,InvoicePrintFlag,ItemLimit,OutpDayLimit,ChronicDayLimit,EmergencyDayLimit,RecipeCostLimit,MaxMedicationAdvance,InsuranceType,ServerInt" };
            ArrayList list = new ArrayList();
            list.Add("gbft.HospitalID='" + HospitalID + "'");

            // gbft.No is passed as the ordering column; the hospital filter is the only condition.
            DataTable dt = BLL.DBSelect.SeletDataTable(tabname, fields, list, "gbft.No", true);

            return dt;
        }

        #endregion

        #region 获取病人列表
        /// <summary>
        /// 获取病人列表
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public XmlDocument GetoPatList(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            DataTable dt = null;
            Hashtable ht = new System.Collections.Hashtable();
            // Entry flags pick the list source. "1" is the waiting queue, "2" and "5" are
            // outpatient registrations (PatWhere adds an unbilled filter for "5"), "3" is the
            // appointment list and "4" is consultations. Any other value leaves ht empty, and
            // rendering it then throws on ht["page"].
            switch (NodeVal(doc, "root/entrflag"))
            {
                case "1":
                    ht = GetStationPatList(doc);
                    break;
                case "2":
                    ht = GetRegistPatListHt(doc);
                    break;
                case "3":
                    ht = GetDicPatList(doc);
                    break;
                case "4":
                    ht = GetConPatList(doc);
                    break;
                case "5":
                    ht = GetRegistPatListHt(doc);
                    break;
            }
            string sXml = "";

            if (dt != null)
            {
                sXml = GetoPatXml(dt);
            }
            else
            {
                sXml = GetHtoPatXml(ht);
            }

            XmlDocument doc0 = new XmlDocument();
            // The row literals in the renderers contain "\r\n" plus indentation; removing CR/LF
            // here leaves only spaces between elements, which the parser ignores.
            doc0.LoadXml(sXml.Replace("\r", "").Replace("\n", ""));

            return doc0;
        }

        /// <summary>
        /// 获取病人列表
        /// </summary>
        /// <returns></returns>
        private string GetHtoPatXml(Hashtable ht)
        {

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");
            DataRow dr = null;
            // ht must carry a DataTable under "dt" and a value under "page", as filled by
            // GetMyPageBySQL. The page text is wrapped in CDATA as <tpage>, so markup inside it
            // does not break the document.
            DataTable dt = (DataTable)ht["dt"];
            sb.Append("<tpage><![CDATA[" + ht["page"].ToString() + "]]></tpage>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];

                // Row values that are DBNull concatenate as empty text, so every <pat> always has
                // the same set of child elements even when columns are null.
                sb.Append("<pat><visitno>" + dr["VisitNo"] + "</visitno><pid>" + dr["PatientID"] + "</pid><pname>" + dr["PatientName"] + "</pname><sex>" + dr["Sex"].ToString() + "</sex><age>" + dr["Age"].ToString() + "</age><feetype>" + dr["FeeType"].ToString() + "</feetype>\r\n                                  <serno>" + dr["SerialNo"] + "</serno><first>" + dr["FirstVisitFlag"] + "</first><doctor>" + dr["Doctor"] + "</doctor><registid>" + dr["RegistID"] + "</registid>\r\n                                  <registdate>" + dr["RegistDate"] + "</registdate><queueno>" + dr["QueueNo"] + "</queueno><prioflag>" + dr["PriorityFlag"] + "</prioflag><birthday>" + dr["Birthday"] + "</birthday>\r\n                                  <nation>" + dr["NationName"] + "</nation><address>" + dr["Address"] + "</address><emflag>" + dr["EmergencyFlag"] + "</emflag><DoctorName>" + dr["DoctorName"] + "</DoctorName><rstatus>" + dr["RegistStatus"] + "</rstatus>\r\n                             </pat>");
            }

            sb.Append("</root>");

            return sb.ToString();
        }

        /// <summary>
        /// 候诊队列病人列表
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Hashtable GetStationPatList(XmlDocument doc)
        {
            Hashtable ht = new Hashtable();

            // Codes become display labels in SQL. FirstVisitFlag '1' becomes 初诊 (first visit) and
            // '0' becomes 复诊 (return visit); other values give null. EmergencyFlag '1' becomes 急诊,
            // and anything else becomes 否. "case Doctor when Doctor" runs the name subquery only
            // for a non-null doctor, because null never equals null. Style 120 renders Birthday as
            // yyyy-mm-dd, and QueueNo doubles as SerialNo.
            ht.Add("tfield", "   PatientName,Regist_Visit.Sex,Age,FeeType,case FirstVisitFlag when '1' then '初诊' when '0' then '复诊' end as 'FirstVisitFlag',\r\n                            case oDisp_Pat_Queue.Doctor when oDisp_Pat_Queue.Doctor then (select distinct Name from G_B_Worker where WorkerID=oDisp_Pat_Queue.Doctor  and HospitalID=oDisp_Pat_Queue.HospitalID ) end as 'Doctor',\r\n                            oDisp_Pat_Queue.RegistID,RegistDate,QueueNo,QueueNo as 'SerialNo',\r\n                            case PriorityFlag  when '0' then '普通' when '3' then '其它优先' when '4' then '会诊优先' when '5' then '过号优先' when '7' then '复诊优先' when '9' then '费别优先' end as 'PriorityFlag',\r\n                            Regist_Visit.PatientID,oDisp_Pat_Queue.VisitNo,convert(varchar(10),Regist_Visit.Birthday,120) as 'Birthday',G_B_Worker.name as DoctorName, \r\n                            NationName,Regist_Visit.Address as 'Address' ,case Regist_Visit.EmergencyFlag when '1' then '急诊' else '否' end as 'EmergencyFlag',Regist_Visit.RegistStatus  ");

            // Each queue row is joined to its visit on both VisitNo and HospitalID. Area and
            // worker are left joins, so visits without an area code or a known doctor still appear
            // with null names.
            ht.Add("tablename", " oDisp_Pat_Queue inner join Regist_Visit on oDisp_Pat_Queue.VisitNo=Regist_Visit.VisitNo and oDisp_Pat_Queue.HospitalID=Regist_Visit.HospitalID left join G_S_Area on Regist_Visit.Address =G_S_Area.AreaCode  left join G_B_Worker on Regist_Visit.Doctor=G_B_Worker.WorkerID and Regist_Visit.HospitalID=G_B_Worker.HospitalID   ");
            ht.Add("orderfield", NodeVal(doc, "root/orderfield"));
            ht.Add("ordertype", NodeVal(doc, "root/ordertype"));
            ht.Add("pageindex", NodeVal(doc, "root/pageindex"));
            ht.Add("pagesize", NodeVal(doc, "root/pagesize"));
            // PatWhere also adds "params" to this same table with Hashtable.Add, so it may run
            // only once per table; a second call would throw ArgumentException for the duplicate
            // key.
            ht.Add("where", PatWhere(ht, doc, "oDisp_Pat_Queue.RegistID"));
            ht.Add("pagestyle", NodeVal(doc, "root/pagestyle"));

            return oDoct_Main.GetMyPageBySQL(ht);
        }

        /// <summary>
        /// 门诊病人列表
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public DataTable GetRegistPatList(XmlDocument doc)
        {
            // Returns at most 60 rows. The filter and ordering are taken as SQL text from
            // root/where, root/orderfield and root/ordertype. An absent root/where leaves "where
            // order by" in the statement, which then fails. SerialNo is numbered by ascending
            // VisitNo whatever order is requested.
            string sql = "select top 60 PatientName,Regist_Visit.Sex,Age,Regist_Visit.FeeType,case FirstVisitFlag when '1' then '初诊' when '0' then '复诊' end as 'FirstVisitFlag',\r\n                            case Doctor when Doctor then (select Name from G_B_Worker where WorkerID=Regist_Visit.Doctor and HospitalID=Regist_Visit.HospitalID) end as 'Doctor',\r\n                            RegistID,RegistDate,'-' as 'QueueNo',ROW_NUMBER() OVER (ORDER BY VisitNo asc) AS 'SerialNo',case PriorityFlag  when '0' then '普通' else '优先' end as 'PriorityFlag',G_B_Worker.name as DoctorName,\r\n                            PatientID,VisitNo,convert(varchar(10),Regist_Visit.Birthday,120) as 'Birthday',NationName,Regist_Visit.Address as 'Address',case Regist_Visit.EmergencyFlag when '1' then '急诊' else '否' end as 'EmergencyFlag',Regist_Visit.RegistStatus \r\n                            from Regist_Visit inner join G_B_Fee_Type on Regist_Visit.FeeType=G_B_Fee_Type.FeeType and Regist_Visit.HospitalID=G_B_Fee_Type.HospitalID left join G_S_Area on Regist_Visit.Address =G_S_Area.AreaCode  left join G_B_Worker on Regist_Visit.Doctor=G_B_Worker.WorkerID and Regist_Visit.HospitalID=G_B_Worker.HospitalID  \r\n                            where " + NodeVal(doc, "root/where") + " order by " + NodeVal(doc, "root/orderfield") + " " + NodeVal(doc, "root/ordertype");

            DataTable dt = CBase.myDataTable(sql);

            return dt;
        }

        /// <summary>
        /// 门诊病人列表
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Hashtable GetRegistPatListHt(XmlDocument doc)
        {
            Hashtable ht = new Hashtable();

            // Same columns as the unpaged outpatient query, but paged through GetMyPageBySQL.
            // QueueNo is the constant '-', and SerialNo is ROW_NUMBER over ascending VisitNo
            // rather than over the requested order.
            ht.Add("tfield", "  PatientName,Regist_Visit.Sex,Age,Regist_Visit.FeeType,case FirstVisitFlag when '1' then '初诊' when '0' then '复诊' end as 'FirstVisitFlag',\r\n                            case Doctor when Doctor then (select Name from G_B_Worker where WorkerID=Regist_Visit.Doctor and HospitalID=Regist_Visit.HospitalID) end as 'Doctor',\r\n                            RegistID,RegistDate,'-' as 'QueueNo',ROW_NUMBER() OVER (ORDER BY VisitNo asc) AS 'SerialNo',case PriorityFlag  when '0' then '普通' else '优先' end as 'PriorityFlag',G_B_Worker.name as DoctorName,\r\n                            PatientID,VisitNo,convert(varchar(10),Regist_Visit.Birthday,120) as 'Birthday',NationName,Regist_Visit.Address as 'Address',case Regist_Visit.EmergencyFlag when '1' then '急诊' else '否' end as 'EmergencyFlag',Regist_Visit.RegistStatus ");
            // The inner join to G_B_Fee_Type drops visits whose fee type is not defined for the
            // same hospital.
            ht.Add("tablename", "Regist_Visit inner join G_B_Fee_Type on Regist_Visit.FeeType=G_B_Fee_Type.FeeType and Regist_Visit.HospitalID=G_B_Fee_Type.HospitalID left join G_S_Area on Regist_Visit.Address =G_S_Area.AreaCode  left join G_B_Worker on Regist_Visit.Doctor=G_B_Worker.WorkerID and Regist_Visit.HospitalID=G_B_Worker.HospitalID  ");
            ht.Add("orderfield", NodeVal(doc, "root/orderfield"));
            ht.Add("ordertype", NodeVal(doc, "root/ordertype"));
            ht.Add("pageindex", NodeVal(doc, "root/pageindex"));
            ht.Add("pagesize", NodeVal(doc, "root/pagesize"));
            ht.Add("where", PatWhere(ht, doc, "Regist_Visit.RegistID"));
            ht.Add("pagestyle", NodeVal(doc, "root/pagestyle"));
            return oDoct_Main.GetMyPageBySQL(ht);
        }

        /// <summary>
        /// 预约病人列表
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Hashtable GetDicPatList(XmlDocument doc)
        {
            Hashtable ht = new Hashtable();

            // Columns and joins match the outpatient list, so the rows returned differ only
            // through the request's paging, ordering and registid values that PatWhere applies.
            ht.Add("tfield", "  PatientName,Regist_Visit.Sex,Age,Regist_Visit.FeeType,\r\n                              case FirstVisitFlag when '1' then '初诊' when '0' then '复诊' end as 'FirstVisitFlag',\r\n                              case Doctor when Doctor then (select Name from G_B_Worker where WorkerID=Regist_Visit.Doctor and HospitalID=Regist_Visit.HospitalID) end as 'Doctor',\r\n                              RegistID,RegistDate,'-' as 'QueueNo',ROW_NUMBER() OVER (ORDER BY VisitNo asc) AS 'SerialNo',case PriorityFlag  when '0' then '普通' else '优先' end as 'PriorityFlag',G_B_Worker.name as DoctorName,\r\n                              PatientID,VisitNo,convert(varchar(10),Regist_Visit.Birthday,120) as 'Birthday',NationName,Regist_Visit.Address as 'Address',case Regist_Visit.EmergencyFlag when '1' then '急诊' else '否' end as 'EmergencyFlag',Regist_Visit.RegistStatus  ");

            ht.Add("tablename", " Regist_Visit inner join G_B_Fee_Type on Regist_Visit.FeeType=G_B_Fee_Type.FeeType and Regist_Visit.HospitalID=G_B_Fee_Type.HospitalID left join G_S_Area on Regist_Visit.Address =G_S_Area.AreaCode left join G_B_Worker on Regist_Visit.Doctor=G_B_Worker.WorkerID and Regist_Visit.HospitalID=G_B_Worker.HospitalID   ");
            ht.Add("orderfield", NodeVal(doc, "root/orderfield"));
            ht.Add("ordertype", NodeVal(doc, "root/ordertype"));
            ht.Add("pageindex", NodeVal(doc, "root/pageindex"));
            ht.Add("pagesize", NodeVal(doc, "root/pagesize"));
            ht.Add("where", PatWhere(ht, doc, "Regist_Visit.RegistID"));
            ht.Add("pagestyle", NodeVal(doc, "root/pagestyle"));
            return oDoct_Main.GetMyPageBySQL(ht);
        }

        /// <summary>
        /// 会诊病人列表
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Hashtable GetConPatList(XmlDocument doc)
        {
            Hashtable ht = new Hashtable();

            // SerialNo comes from the consultation row, and Doctor shows the name of
            // RequiredDoctor. DoctorName still comes from the visit's own doctor through the
            // G_B_Worker join, so the two names can differ.
            ht.Add("tfield", " PatientName,Regist_Visit.Sex,Age,Regist_Visit.FeeType,oDoct_Consultation.SerialNo,\r\n                              case FirstVisitFlag when '1' then '初诊' when '0' then '复诊' end as 'FirstVisitFlag',\r\n                              case RequiredDoctor when RequiredDoctor then (select Name from G_B_Worker where WorkerID=RequiredDoctor  and HospitalID=Regist_Visit.HospitalID) end as 'Doctor',\r\n                              RegistID,RegistDate,'-' as 'QueueNo',case PriorityFlag  when '0' then '普通' else '优先' end as 'PriorityFlag',G_B_Worker.name as DoctorName,\r\n                              PatientID,oDoct_Consultation.VisitNo,convert(varchar(10),Regist_Visit.Birthday,120) as 'Birthday',NationName,Regist_Visit.Address as 'Address', case Regist_Visit.EmergencyFlag when '1' then '急诊' else '否' end as 'EmergencyFlag',Regist_Visit.RegistStatus  ");

            // A visit with several consultation rows appears once for each row.
            ht.Add("tablename", " oDoct_Consultation inner join Regist_Visit on oDoct_Consultation.VisitNo=Regist_Visit.VisitNo and oDoct_Consultation.HospitalID=Regist_Visit.HospitalID inner join G_B_Fee_Type on Regist_Visit.FeeType=G_B_Fee_Type.FeeType and Regist_Visit.HospitalID=G_B_Fee_Type.HospitalID left join G_S_Area on Regist_Visit.Address =G_S_Area.AreaCode  left join G_B_Worker on Regist_Visit.Doctor=G_B_Worker.WorkerID and Regist_Visit.HospitalID=G_B_Worker.HospitalID ");


            ht.Add("orderfield", NodeVal(doc, "root/orderfield"));
            ht.Add("ordertype", NodeVal(doc, "root/ordertype"));
            ht.Add("pageindex", NodeVal(doc, "root/pageindex"));
            ht.Add("pagesize", NodeVal(doc, "root/pagesize"));
            ht.Add("where", PatWhere(ht, doc, "Regist_Visit.RegistID"));
            ht.Add("pagestyle", NodeVal(doc, "root/pagestyle"));

            return oDoct_Main.GetMyPageBySQL(ht);
        }

        /// <summary>
        /// 获取病人XmL数据流
        /// </summary>
        /// <returns></returns>
        public string GetoPatXml(DataTable dt)
        {
            // Emits the same <pat> layout as GetHtoPatXml but without a <tpage> element.
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");

            DataRow dr = null;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                dr = dt.Rows[i];

                sb.Append("<pat><visitno>" + dr["VisitNo"] + "</visitno><pid>" + dr["PatientID"] + "</pid><pname>" + dr["PatientName"] + "</pname><sex>" + dr["Sex"].ToString() + "</sex><age>" + dr["Age"].ToString() + "</age><feetype>" + dr["FeeType"].ToString() + "</feetype>\r\n                                  <serno>" + dr["SerialNo"] + "</serno><first>" + dr["FirstVisitFlag"] + "</first><doctor>" + dr["Doctor"] + "</doctor><registid>" + dr["RegistID"] + "</registid>\r\n                                  <registdate>" + dr["RegistDate"] + "</registdate><queueno>" + dr["QueueNo"] + "</queueno><prioflag>" + dr["PriorityFlag"] + "</prioflag><birthday>" + dr["Birthday"] + "</birthday>\r\n                                  <nation>" + dr["NationName"] + "</nation><address>" + dr["Address"] + "</address><emflag>" + dr["EmergencyFlag"] + "</emflag><DoctorName>" + dr["DoctorName"] + "</DoctorName><rstatus>" + dr["RegistStatus"] + "</rstatus>\r\n                             </pat>");
            }

            sb.Append("</root>");

            return sb.ToString();
        }

        #region 诊疗信息
        /// <summary>
        /// 获取病人基本信息
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true, Description = "病人信息")]
        public XmlDocument GetPatInfo(string xml)
        {
            string sXml = "";

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            XmlDocument doc0 = new XmlDocument();

            // GetPatInfoXML returns a bare <root/> when the visit is not found, so callers must
            // check for the <pat> child.
            sXml = GetPatInfoXML(NodeVal(doc, "root/visitno"), Session["HospitalID"].ToString());

            doc0.LoadXml(sXml.Replace("\r", "").Replace("\n", ""));

            return doc0;
        }
        #endregion

        /// <summary>
        /// 获取就诊等信息
        /// </summary>
        /// <param name="xml"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true, Description = "就诊信息")]
        public XmlDocument GetVisitInfo(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(xml);

            XmlDocument doc0 = new XmlDocument();

            // The reply is <result>n</result>, where n counts the current worker's orders, and
            // open exam and lab applications, for this visit.
            int icount = GetVisitInfoCount(NodeVal(doc, "root/visitno"), Session["HospitalID"].ToString());

            doc0.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><result>" + icount.ToString() + "</result>");

            return doc0;
        }

        private int GetVisitInfoCount(string VisitNo, string HospitalID)
        {
            // Single quotes are doubled so the values fit inside SQL string literals; for example,
            // O'Neil becomes O''Neil.
            if (VisitNo != null) VisitNo = VisitNo.Replace("'", "''");
            if (HospitalID != null) HospitalID = HospitalID.Replace("'", "''");

            // union all keeps every row, so the count is a sum: two orders, one exam application
            // and no lab application give 3. Exam and lab applications with ResultFlag 9 or above
            // are not counted.
            string Sql = "select visitNo from oDoct_Order where Doctor='" + Session["WorkerID"].ToString() + "' and VisitNo='" + VisitNo + "' and HospitalID='" + HospitalID + "' \r\n                union all \r\n                (select visitNo from  Exam_Apply where VisitNo='" + VisitNo + "' and HospitalID='" + HospitalID + "' and ResultFlag < 9 and ReqDoctor='" + Session["WorkerID"].ToString() + "')\r\n                union all \r\n                (select visitNo from  Lis_Apply where VisitNo='" + VisitNo + "' and HospitalID='" + HospitalID + "' and ResultFlag < 9 and ReqDoctor='" + Session["WorkerID"].ToString() + "')";

            DataTable dt = CBase.myDataTable(Sql);

            return dt.Rows.Count;
        }

        /// <summary>
        /// 获取病人基本信息
        /// </summary>
        /// <param name="visitno"></param>
        /// <param name="hospitalid"></param>
        /// <returns></returns>
        private string GetPatInfoXML(string visitno, string hospitalid)
        {
            if (visitno != null) visitno = visitno.Replace("'", "''");
            if (hospitalid != null) hospitalid = hospitalid.Replace("'", "''");

            // BeginVisitDate falls back to the current time when it is null or in year 1900.
            // AgeFomat is computed against RegistDate, or now if that is null. It shows years when
            // the year difference is positive, otherwise months when positive, otherwise days.
            // datediff counts calendar boundaries crossed, so a birthday on the last day of one
            // year gives 1岁 on the next day. A null or later birthday matches no branch and yields
            // null.
            string Sql = "select top 1 VisitNo,RegistID,PatientID,PatientName,Sex,Age,FeeType,RegistType,FirstVisitFlag,EmergencyFlag,convert(varchar(10),Birthday,120) as 'Birthday',NationName,Address,case when convert(varchar(19),BeginVisitDate,120) is null or convert(varchar(4),BeginVisitDate,120)='1900' then convert(varchar(19),getdate(),120) else convert(varchar(19),BeginVisitDate,120)  end as 'BeginVisitDate',convert(varchar(19),EndVisitDate,120) as 'EndVisitDate','AgeFomat'=(case when datediff(yy,birthday,isnull(RegistDate,getdate()))>0 then cast(datediff(yy,birthday,isnull(RegistDate,getdate())) as varchar)+'岁' when datediff(yy,birthday,isnull(RegistDate,getdate()))=0 then (case when datediff(mm,birthday,isnull(RegistDate,getdate()))>0 then cast(datediff(mm,birthday,isnull(RegistDate,getdate())) as varchar)+'个月' else cast(datediff(dd,birthday,isnull(RegistDate, getdate())) as varchar)+'天' end) end) from regist_visit where VisitNo='" + visitno + "' and HospitalID='" + hospitalid + "'";

            DataTable dt = CBase.myDataTable(Sql);

            StringBuilder sb = new StringBuilder();

            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");

            // top 1 limits the result to zero or one row, so exactly one row means the visit was
            // found; otherwise the root stays empty.
            if (dt.Rows.Count == 1)
            {
                DataRow dr = dt.Rows[0];
                sb.Append("<pat><VisitNo>" + dr["VisitNo"] + "</VisitNo><RegistID>" + dr["RegistID"] + "</RegistID><PatientID>" + dr["PatientID"] + "</PatientID><PatientName>" + dr["PatientName"] + "</PatientName><Sex>" + dr["Sex"].ToString() + "</Sex><Age>" + dr["Age"].ToString() + "</Age><AgeFomat>" + dr["AgeFomat"].ToString() + "</AgeFomat><FeeType>" + dr["FeeType"].ToString() + "</FeeType><FirstVisitFlag>" + dr["FirstVisitFlag"] + "</FirstVisitFlag><Birthday>" + dr["Birthday"] + "</Birthday><NationName>" + dr["NationName"] + "</NationName><Address>" + dr["Address"] + "</Address><EmergencyFlag>" + dr["EmergencyFlag"] + "</EmergencyFlag><BeginVisitDate>" + dr["BeginVisitDate"] + "</BeginVisitDate></pat>");
            }


            sb.Append("</root>");

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// 病人列表的条件：本院（登录会话）的就诊，请求中有号别（registid）时按号别（registField）；
        /// 转诊方式（entrflag 5）只列未收费的就诊。条件的值作为参数放在 ht["params"]
        /// </summary>
        private string PatWhere(Hashtable ht, XmlDocument doc, string registField)
        {
            // Builds the filter for the paged lists. With registid "R01", entrflag "5" and
            // registField Regist_Visit.RegistID, the result is
            // "Regist_Visit.HospitalID=@HospitalID and Regist_Visit.RegistID=@RegistID and
            // Regist_Visit.oBillID is null". In that case prms holds @HospitalID and @RegistID.
            Hashtable prms = new Hashtable();
            prms["@HospitalID"] = Session["HospitalID"].ToString();
            string where = "Regist_Visit.HospitalID=@HospitalID";
            if (NodeVal(doc, "root/registid") != "")
            {
                prms["@RegistID"] = NodeVal(doc, "root/registid");
                where += " and " + registField + "=@RegistID";
            }
            if (NodeVal(doc, "root/entrflag") == "5")
                where += " and Regist_Visit.oBillID is null";
            // The values travel separately from the where text under "params", so GetMyPageBySQL
            // must bind them by these @ names.
            ht.Add("params", prms);
            return where;
        }

        /// <summary>
        /// The path is an XPath evaluated from the document node, and only the first match is read.
        /// Its InnerText joins all descendant text, and surrounding whitespace is trimmed, so
        /// "&lt;root&gt;&lt;visitno&gt; 12 &lt;/visitno&gt;&lt;/root&gt;" with "root/visitno" gives
        /// "12". A missing node gives "", and callers test for that.
        /// </summary>
        public static string NodeVal(XmlDocument doc, string childNode)
        {
            XmlNode nod = doc.SelectSingleNode(childNode);
            if (nod == null)
            {
                return "";
            }
            return nod.InnerText.ToString().Trim();
        }
    }
}
