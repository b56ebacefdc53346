/*
 * Serves outpatient history lookups as XML web methods. Each web method parses the request XML,
 * builds a parameterised SQL query from its filter and sort elements, runs it through
 * DAL.CBase.myDataTable, and writes the rows into a hand-built XML string. That string is reparsed
 * into the XmlDocument that is returned. Fee history merges clinic fee details with lab and exam
 * bill items; the other queries read diagnoses, chief complaints and orders. WhereVal and OrderVal
 * are shared by every query and throw when the request's filter or sort text is missing or falls
 * outside their grammar, so each request must carry its where elements and an orderfield.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.Text;
using System.Data.SqlClient;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security;
using System.Text.RegularExpressions;
namespace Web.oDOCT
{
    /// <summary>
    /// ScriptService lets ASP.NET AJAX script clients call these web methods as well as SOAP
    /// clients.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.Web.Script.Services.ScriptService]
    //诊断查询患者的历史费用信息
    public class oDoct_Pat_FeeAndDiag : System.Web.Services.WebService
    {
        /// <summary>
        /// Session state is enabled for this method only. The request must hold root/wherefee,
        /// root/wherelis, root/whereExam and root/orderfield, or the query builder throws before
        /// any SQL runs.
        /// </summary>
        [WebMethod(EnableSession = true)]
        public System.Xml.XmlDocument GetPat_Fee_Detail_ReturnXmlInfo(string xml)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            DataTable dt = Get_DataTable_oDoct_FeeDetail(doc);
            String strXML = GetFeeXml(dt);
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            // Line breaks are stripped from the whole built text before parsing, so any carriage
            // returns or newlines inside field values are also removed from the returned document.
            XmlDoc.LoadXml(strXML.Replace("\r", "").Replace("\n", ""));
            return XmlDoc;
        }

        /// <summary>
        /// 查询患者历史费用信息
        /// </summary>
        /// <param name="doc">xml文</param>
        public DataTable Get_DataTable_oDoct_FeeDetail(XmlDocument doc)
        {
            StringBuilder strSQL = new StringBuilder();
            // One list is shared by the three WhereVal calls below. Parameter names keep counting
            // up across them, so the names never collide within the single union statement.
            List<SqlParameter> pars = new List<SqlParameter>();
            strSQL.Append(" Select VisitNo,PatientID,RecipeNo,RecipeSubNo,");
            // CASE X WHEN X yields the subquery for any non-null code; a null PriceClass does not
            // equal itself, so ClassName comes out null for it.
            strSQL.Append("case PriceClass when PriceClass then (select top 1 ClassName from G_B_Price_Class where ClassCode=PriceClass and G_B_Price_Class.HospitalID=oDoct_Fee_Detail.HospitalID) end as 'ClassName', ");
            strSQL.Append("PriceName,PriceSpec,Unit,Price,PerformDept,case PerformDept when PerformDept then (select top 1 DeptName from G_B_Dept where DeptID=PerformDept and G_B_Dept.HospitalID=HospitalID) end as 'PerformDeptName', ");
            strSQL.Append("Amount,ItemSet,Cost,Fee,OrderNo,OrderSubNo,FeeFlag,");
            strSQL.Append("case FeeFlag when '0' then '正常缴费' when '1' then '未缴费' when '2' then '已退费' end 'FeeFlagName' ");
            strSQL.Append(" From oDoct_Fee_Detail ");

            strSQL.Append(string.Format(" where {0}", WhereVal(doc, "root/wherefee", pars)));

            // Lab bill items are mapped onto the fee detail column list: recipe and order numbers
            // become '0', ItemSet is '1', and Price is Cost divided by Amount, with a zero Amount
            // treated as 1 (Cost 30, Amount 3 gives 10.0000; Cost 30, Amount 0 gives 30.0000).
            // FeeFlag is 0 for ResultFlag 9 with BillFlag 1, 2 for ResultFlag 9 with BillFlag 0,
            // and otherwise 0 for BillFlag 1 and 1 for BillFlag 0. FeeFlagName carries the
            // matching label, with its own text for the first case.
            strSQL.Append(" union all select Lis_Apply.VisitNo,Lis_Apply.PatientID,'0' as 'RecipeNo','0' as 'RecipeSubNo',(select top 1 ClassName from G_B_Price_Class where ClassCode=Lis_Bill_Item.PriceClass and G_B_Price_Class.HospitalID=Lis_Bill_Item.HospitalID) as 'ClassName',Lis_Bill_Item.PriceName,Lis_Bill_Item.PriceSpec,Lis_Bill_Item.Unit,convert(decimal(12,4),Lis_Bill_Item.Cost/(case when Lis_Bill_Item.Amount=0 then 1 else Lis_Bill_Item.Amount end)) as 'Price',Lis_Bill_Item.PerformDept,(select top 1 DeptName from G_B_Dept where DeptID=Lis_Bill_Item.PerformDept and G_B_Dept.HospitalID=Lis_Bill_Item.HospitalID)   as 'PerformDeptName',Lis_Bill_Item.Amount,'1' as'ItemSet',Lis_Bill_Item.Cost,Lis_Bill_Item.Fee,'0' as 'OrderNo','0' as 'OrderSubNo',case when Lis_Apply.ResultFlag=9  and Lis_Apply.BillFlag = 1 then 0 when Lis_Apply.ResultFlag=9 and Lis_Apply.BillFlag = 0 then 2 else case Lis_Apply.BillFlag when 1 then 0 when 0 then 1 end end as 'FeeFlag',case when Lis_Apply.ResultFlag=9 and Lis_Apply.BillFlag = 1 then '申请取消费用未退' when  Lis_Apply.ResultFlag=9 and Lis_Apply.BillFlag = 0 then '已退费'  else case BillFlag when '1' then '正常缴费' when '0' then '未缴费'  end end as 'FeeFlagName' from Lis_Bill_Item inner join Lis_Apply on Lis_Bill_Item.LisNo=Lis_Apply.LisNo and Lis_Bill_Item.HospitalID=Lis_Apply.HospitalID ");
            strSQL.Append(string.Format(" where {0}", WhereVal(doc, "root/wherelis", pars)));
            // Exam bill items use the same mapping as the lab branch, joined to their application
            // by exam number plus hospital.
            strSQL.Append(" union all select Exam_Apply.VisitNo,Exam_Apply.PatientID,'0' as 'RecipeNo','0' as 'RecipeSubNo',(select top 1 ClassName from G_B_Price_Class where ClassCode=Exam_Bill_Item.PriceClass and G_B_Price_Class.HospitalID=Exam_Bill_Item.HospitalID) as 'ClassName',Exam_Bill_Item.PriceName,Exam_Bill_Item.PriceSpec,Exam_Bill_Item.Unit,convert(decimal(12,4),Exam_Bill_Item.Cost/(case when Exam_Bill_Item.Amount=0 then 1 else Exam_Bill_Item.Amount end)) as 'Price',Exam_Bill_Item.PerformDept,(select top 1 DeptName from G_B_Dept where DeptID=Exam_Bill_Item.PerformDept and G_B_Dept.HospitalID=Exam_Bill_Item.HospitalID)   as 'PerformDeptName',Exam_Bill_Item.Amount,'1' as'ItemSet',Exam_Bill_Item.Cost,Exam_Bill_Item.Fee,'0' as 'OrderNo','0' as 'OrderSubNo',case when Exam_Apply.ResultFlag=9 and Exam_Apply.BillFlag = 1 then 0 when  Exam_Apply.ResultFlag=9 and Exam_Apply.BillFlag = 0  then 2 else case Exam_Apply.BillFlag when 1 then 0 when 0 then 1 end end as 'FeeFlag',case when Exam_Apply.ResultFlag=9 and Exam_Apply.BillFlag = 1 then '申请取消费用未退' when  Exam_Apply.ResultFlag=9 and Exam_Apply.BillFlag = 0 then '已退费' else case BillFlag when '1' then '正常缴费' when '0' then '未缴费'   end end as 'FeeFlagName' from Exam_Bill_Item inner join Exam_Apply on Exam_Bill_Item.ExamNo=Exam_Apply.ExamNo and Exam_Bill_Item.HospitalID=Exam_Apply.HospitalID ");
            strSQL.Append(string.Format(" where {0}", WhereVal(doc, "root/whereExam", pars)));

            string strUnion = strSQL.ToString();
            strSQL = new StringBuilder();
            // The union is wrapped as derived table a so that one ORDER BY sorts the rows from all
            // three sources together. Sort columns must use the names from the first select's
            // column list.
            strSQL.Append(string.Format("{0}{1}{2}{3}", " select *  from ( ", strUnion, " ) a  order by ", OrderVal(doc)));
            
            return DAL.CBase.myDataTable(strSQL.ToString(), pars.ToArray());
        }

        /// <summary>
        /// Writes one patFee element per row, in table order. Text columns are entity-escaped with
        /// SecurityElement.Escape; number and code columns are written as their plain ToString
        /// text. An empty table gives only the declaration and an empty root.
        /// </summary>
        public String GetFeeXml(DataTable dt)
        {
            DataRow row;
            StringBuilder sbInnerXml = new StringBuilder();
            sbInnerXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                row = dt.Rows[i];
                sbInnerXml.Append("<patFee><visitNo>" + row["VisitNo"] + "</visitNo>"
                + "<patientid>" + row["PatientID"] + "</patientid>"
                + "<RecipeNo>" + row["RecipeNo"] + "</RecipeNo>"
                + "<RecipeSubNo>" + row["RecipeSubNo"] + "</RecipeSubNo>"
                + "<ClassName>" + SecurityElement.Escape(row["ClassName"].ToString()) + "</ClassName>"
                + "<PriceName>" + SecurityElement.Escape(row["PriceName"].ToString()) + "</PriceName>"
                + "<PriceSpec>" + SecurityElement.Escape(row["PriceSpec"].ToString()) + "</PriceSpec>"
                + "<Unit>" + SecurityElement.Escape(row["Unit"].ToString()) + "</Unit>"
                + "<Price>" + row["Price"] + "</Price>"
                + "<PerformDept>" + row["PerformDept"] + "</PerformDept>"
                + "<PerformDeptName>" + SecurityElement.Escape(row["PerformDeptName"].ToString()) + "</PerformDeptName>"
                + "<Amount>" + row["Amount"] + "</Amount>"
                + "<ItemSet>" + row["ItemSet"] + "</ItemSet>"
                + "<Cost>" + row["Cost"] + "</Cost>"
                + "<Fee>" + row["Fee"] + "</Fee>"
                + "<OrderNo>" + row["OrderNo"] + "</OrderNo>"
                + "<OrderSubNo>" + row["OrderSubNo"] + "</OrderSubNo>"
                + "<FeeFlag>" + row["FeeFlag"] + "</FeeFlag>"
                + "<FeeFlagName>" + row["FeeFlagName"] + "</FeeFlagName>"
                + 
                         "</patFee>"
                    );
            }
            sbInnerXml.Append("</root>");
            return sbInnerXml.ToString();
        }

        #region 查询患者诊断信息（oDoct_Diag）
        /// <summary>
        /// Expects root/where and root/orderfield in the request XML.
        /// </summary>
        [WebMethod]
        public System.Xml.XmlDocument GetPat_Odoct_Diag_returnXmlInfo(String xml)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            DataTable dt = Get_DataTable_oDoct_DiagDetail(doc);
            String strXML = GetDiagXml(dt);
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            XmlDoc.LoadXml(strXML.Replace("\r", "").Replace("\n", ""));
            return XmlDoc;
        }

        public DataTable Get_DataTable_oDoct_DiagDetail(XmlDocument doc)
        {
            StringBuilder strSQL = new StringBuilder();
            List<SqlParameter> pars = new List<SqlParameter>();
            // Left joins keep diagnoses whose department or doctor code has no match. DeptName and
            // Name are then null, which GetDiagXml writes as empty elements because
            // DBNull.ToString gives an empty string.
            strSQL.Append(" select VisitNo,DiagNo,DiagCode,DiagDesc,Doctor,Dept,dept.DeptName,work.Name ");
            strSQL.Append(" from oDoct_Diag diag left join G_B_Dept dept  ");
            strSQL.Append(" on diag.Dept=dept.DeptID and diag.HospitalID=dept.HospitalID ");
            strSQL.Append(" left join G_B_Worker work on diag.Doctor=work.WorkerID and diag.HospitalID=work.HospitalID ");
            strSQL.Append(string.Format(" where {0}", WhereVal(doc, "root/where", pars)));
            strSQL.Append(string.Format(" order by {0} ", OrderVal(doc)));
            return DAL.CBase.myDataTable(strSQL.ToString(), pars.ToArray());
        }

        /// <summary>
        /// Writes one patDiag element per row; DiagCode, DiagDesc and the two looked-up names are
        /// escaped, and the other columns are written as they stand.
        /// </summary>
        public string GetDiagXml(DataTable dt)
        {
            DataRow row;
            StringBuilder sbInnerXml = new StringBuilder();
            sbInnerXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                row = dt.Rows[i];
                sbInnerXml.Append("<patDiag><visitNo>" + row["VisitNo"] + "</visitNo>"
                + "<DiagCode>" + SecurityElement.Escape(row["DiagCode"].ToString()) + "</DiagCode>"
                + "<DiagNo>" + row["DiagNo"] + "</DiagNo>"
                + "<DiagDesc>" + SecurityElement.Escape(row["DiagDesc"].ToString()) + "</DiagDesc>"
                + "<Doctor>" + row["Doctor"] + "</Doctor>"
                + "<Dept>" + row["Dept"] + "</Dept>"
                + "<DeptName>" + SecurityElement.Escape(row["DeptName"].ToString()) + "</DeptName>"
                + "<Name>" + SecurityElement.Escape(row["Name"].ToString()) + "</Name>"
                + "</patDiag>"
                    );
            }
            sbInnerXml.Append("</root>");
            return sbInnerXml.ToString();
        }
        #endregion


        #region 查询患者主诉信息（oDoct_VisitSymptom）
        /// <summary>
        /// Expects root/where and root/orderfield in the request XML.
        /// </summary>
        [WebMethod]
        public System.Xml.XmlDocument GetPat_Odoct_VisitSymptom_returnXmlInfo(String xml)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            DataTable dt = Get_DataTable_oDoct_VisitSymptomDetail(doc);
            String strXML = GetVisitSymptomXml(dt);
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            XmlDoc.LoadXml(strXML.Replace("\r", "").Replace("\n", ""));
            return XmlDoc;
        }

        public DataTable Get_DataTable_oDoct_VisitSymptomDetail(XmlDocument doc)
        {
            StringBuilder strSQL = new StringBuilder();
            List<SqlParameter> pars = new List<SqlParameter>();
            strSQL.Append(" select VisitNo,PatientID,SerialNo,SymptomID,SymptomName,SymptomDesc,Dept,deptname,");
            strSQL.Append(" Operator,name,OperDate ");
            strSQL.Append(" from oDoct_VisitSymptom ");
            // Department and operator names are left-joined on code plus hospital, so an unmatched
            // code leaves deptname or name empty instead of dropping the symptom row.
            strSQL.Append(" left join G_B_Dept on oDoct_VisitSymptom.dept=G_B_Dept.deptId ");
            strSQL.Append(" and oDoct_VisitSymptom.Hospitalid=G_B_Dept.Hospitalid ");
            strSQL.Append(" left join G_B_Worker on oDoct_VisitSymptom.Operator=G_B_Worker.workerId ");
            strSQL.Append(" and  oDoct_VisitSymptom.Hospitalid=G_B_Worker.Hospitalid ");
            strSQL.Append(string.Format(" where {0}", WhereVal(doc, "root/where", pars)));
            strSQL.Append(string.Format(" order by {0} ", OrderVal(doc)));
            return DAL.CBase.myDataTable(strSQL.ToString(), pars.ToArray());
        }

        /// <summary>
        /// Writes one VisitSymptom element per row. OperDate is written with plain ToString, so its
        /// text depends on the column type and the server culture.
        /// </summary>
        public string GetVisitSymptomXml(DataTable dt)
        {
            DataRow row;
            StringBuilder sbInnerXml = new StringBuilder();
            sbInnerXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                row = dt.Rows[i];
                sbInnerXml.Append("<VisitSymptom><visitNo>" + row["VisitNo"] + "</visitNo>"
                + "<PatientID>" + row["PatientID"] + "</PatientID>"
                + "<SerialNo>" + row["SerialNo"] + "</SerialNo>"
                + "<SymptomID>" + row["SymptomID"] + "</SymptomID>"
                + "<SymptomName>" + SecurityElement.Escape(row["SymptomName"].ToString()) + "</SymptomName>"
                + "<SymptomDesc>" + SecurityElement.Escape(row["SymptomDesc"].ToString()) + "</SymptomDesc>"
                + "<Dept>" + row["Dept"] + "</Dept>"
                + "<deptname>" + SecurityElement.Escape(row["deptname"].ToString()) + "</deptname>"
                + "<Operator>" + row["Operator"] + "</Operator>"
                + "<Name>" + SecurityElement.Escape(row["Name"].ToString()) + "</Name>"
                + "<OperDate>" + row["OperDate"] + "</OperDate>"
                + "</VisitSymptom>"
                    );
            }
            sbInnerXml.Append("</root>");
            return sbInnerXml.ToString();
        }
        #endregion

        /// <summary>
        /// 获取 xml值
        /// </summary>
        public static string NodeVal(System.Xml.XmlDocument doc, string childNode)
        {
            // childNode is an XPath path. A missing node yields an empty string instead of null,
            // and WhereVal and the orderfield check in OrderVal both reject an empty string.
            System.Xml.XmlNode node = doc.SelectSingleNode(childNode);
            if (node == null)
            {
                return "";
            }
            else
            {
                return node.InnerText.ToString().Trim();
            }
        }

        //条件：列 运算符 值，以 and 连接；值为 '字符串' 或数
        static readonly Regex WhereTerm = new Regex(@"\G([A-Za-z_][\w.]*)\s*(=|<>|!=|>=|<=|>|<|like)\s*(?:N?'((?:[^']|'')*)'|(-?\d+(?:\.\d+)?))(\s+and\s+|\s*$)", RegexOptions.IgnoreCase);

        /// <summary>
        /// 获取 xml 中的查询条件：列名照写（只许列名），各值作参数加入 pars；不合此式时报错
        /// </summary>
        public static string WhereVal(System.Xml.XmlDocument doc, string childNode, List<SqlParameter> pars)
        {
            // \G anchors each match where the previous one ended, starting at index 0, so terms
            // must follow one another with no gaps. Each term is a column name (letters, digits,
            // underscores, dots), an operator, and either a quoted string using '' for an embedded
            // quote or a signed decimal, followed by ' and ' or the end of the text.
            string where = NodeVal(doc, childNode);
            StringBuilder sql = new StringBuilder();
            int end = 0;
            foreach (Match m in WhereTerm.Matches(where))
            {
                // The name comes from the list's current size, so several calls sharing one list
                // get distinct names.
                string name = "@w" + pars.Count;
                // Group 3 is the quoted text, which still succeeds for '', with '' unescaped to '.
                // Otherwise group 4 is parsed as a decimal with the invariant culture. For
                // example, VisitNo='A1' and Amount>2.5 on an empty list gives "VisitNo = @w0 and
                // Amount > @w1", where @w0 is A1 and @w1 is 2.5.
                pars.Add(new SqlParameter(name, m.Groups[3].Success ? (object)m.Groups[3].Value.Replace("''", "'") : decimal.Parse(m.Groups[4].Value, System.Globalization.CultureInfo.InvariantCulture)));
                sql.Append((sql.Length == 0 ? "" : " and ") + m.Groups[1].Value + " " + m.Groups[2].Value + " " + name);
                // end records how far the contiguous matching reached.
                end = m.Index + m.Length;
            }
            // Throws when nothing matched, which includes an empty or missing element. It also
            // throws when text is left after the last match, such as an unsupported operator or an
            // unquoted word used as a value.
            if (sql.Length == 0 || end != where.Length)
                throw new Exception("查询条件格式错误：" + where);
            return sql.ToString();
        }

        /// <summary>
        /// 获取 xml 中的排序：orderfield 只许列名（可逗号分隔），ordertype 只许 asc、desc 或空；否则报错
        /// </summary>
        public static string OrderVal(System.Xml.XmlDocument doc)
        {
            string field = NodeVal(doc, "root/orderfield"), type = NodeVal(doc, "root/ordertype");
            // The field pattern needs at least one name, so a missing orderfield throws; the type
            // may be empty. For example, "VisitNo, OrderNo" with "desc" returns "VisitNo, OrderNo
            // desc", and SQL applies desc only to the last column.
            if (!Regex.IsMatch(field, @"^[A-Za-z_][\w.]*(\s*,\s*[A-Za-z_][\w.]*)*$") || !Regex.IsMatch(type, "^(asc|desc|)$", RegexOptions.IgnoreCase))
                throw new Exception("排序格式错误：" + field + " " + type);
            return field + " " + type;
        }

        /// <summary>
        /// 就诊病人确认处方
        /// </summary>
        /// <param name="xml">xml</param>
        /// <returns>xml</returns>
        [WebMethod]
        public System.Xml.XmlDocument GetPat_oDoct_Order_returnXmlInfo(string xml)
        {
            // Expects root/where and root/orderfield in the request XML.
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(xml);
            System.Data.DataTable dt = Get_DataTable_oDoct_Order_Detail(doc);
            string ordersxml = GetoDoct_OrderXml(dt);
            System.Xml.XmlDocument XmlDoc = new System.Xml.XmlDocument();
            XmlDoc.LoadXml(ordersxml.Replace("\r", "").Replace("\n", ""));
            return XmlDoc;
        }

        /// <summary>
        ///  就诊病人确认处方
        /// </summary>
        /// <param name="doc">xml</param>
        public DataTable Get_DataTable_oDoct_Order_Detail(System.Xml.XmlDocument doc)
        {
            StringBuilder strSQL = new StringBuilder();
            List<SqlParameter> pars = new List<SqlParameter>();

            // OrderNewFlag is the OrderFlag of a same-visit order whose ReRecipeNo equals this
            // RecipeNo. AmountPrice is "amount,price,spec,unit" taken from this order's first fee
            // detail row of price class A, B or C by OrderItemNo, or ",,," when there is none.
            // DrugForm is looked up only when OrderClass is below 'D', and it prefers a non-empty
            // DispenseClass over FormName.
            strSQL.Append(" select VisitNo,PatientID,RecipeNo,OrderNo,OrderSubNo,OrderClass,case OrderClass when OrderClass then (select top 1 ClassName from G_B_Clinic_Class where ClassCode= OrderClass) end as 'ClassName',OrderCode,OrderText,cast(Dosage as real) as 'Dosage',DosageUnit,Administration,Duration,DurationUnit,Frequecy,FreqCounter,FreqInterval,FreqIntervalUnit,FreqDesc,Dept,Doctor,OrderResult,Memo,OrderFlag,case OrderFlag when '1' then '新开' when '3' then '执行' when '5' then '作废' when '6' then '作废' end as 'OrderFlagName',BillFlag,case BillFlag when '1' then '正常计费' when '5' then '自带药' when '6' then '不计费' when '9' then '手工计费' end as 'BillName',ReOrderNo,(select top 1 OrderFlag from oDoct_Order o where o.VisitNo=oDoct_Order.VisitNo and o.ReRecipeNo=oDoct_Order.RecipeNo and o.HospitalID=oDoct_Order.HospitalID ) as 'OrderNewFlag',oDoct_Order.InsurRecipeFlag,'FeeType'=(select top 1 FeeType from regist_visit where oDoct_Order.VisitNo=VisitNo and oDoct_Order.HospitalID=HospitalID),'AmountPrice' = isnull((select top 1 convert(varchar,oDoct_Fee_Detail.Amount)+','+convert(varchar,oDoct_Fee_Detail.Price)+','+oDoct_Fee_Detail.PriceSpec+','+oDoct_Fee_Detail.Unit   from oDoct_Fee_Detail where oDoct_Fee_Detail.VisitNo= oDoct_Order.VisitNo and oDoct_Fee_Detail.OrderNo= oDoct_Order.OrderNo and oDoct_Fee_Detail.OrderSubNo= oDoct_Order.OrderSubNo and oDoct_Fee_Detail.HospitalID= oDoct_Order.HospitalID and oDoct_Fee_Detail.PriceClass in ('A','B','C') order by oDoct_Fee_Detail.OrderItemNo asc ),',,,'),case when OrderClass<'D' then isnull((select (select case when len(ISNULL(DispenseClass,''))=0 then FormName else DispenseClass end from Drug_Form where FormCode =Drug_Master_Info.DrugForm and HospitalID =Drug_Master_Info.HospitalID) from Drug_Master_Info  where DrugCode=oDoct_Order.OrderCode and HospitalID = oDoct_Order.HospitalID),'') else '' end as 'DrugForm'  from oDoct_Order ");
        
            
            strSQL.Append(string.Format(" where {0}", WhereVal(doc, "root/where", pars)));
            strSQL.Append(string.Format(" order by {0} ", OrderVal(doc)));
            return DAL.CBase.myDataTable(strSQL.ToString(), pars.ToArray());
        }

        /// <summary>
        /// 获取处方xml
        /// </summary>
        public string GetoDoct_OrderXml(DataTable dt)
        {
            // Writes one PatOrderDetail element per row, escaping the text columns and AmountPrice
            // while writing codes and flags as they stand.
            DataRow row;
            StringBuilder sbInnerXml = new StringBuilder();
            sbInnerXml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><root>");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                row = dt.Rows[i];
                sbInnerXml.Append("<PatOrderDetail><VisitNo>" + row["VisitNo"] + "</VisitNo>" +
                   "<PatientID>" + row["PatientID"] + "</PatientID>" +
                   "<RecipeNo>" + row["RecipeNo"] + "</RecipeNo>" +
                   "<OrderNo>" + row["OrderNo"] + "</OrderNo>" +
                   "<OrderSubNo>" + row["OrderSubNo"] + "</OrderSubNo>" +
                   "<OrderClass>" + row["OrderClass"] + "</OrderClass>" +
                   "<ClassName>" + SecurityElement.Escape(row["ClassName"].ToString()) + "</ClassName>" +
                   "<OrderCode>" + row["OrderCode"] + "</OrderCode>" +
                   "<OrderText>" + SecurityElement.Escape(row["OrderText"].ToString()) + "</OrderText>" +
                   "<Dosage>" + row["Dosage"] + "</Dosage>" +
                   "<DosageUnit>" + SecurityElement.Escape(row["DosageUnit"].ToString()) + "</DosageUnit>" +
                   "11111 <Administration>" + SecurityElement.Escape(row["Administration"].ToString()) + "</Administration>" +
                   "<Duration>" + row["Duration"] + "</Duration>" +
                   "<DurationUnit>" + SecurityElement.Escape(row["DurationUnit"].ToString()) + "</DurationUnit>" +
                   "<Frequecy>" + row["Frequecy"] + "</Frequecy>" +
                   "<FreqCounter>" + row["FreqCounter"] + "</FreqCounter>" +
                   "<FreqInterval>" + row["FreqInterval"] + "</FreqInterval>" +
                   "<FreqIntervalUnit>" + row["FreqIntervalUnit"] + "</FreqIntervalUnit>" +
                   "<FreqDesc>" + SecurityElement.Escape(row["FreqDesc"].ToString()) + "</FreqDesc>" +
                   "<Dept>" + row["Dept"] + "</Dept>" +
                   "<Doctor>" + row["Doctor"] + "</Doctor>" +
                   "<OrderResult>" + SecurityElement.Escape(row["OrderResult"].ToString()) + "</OrderResult>" +
                   "<Memo>" + SecurityElement.Escape(row["Memo"].ToString()) + "</Memo>" +
                   "<OrderFlag>" + row["OrderFlag"] + "</OrderFlag>" +
                   "<OrderFlagName>" + row["OrderFlagName"] + "</OrderFlagName>" +
                   "111 <BillFlag>" + row["BillFlag"] + "</BillFlag>" +
                   "<ReOrderNo>" + row["ReOrderNo"] + "</ReOrderNo>" +
                   "<OrderNewFlag>" + row["OrderNewFlag"] + "</OrderNewFlag>" +
                   "<InsurRecipeFlag>" + row["InsurRecipeFlag"] + "</InsurRecipeFlag>" +
                   "<FeeType>" + row["FeeType"] + "</FeeType>" +
                   "<AmountPrice>" + SecurityElement.Escape(row["AmountPrice"].ToString()) + "</AmountPrice>" +
                   "<DrugForm>" + SecurityElement.Escape(row["DrugForm"].ToString()) + "</DrugForm></PatOrderDetail>");
            }
            sbInnerXml.Append("</root>");
            return sbInnerXml.ToString();
        }

        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }
    }
}
