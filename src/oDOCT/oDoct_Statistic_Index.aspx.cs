/*
 * Shows per-doctor workload statistics for a date range, either as a sortable, paged grid or as an
 * RDLC report. The statistics and print buttons both call getdata, which binds the grid through
 * Bind and loads the same query into the report viewer. Each button then chooses which of the two
 * is visible. Sort column and direction live in ViewState, and every sort or page change reruns
 * getdata. RowCreated rebuilds the grid header into two rows, and RowDataBound makes numeric cells
 * open detail pages with the same filters.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using BLL.oDoct;
using DAL;
using Microsoft.Reporting.WebForms;
using BLL.Admin;
namespace Web.oDOCT
{
    public partial class oDoct_Statistic_Index : System.Web.UI.Page
    {
        /// <summary>
        /// Read from session on every request and used to find the hospital's report template
        /// folder.
        /// </summary>
        private string strHospitalID = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            HisControl.HisLogin.ChkSession("");
            HisControl.HisLogin.SetHeaderNoCache();
            strHospitalID = Session["HospitalID"].ToString();
            TitleTool1.Add("工作统计", "alert('这是统计医生工作量页面！');");
            strHospitalID = Session["HospitalID"].ToString();
            if (!IsPostBack)
            {
                // Gives the first day of the current month. On the 17th, Day − 1 = 16 days are
                // subtracted, giving the 1st.
                txtGHStartTime.Text = (DateTime.Today.AddDays(-(DateTime.Now.Day - 1))).ToString("yyyy-MM-dd");
                txtGHStopTime.Text = DateTime.Now.ToString("yyyy-MM-dd");
                // The report stays hidden until the print button is used.
                rept_Doct.Visible = false;
            }
        }

        protected void getdata()
        {
            string StartTime = txtGHStartTime.Text;
            string StopTime = txtGHStopTime.Text;
            string isused = "";
            // The checkbox picks the status code sent to the query, "9" when checked and "6"
            // otherwise. RowDataBound repeats the same choice in its links.
            if (ckb_isused.Checked == true)
            {
                isused = "9";
            }
            else
            {
                isused = "6";
            }
            // The grid is bound first. The statistics are then queried a second time to feed the
            // report.
            Bind(StartTime, StopTime, isused);
            //doct打印统计设置
            string reportFolder = BLL.Admin.Print_Model.get_ReportPath(strHospitalID);
            // The template file name is fixed, and only its folder depends on the hospital.
            rept_Doct.LocalReport.ReportPath = Server.MapPath(reportFolder + "/Template_DoctVisitNum.rdlc");
            DataTable rec = oDoct_Statistic.get_statistic_dt(StartTime, StopTime, isused, Session["HospitalID"].ToString());
            // With no rows, the report's data sources and display are left as they were.
            if (rec.Rows.Count != 0)
            {
                //实例化DataSource
                //方法调用，设置数据源
                ReportDataSource datasource = new ReportDataSource("接诊病人工作量表", rec);
                // Clearing first keeps repeated queries from stacking data sources. The name given
                // to ReportDataSource must match the dataset name in the RDLC template.
                this.rept_Doct.LocalReport.DataSources.Clear();
                this.rept_Doct.LocalReport.DataSources.Add(datasource);
                //调用方法显示报表
                this.rept_Doct.LocalReport.Refresh();
            }
        }

        protected void lbtn_Reset_Click(object sender, EventArgs e)
        {
            // ToShortDateString follows the current culture, so the reset text may not match the
            // yyyy-MM-dd format set on first load.
            txtGHStartTime.Text = DateTime.Today.AddDays(-(DateTime.Now.Day - 1)).ToShortDateString();
            txtGHStopTime.Text = DateTime.Now.ToShortDateString();
            sgv1.Visible = false;
            rept_Doct.Visible = false;
        }

        /// <summary>
        /// Shows the grid and hides the report.
        /// </summary>
        protected void lbtn_Stat_Click(object sender, EventArgs e)
        {
            getdata();
            sgv1.Visible = true;
            rept_Doct.Visible = false;
        }

        /// <summary>
        /// Applies any saved sort to the table's DefaultView. Binding a DataTable goes through its
        /// DefaultView, so the grid rows come out in that order.
        /// </summary>
        protected void Bind(string start_time, string stop_time, string is_used)
        {
            DataTable dt = null;
            dt = oDoct_Statistic.get_statistic_dt(start_time, stop_time, is_used, Session["HospitalID"].ToString());
            DataView dv = dt.DefaultView;
            if (this.ViewState["SortExpression"] != null)
            {
                dv.Sort = this.ViewState["SortExpression"].ToString() + " " + this.ViewState["SortDirection"].ToString();
            }
            // The table is kept in ViewState and used as the grid's data source.
            this.ViewState["dt"] = dt;
            sgv1.DataSource = this.ViewState["dt"];
            sgv1.DataBind();
        }
        protected void lbtn_Picture_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Runs the same query as the statistics button but shows the report instead of the grid.
        /// </summary>
        protected void lbtn_Print_Click(object sender, EventArgs e)
        {
            getdata();
            sgv1.Visible = false;
            rept_Doct.Visible = true;
        }
        /// <summary>
        /// Replaces the default header with 18 hand-built cells. The top row has a blank cell plus
        /// groups spanning 5, 4 and 4 columns, totalling 14, which matches the 14 titles in the
        /// second row.
        /// </summary>
        protected void sgv1_RowCreated(object sender, GridViewRowEventArgs e)
        {
            switch (e.Row.RowType)
            {
                case DataControlRowType.Header:
                    {
                        TableCellCollection cells = e.Row.Cells;
                        cells.Clear();
                        //第一列为空的
                        cells.Add(new TableHeaderCell());
                        cells[0].Attributes.Add("rowspan", "1");
                        cells[0].Text = "";
                        cells[0].Style.Add("border-width", "1px");
                        cells[0].Style.Add("border-color", "White"); 
                        
                        cells.Add(new TableHeaderCell());
                        cells[1].Attributes.Add("colspan", "5");
                        cells[1].Attributes.Add("height", "24px");
                        cells[1].Text = "接诊";
                        cells[1].Style.Add("border-width", "1px");
                        cells[1].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[2].Attributes.Add("colspan", "4");
                        cells[2].Attributes.Add("height", "24px");
                        cells[2].Text = "会诊";
                        cells[2].Style.Add("border-width", "1px");
                        cells[2].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[3].Attributes.Add("colspan", "4");
                        cells[3].Attributes.Add("height", "24px");
                        // The second header row is started by writing raw closing and opening tags
                        // into this cell's text. This relies on TableCell.Text being rendered
                        // without HTML encoding.
                        cells[3].Text = "合计</th></tr><tr>";
                        cells[3].Style.Add("border-width", "1px");
                        cells[3].Style.Add("border-color", "White"); 
                        //第二行
                        cells.Add(new TableHeaderCell());
                        // Cells 4 to 17 render after the injected row break, so they form the
                        // second header row.
                        cells[4].Text = "医生";
                        cells[4].Attributes.Add("nowrap", "nowrap");
                        cells[4].Style.Add("border-width", "1px");
                        cells[4].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[5].Text = "人数";
                        cells[5].Attributes.Add("nowrap", "nowrap");
                        cells[5].Style.Add("border-width", "1px");
                        cells[5].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[6].Text = "医嘱数";
                        cells[6].Attributes.Add("nowrap", "nowrap");
                        cells[6].Style.Add("border-width", "1px");
                        cells[6].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[7].Text = "费用";
                        cells[7].Attributes.Add("nowrap", "nowrap");
                        cells[7].Style.Add("border-width", "1px");
                        cells[7].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[8].Text = "应收费用";
                        cells[8].Attributes.Add("nowrap", "nowrap");
                        cells[8].Style.Add("border-width", "1px");
                        cells[8].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[9].Text = "会诊申请人数";
                        cells[9].Attributes.Add("nowrap", "nowrap");
                        cells[9].Style.Add("border-width", "1px");
                        cells[9].Style.Add("border-color", "White");
                        cells.Add(new TableHeaderCell());
                        cells[10].Text = "人数";
                        cells[10].Attributes.Add("nowrap", "nowrap");
                        cells[10].Style.Add("border-width", "1px");
                        cells[10].Style.Add("border-color", "White");

                        cells.Add(new TableHeaderCell());
                        cells[11].Text = "医嘱数";
                        cells[11].Attributes.Add("nowrap", "nowrap");
                        cells[11].Style.Add("border-width", "1px");
                        cells[11].Style.Add("border-color", "White");

                        cells.Add(new TableHeaderCell());
                        cells[12].Text = "费用";
                        cells[12].Attributes.Add("nowrap", "nowrap");
                        cells[12].Style.Add("border-width", "1px");
                        cells[12].Style.Add("border-color", "White");

                        cells.Add(new TableHeaderCell());
                        cells[13].Text = "应收费用";
                        cells[13].Attributes.Add("nowrap", "nowrap");
                        cells[13].Style.Add("border-width", "1px");
                        cells[13].Style.Add("border-color", "White");

                        cells.Add(new TableHeaderCell());
                        cells[14].Text = "合计人数";
                        cells[14].Attributes.Add("nowrap", "nowrap");
                        cells[14].Style.Add("border-width", "1px");
                        cells[14].Style.Add("border-color", "White");
                        cells.Add(new TableHeaderCell());
                        cells[15].Text = "医嘱数";
                        cells[15].Attributes.Add("nowrap", "nowrap");
                        cells[15].Style.Add("border-width", "1px");
                        cells[15].Style.Add("border-color", "White"); 

                        cells.Add(new TableHeaderCell());
                        cells[16].Text = "费用";
                        cells[16].Attributes.Add("nowrap", "nowrap");
                        cells[16].Style.Add("border-width", "1px");
                        cells[16].Style.Add("border-color", "White");

                        cells.Add(new TableHeaderCell());
                        cells[17].Text = "应收费用";
                        cells[17].Attributes.Add("nowrap", "nowrap");
                        cells[17].Style.Add("border-width", "1px");
                        cells[17].Style.Add("border-color", "White");

                    }
                    break;
            }
        }

        protected void sgv1_RowCommand(object sender, GridViewCommandEventArgs e)
        {

        }

        /// <summary>
        /// One direction is shared by all columns. The first sort is asc and every later click
        /// flips it, so clicking a new column after an asc sort gives desc.
        /// </summary>
        protected void sgv1_Sorting(object sender, GridViewSortEventArgs e)
        {
            this.ViewState["SortExpression"] = e.SortExpression;
            if (this.ViewState["SortDirection"] == null)
            {
                this.ViewState["SortDirection"] = "asc";
            }
            else 
            {
                if (this.ViewState["SortDirection"].ToString().Equals("asc"))
                {
                    this.ViewState["SortDirection"] = "desc";
                }
                else
                {
                    this.ViewState["SortDirection"] = "asc";
                }
            }
            getdata();
        }

        /// <summary>
        /// The new page index is set before getdata so the rebind shows that page.
        /// </summary>
        protected void sgv1_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            sgv1.PageIndex = e.NewPageIndex;
            getdata();
        }

        protected void sgv1_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                //末列医生编号不显示（表头为14列），只用于打开明细
                e.Row.Cells[14].Visible = false;
                //各项数字打开该医生的明细页：统计的日期范围、就诊状态（同 getdata）
                string query = ".aspx?start_date=" + HttpUtility.UrlEncode(txtGHStartTime.Text) + "&stop_date=" + HttpUtility.UrlEncode(txtGHStopTime.Text)
                    + "&isused=" + (ckb_isused.Checked ? "9" : "6") + "&Doctor=" + HttpUtility.UrlEncode(((DataRowView)e.Row.DataItem)["WorkerID"].ToString());
                // Indexed by cell position. Empty entries give no link, so cells 4 and 0 never
                // open a page, and cells beyond index 8 stay plain.
                string[] pages = { "", "oDoct_jz_rs", "oDoct_jz_yz", "oDoct_jz_fy", "", "oDoct_jz_fzsq", "oDoct_fz_rs", "oDoct_fz_yz", "oDoct_fz_fy" };
                for (int i = 1; i < pages.Length; i++)
                {
                    if (pages[i] != "")
                    {
                        // The query text begins with ".aspx?", so page name plus query forms the
                        // detail URL, opened in a new window.
                        e.Row.Cells[i].Attributes.Add("onclick", "window.open('" + pages[i] + query + "')");
                        e.Row.Cells[i].Style.Value = "cursor:pointer";
                    }
                }
            }
        }
    }
}
