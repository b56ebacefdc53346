/*
 * Checks the apply page and its AjaxPro methods over HTTP, without a browser. Seed writes one lab,
 * one exam and one surgery request for a visit, and Site.Doctor supplies a logged-in client. Each
 * test calls the page or a server method, then counts rows with Count. The flags passed to Seed
 * put the requests into states that the delete and cancel rules accept or refuse. Every key comes
 * from Key(), so counts filtered by visit number see only the test's own rows.
 */
using System;
using System.Threading.Tasks;
using Xunit;

namespace oDoct.Tests
{
    /// <summary>
    /// 检查检验手术申请：一次就诊的三张申请列表，AjaxPro 删除与撤销
    /// </summary>
    public class ApplyTests
    {
        /// <summary>
        /// AjaxPro type name in "class,assembly" form. It is passed to s.Ajax together with the
        /// name of the page method to call.
        /// </summary>
        const string Type = "Web.oDOCT.oDoct_Apply,WebAdmin";

        /// <summary>
        /// The letter A plus 9 hex digits of a new GUID. This is the visit number, from which the
        /// patient, lab, exam and surgery keys are built by prefixing P, L, E and O.
        /// </summary>
        static string Key() => "A" + Guid.NewGuid().ToString("N")[..9];

        /// <summary>
        /// sql is a table name followed by its where clause. For example, "Lis_Apply where
        /// VisitNo='x'" becomes select count(*) from Lis_Apply where VisitNo='x'.
        /// </summary>
        static int Count(string sql) => Convert.ToInt32(Site.Sql("select count(*) from " + sql).Rows[0][0]);

        /// <summary>造就诊 v 的一条检验、一条检查申请（各带医嘱 1/2 及其费用）与一条手术申请</summary>
        static void Seed(string v, int result = 0, string bill = "0", string orderFlag = "1", int operStatus = 0)
        {
            // A composite format string filled by string.Format: {0} is the visit, {1} the order
            // number and {2} the order flag. Each use inserts one order with one fee of cost 10.
            string order = "insert into oDoct_Order (HospitalID,VisitNo,OrderNo,OrderSubNo,PatientID,OrderText,OrderFlag,OrderDate) values ('1','{0}',{1},1,'P{0}',N'申请医嘱','{2}',getdate()) "
                + "insert into oDoct_Fee_Detail (HospitalID,VisitNo,OrderNo,OrderSubNo,OrderItemNo,PatientID,PriceName,Cost) values ('1','{0}',{1},1,1,'P{0}',N'费用',10) ";
            // Order 1 belongs to the lab request and order 2 to the exam request. result and bill
            // go to both of those requests, orderFlag to both orders, and operStatus to the
            // surgery request only.
            Site.Sql(string.Format(order, v, 1, orderFlag) + string.Format(order, v, 2, orderFlag)
                + $"insert into Lis_Apply (HospitalID,LisNo,VisitNo,PatientID,AdmissionID,OrderNo,OrderSubNo,LisItem,Specimen,ReqDoctor,ReqDate,PerformDept,ResultFlag,BillFlag) values ('1','L{v}','{v}','P{v}',0,1,1,N'血常规{v}',N'血','1001',getdate(),'0101',{result},'{bill}') "
                + $"insert into Exam_Apply (HospitalID,ExamNo,VisitNo,PatientID,AdmissionID,OrderNo,OrderSubNo,RecipeNo,ExamClass,ExamItem,ExamPart,ReqDoctor,ReqDate,ResultFlag,BillFlag) values ('1','E{v}','{v}','P{v}',0,2,1,'R1',N'放射',N'胸片{v}',N'胸部','1001',getdate(),{result},'{bill}') "
                + $"insert into Operation_Apply (HospitalID,ApplyID,VisitNo,PatientID,AdmissionID,OperationName,ReqDoctor,ReqDate,ApplyStatus) values ('1','O{v}','{v}','P{v}',0,N'阑尾切除{v}','1001',getdate(),{operStatus})");
        }

        /// <summary>
        /// Seeds a second visit whose key must not appear, proving that the page lists only the
        /// requested visit.
        /// </summary>
        [Fact]
        public async Task PageListsTheLabExamAndSurgeryRequestsOfTheVisit()
        {
            var s = await Site.Doctor();
            string v = Key(), other = Key();
            Seed(v); Seed(other);
            var html = (await s.Get($"/oDoct/oDoct_Apply.aspx?VisitNo={v}&PatientID=P{v}")).Html;
            Assert.Contains("血常规" + v, html);
            Assert.Contains("胸片" + v, html);
            Assert.Contains("阑尾切除" + v, html);
            Assert.Contains("张医生", html);
            Assert.Contains("内科门诊", html);
            Assert.DoesNotContain(other, html);
            // The page renders the billing parameter into the hidden field hidsParameter; here it
            // is 0.
            Assert.Contains("name=\"hidsParameter\" value=\"0\"", html);
        }

        [Fact]
        public async Task DeletingLabAndExamRequestsRemovesThemWithTheirOrdersAndFees()
        {
            var s = await Site.Doctor();
            string v = Key();
            Seed(v);
            // The AjaxPro answer carries the method's boolean result in its value property. true
            // means the request was deleted.
            Assert.True((await s.Ajax(Type, "DelLisInfo", new { strLisNo = "L" + v, strHospitalID = "1", sParameter = "0" })).GetProperty("value").GetBoolean());
            Assert.True((await s.Ajax(Type, "DelExamInfo", new { strExamNo = "E" + v, strHospitalID = "1", sParameter = "0" })).GetProperty("value").GetBoolean());
            Assert.Equal(0, Count($"Lis_Apply where VisitNo='{v}'") + Count($"Exam_Apply where VisitNo='{v}'"));
            // Deleting the two requests also removes orders 1 and 2 and their fees, so both sums
            // are zero.
            Assert.Equal(0, Count($"oDoct_Order where VisitNo='{v}'") + Count($"oDoct_Fee_Detail where VisitNo='{v}'"));
            var html = (await s.Get($"/oDoct/oDoct_Apply.aspx?VisitNo={v}")).Html;
            Assert.DoesNotContain("血常规" + v, html);
            Assert.DoesNotContain("胸片" + v, html);
        }

        [Fact]
        public async Task CancellingLabAndExamRequestsMarksThemVoidByTheDoctor()
        {
            var s = await Site.Doctor();
            string v = Key();
            Seed(v, result: 1, bill: "1");
            Assert.True((await s.Ajax(Type, "CancelLAB", new { strLisNo = "L" + v, strHospitalID = "1", sParameter = "0" })).GetProperty("value").GetBoolean());
            Assert.True((await s.Ajax(Type, "CancelExam", new { strExamNo = "E" + v, strHospitalID = "1", sParameter = "0" })).GetProperty("value").GetBoolean());
            // Each cancelled request keeps its row, now with ResultFlag 9 and CancelDoctor 1001,
            // so the two counts add up to 2.
            Assert.Equal(2, Count($"Lis_Apply where VisitNo='{v}' and ResultFlag=9 and CancelDoctor='1001'") + Count($"Exam_Apply where VisitNo='{v}' and ResultFlag=9 and CancelDoctor='1001'"));
            // The page shows the void label once for each cancelled request.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches((await s.Get($"/oDoct/oDoct_Apply.aspx?VisitNo={v}")).Html, ">作废<").Count);
        }

        [Fact]
        public async Task DeletingASurgeryRequestRemovesIt()
        {
            var s = await Site.Doctor();
            string v = Key();
            Seed(v);
            var r = await s.Ajax(Type, "DeleteOperation", new { strPatientID = "P" + v, strAdmissionID = "0", strVisitNo = v, strApplyID = "O" + v, strHospitalID = "1" });
            Assert.True(r.GetProperty("value").GetBoolean());
            Assert.Equal(0, Count($"Operation_Apply where VisitNo='{v}'"));
        }

        /// <summary>未登录的调用删不了申请：医院取登录者的，不取所传的</summary>
        [Fact]
        public async Task DeletingWithoutALoginDeletesNothing()
        {
            // A new Site has not logged in. The answers of the calls are ignored, and only the
            // rows left behind are checked.
            var s = new Site();
            string v = Key();
            Seed(v);
            await s.Ajax(Type, "DelLisInfo", new { strLisNo = "L" + v, strHospitalID = "1", sParameter = "0" });
            await s.Ajax(Type, "DelExamInfo", new { strExamNo = "E" + v, strHospitalID = "1", sParameter = "0" });
            await s.Ajax(Type, "DeleteOperation", new { strPatientID = "P" + v, strAdmissionID = "0", strVisitNo = v, strApplyID = "O" + v, strHospitalID = "1" });
            Assert.Equal(3, Count($"Exam_Apply where VisitNo='{v}'") + Count($"Lis_Apply where VisitNo='{v}'") + Count($"Operation_Apply where VisitNo='{v}'"));
        }

        /// <summary>已执行、已缴费或医嘱已执行的申请不能删除；已安排的手术不能删除</summary>
        [Theory]
        [InlineData(1, "0", "1", 1)]
        [InlineData(0, "1", "1", 2)]
        [InlineData(0, "0", "3", 9)]
        public async Task DeletingIsRefusedOnceARequestIsUnderWay(int result, string bill, string orderFlag, int operStatus)
        {
            // Each case makes every delete return false. They cover lab and exam results of 1 with
            // surgery status 1, billed requests (bill '1') with surgery status 2, and orders with
            // flag 3 with surgery status 9.
            var s = await Site.Doctor();
            string v = Key();
            Seed(v, result, bill, orderFlag, operStatus);
            Assert.False((await s.Ajax(Type, "DelExamInfo", new { strExamNo = "E" + v, strHospitalID = "1", sParameter = "0" })).GetProperty("value").GetBoolean());
            Assert.False((await s.Ajax(Type, "DelLisInfo", new { strLisNo = "L" + v, strHospitalID = "1", sParameter = "0" })).GetProperty("value").GetBoolean());
            Assert.False((await s.Ajax(Type, "DeleteOperation", new { strPatientID = "P" + v, strAdmissionID = "0", strVisitNo = v, strApplyID = "O" + v, strHospitalID = "1" })).GetProperty("value").GetBoolean());
            Assert.Equal(3, Count($"Exam_Apply where VisitNo='{v}'") + Count($"Lis_Apply where VisitNo='{v}'") + Count($"Operation_Apply where VisitNo='{v}'"));
            // Both orders survive the refused deletes.
            Assert.Equal(2, Count($"oDoct_Order where VisitNo='{v}'"));
        }

        /// <summary>撤销：执行时计费（参数 1）只能撤销未执行的申请，申请时计费（0）可撤销未出报告的申请</summary>
        [Theory]
        [InlineData(0, "1", true)]
        [InlineData(1, "1", false)]
        [InlineData(1, "0", true)]
        [InlineData(2, "0", false)]
        [InlineData(9, "0", false)]
        public async Task CancellingFollowsTheExamBillingParameter(int result, string parameter, bool cancelled)
        {
            // Parameter "1" cancels only result 0 and refuses result 1. Parameter "0" cancels
            // result 1 and refuses results 2 and 9. Bill stays "0" and orderFlag stays "1", Seed's
            // defaults.
            var s = await Site.Doctor();
            string v = Key();
            Seed(v, result);
            // The lab request must follow the same rule as the exam request for the same result
            // and parameter.
            Assert.Equal(cancelled, (await s.Ajax(Type, "CancelExam", new { strExamNo = "E" + v, strHospitalID = "1", sParameter = parameter })).GetProperty("value").GetBoolean());
            Assert.Equal(cancelled, (await s.Ajax(Type, "CancelLAB", new { strLisNo = "L" + v, strHospitalID = "1", sParameter = parameter })).GetProperty("value").GetBoolean());
        }
    }
}
