/*
 * Lists referral records that have been received for the session hospital and lets a user sort,
 * page and delete them. Data comes either from a query string stored in the session under "sql" or
 * from a default query built here. Every bind appends the current sort column and direction from
 * view state. Deleting removes the matching rows from both the referral and visit tables, and rows
 * whose visit status is above 2 lose their delete button.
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
using HisControl;
using AjaxPro;

namespace Web.oDOCT
{
    public class oDoct_ReferRegist_List : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lab_Msg;
        protected YYControls.SmartGridView sgv1;

        //*============Page规则定义==============*/
        public string strTableName = "oDoct_Transfer";
        /// <summary>
        /// Set from the session on each load and again by the Ajax helpers.
        /// </summary>
        public string strHospitalID = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            #region AJAX 方法注册、Session读取、PostBack处理和绑定数据

            // Registration lets client script call the methods marked AjaxMethod.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(oDoct_ReferRegist_List));
            strHospitalID = Session["HospitalID"].ToString().Trim();
            
            #endregion

            if (!IsPostBack)
            {
                // A stored query takes precedence over the default one; the same choice is
                // repeated after delete, sort and paging.
                if (Session["sql"] != null)
                {
                    GridBind();
                }
                else
                {
                    GridBindStart();
                }
            }
        }

        public string Get_SQL(ArrayList al)
        {
            // Left joins keep referrals whose worker, department or visit row is missing, showing
            // null names for them.
            string[] tables ={ "oDoct_Transfer a left join G_B_worker b on b.hospitalID=a.hospitalID and b.workerID=a.RegistDoctor left join G_B_Dept c on a.HospitalID=c.HospitalID and a.RegistDept=c.DeptID left join regist_visit d on a.HospitalID=d.HospitalID and a.VisitNo=d.VisitNo" };

            // ReceiveFlag 1 and 0 are turned into display text in SQL; other values give null.
            string[] fields ={ "a.VisitNo","TransferHospital","TransferDoctor","TransferAim","TransferDate","DiagDesc","RegistDept","ReceiveHospital","RegistDoctor","ReceiveDate","case ReceiveFlag when 1 then '已接收' when 0 then '未接收'end  as  ReceiveFlag","b.name as doctor","c.DeptName as DeptName","d.PatientName as PatientName" };
            return BLL.DBSelect.GetSqlByCondition(tables, fields, al);
        }

        /// <summary>
        /// 进入界面显示数据
        /// </summary>
        public void GridBindStart()
        {
            ArrayList al = new ArrayList();
            al.Add("a.HospitalID='" + strHospitalID + "'");
            al.Add("a.ReceiveFlag=1");
            string strSQL = Get_SQL(al);
            // The sort column defaults to VisitNo; the direction is empty until the first sort,
            // which leaves the database's default order.
            strSQL += "order by " + (ViewState["SortExpression"] ?? "VisitNo") + " " + ViewState["SortDirection"];
            DataTable dt = DAL.CBase.myDataTable(strSQL);
            sgv1.DataSource = dt;
            sgv1.DataBind();
        }
        /// <summary>
        /// 单击查询按钮后显示数据
        /// </summary>
        public void GridBind()
        {
            if (Session["sql"] != null)
            {
                string strSQL = Session["sql"].ToString();
                // Uses the same ORDER BY suffix as GridBindStart, appended to the stored query.
                strSQL += "order by " + (ViewState["SortExpression"] ?? "VisitNo") + " " + ViewState["SortDirection"];
                DataTable dt = DAL.CBase.myDataTable(strSQL);
                sgv1.DataSource = dt;
                sgv1.DataBind();
            }
        }

        /// <summary>
        /// 删除按钮
        /// </summary>
        protected void btnDel_Command(object sender, CommandEventArgs e)
        {
            // Example: with a page size of 10, command argument 23 gives row 3 on the current
            // page, whose third cell holds VisitNo.
            int clickrow = Convert.ToInt32(e.CommandArgument);
            int pagesize = sgv1.PageSize;
            int rowIndex = clickrow % pagesize;
            string VisitNo = sgv1.Rows[rowIndex].Cells[2].Text.Replace("&nbsp", "").Trim();

            string[] condition = { "VisitNo='" + VisitNo.Replace("'", "''") + "'", "HospitalID='" + strHospitalID + "'" };
            // The && stops after a failed first delete, so the visit rows are removed only if the
            // referral delete succeeds.
            if ((DAL.DataOper.DeleteTable(strTableName, condition) && DAL.DataOper.DeleteTable("regist_visit", condition)) == true)
            {
                this.lab_Msg.Text = "删除成功！";
            }
            else
                this.lab_Msg.Text = "删除失败！";
            // Rebinding after the delete refreshes the grid from the same query source.
            if (Session["sql"] != null)
            {
                GridBind();
            }
            else
            {
                GridBindStart();
            }
        }

        /// <summary>
        /// 排序
        /// </summary>
        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            // Only PatientName, VisitNo and TransferDate are accepted; any other expression falls
            // back to VisitNo before it is put into ORDER BY.
            ViewState["SortExpression"] = Array.IndexOf(new string[] { "PatientName", "VisitNo", "TransferDate" }, e.SortExpression) < 0 ? "VisitNo" : e.SortExpression;   //只认列表可排序的列
            if (ViewState["SortDirection"] == null)
            {
                // The first sort is descending, and later ones alternate regardless of column.
                ViewState["SortDirection"] = "desc";
            }
            else
            {
                if (ViewState["SortDirection"].ToString() == "asc")
                {
                    ViewState["SortDirection"] = "desc";
                }
                else
                {
                    ViewState["SortDirection"] = "asc";
                }
            }
            if (Session["sql"] != null)
            {
                GridBind();
            }
            else
            {
                GridBindStart();
            }
        }

        /// <summary>
        /// 页码改变
        /// </summary>
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new page index is set before rebinding because the grid is bound to a DataTable,
            // not to a data source control.
            this.sgv1.PageIndex = e.NewPageIndex;
            if (Session["sql"] != null)
            {
                GridBind();
            }
            else
            {
                GridBindStart();
            }
        }

        protected void sgv1_RowDataBound1(object sender, GridViewRowEventArgs e)
        {

                if (e.Row.RowType == DataControlRowType.DataRow)
                {
                    // Each data row costs one status query; a visit with no registration row
                    // returns "0" and keeps its delete button.
                    string VisitNo = e.Row.Cells[2].Text;
                    string s = Get_RegistStatus(VisitNo);
                    if (int.Parse(s) > 2)
                    {
                        ((ImageButton)e.Row.FindControl("btnDel")).Visible = false;
                    }
                }

        }


        /// <summary>
        /// Read-only session access lets this Ajax method use the Session for the hospital.
        /// </summary>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public DataTable Get_DataTable()
        {
            string sql = "Select od.VisitNo,TransferHospital,TransferDoctor,TransferAim,TransferDate,DiagDesc,RegistDept,ReceiveHospital,RegistDoctor,ReceiveDate,ReceiveFlag ,PatientName  from oDoct_Transfer od left join regist_visit re on od.HospitalID=re.HospitalID and od.VisitNo=re.VisitNo where od.HospitalID='" + Session["HospitalID"] + "' and ReceiveFlag='1' order by VisitNo";

            return DAL.CBase.myDataTable(sql);
        }

        [AjaxMethod(HttpSessionStateRequirement.Read)]
        public string Get_RegistStatus(string VisitNO)
        {
            strHospitalID = Session["HospitalID"].ToString();
            string sql = "select RegistStatus from regist_visit  where HospitalID='" + strHospitalID + "' and VisitNo='" + (VisitNO ?? "").Replace("'", "''") + "' ";
            DataTable RegistStatus_DataTable = DAL.CBase.myDataTable(sql);
            // Only the first row's status is returned.
            return RegistStatus_DataTable.Rows.Count == 0 ? "0" : RegistStatus_DataTable.Rows[0]["RegistStatus"].ToString();   //没有挂号记录的转诊可删除
        }

        public string Get_RegistDeptName(string RegistDept)
        {
            strHospitalID = Session["HospitalID"].ToString();
            string sql = "select DeptName from G_B_Dept where HospitalID='" + strHospitalID + "' and DeptID='" + (RegistDept ?? "").Replace("'", "''") + "'";
            DataTable Dept_DataTable = DAL.CBase.myDataTable(sql);
            // Returns the first matching department's name.
            return Dept_DataTable.Rows[0]["DeptName"].ToString();
        }
    }

}
