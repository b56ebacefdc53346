<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_Apply" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>检查检验手术申请</title>
    <script type="text/javascript">
        function $v(id) { return document.getElementById(id); }
        // 行按钮：删除或撤销该行的申请（申请号在第一列），成功后重新列出；手术申请的住院ID门诊为 0
        function Apply(b, method, what) {
            var no = b.closest('tr').cells[0].innerText.trim(), h = $v('hid_HospitalID').value, o = Web.oDOCT.oDoct_Apply;
            if (!confirm('确定' + what + '申请 ' + no + '？')) return;
            var r = method == 'DeleteOperation' ? o.DeleteOperation($v('hid_PatientID').value, '0', $v('hid_VisitNo').value, no, h) : o[method](no, h, $v('hidsParameter').value);
            if (r.error) { alert(r.error.Message); return; }
            if (!r.value) { alert('申请 ' + no + ' 不能' + what + '！'); return; }
            location.href = location.href;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:CheckBox ID="cb_Lis" runat="server" Text="检验申请" Checked="true" />
        <yyc:SmartGridView ID="gvLisInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" OnPageIndexChanging="gvLisInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="LisNo" HeaderText="检验单号" />
                <asp:BoundField DataField="LisItem" HeaderText="检验项目" />
                <asp:BoundField DataField="Specimen" HeaderText="标本" />
                <asp:BoundField DataField="ReqDate" HeaderText="申请时间" />
                <asp:BoundField DataField="ReqDoctorName" HeaderText="申请医生" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
                <asp:BoundField DataField="ResultFlagName" HeaderText="状态" />
                <asp:BoundField DataField="BillFlagName" HeaderText="缴费" />
                <asp:TemplateField><ItemTemplate><input type="button" value="删除" onclick="Apply(this, 'DelLisInfo', '删除')" /><input type="button" value="撤销" onclick="Apply(this, 'CancelLAB', '撤销')" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
        <asp:CheckBox ID="cb_Exam" runat="server" Text="检查申请" Checked="true" />
        <yyc:SmartGridView ID="gvExamInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" OnPageIndexChanging="gvExamInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ExamNo" HeaderText="检查单号" />
                <asp:BoundField DataField="ExamClass" HeaderText="检查类别" />
                <asp:BoundField DataField="ExamItem" HeaderText="检查项目" />
                <asp:BoundField DataField="ExamPart" HeaderText="检查部位" />
                <asp:BoundField DataField="ReqDate" HeaderText="申请时间" />
                <asp:BoundField DataField="ReqDoctorName" HeaderText="申请医生" />
                <asp:BoundField DataField="PerformDeptName" HeaderText="执行科室" />
                <asp:BoundField DataField="ResultFlagName" HeaderText="状态" />
                <asp:BoundField DataField="BillFlagName" HeaderText="缴费" />
                <asp:TemplateField><ItemTemplate><input type="button" value="删除" onclick="Apply(this, 'DelExamInfo', '删除')" /><input type="button" value="撤销" onclick="Apply(this, 'CancelExam', '撤销')" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
        <asp:CheckBox ID="cb_Surgry" runat="server" Text="手术申请" Checked="true" />
        <yyc:SmartGridView ID="gvSurgryInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10" OnPageIndexChanging="gvSurgryInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ApplyID" HeaderText="申请号" />
                <asp:BoundField DataField="OperationName" HeaderText="手术名称" />
                <asp:BoundField DataField="OperationScale" HeaderText="手术等级" />
                <asp:BoundField DataField="Anaesthesia" HeaderText="麻醉方式" />
                <asp:BoundField DataField="ReqDate" HeaderText="申请时间" />
                <asp:BoundField DataField="ScheduledDate" HeaderText="拟手术时间" />
                <asp:BoundField DataField="ReqDoctorName" HeaderText="申请医生" />
                <asp:BoundField DataField="ApplyStatusName" HeaderText="状态" />
                <asp:TemplateField><ItemTemplate><input type="button" value="删除" onclick="Apply(this, 'DeleteOperation', '删除')" /></ItemTemplate></asp:TemplateField>
            </Columns>
        </yyc:SmartGridView>
        <asp:HiddenField ID="hid_HospitalID" runat="server" />
        <asp:HiddenField ID="hid_PatientID" runat="server" />
        <asp:HiddenField ID="hid_VisitNo" runat="server" />
        <asp:HiddenField ID="hidsParameter" runat="server" />
    </form>
</body>
</html>
