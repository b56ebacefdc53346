<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_ReferralRegistration" %>
<%@ Register Src="~/UserCtrl/TitleTool.ascx" TagName="TitleTool" TagPrefix="uc1" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>转诊登记</title>
    <script type="text/javascript">
        // 选中诊断：诊断编码填入 txt_DiagCode（btnConfrim_Click 读之）
        function DiagSelected(s, e) { document.getElementById('txt_DiagCode').value = e.get_value(); }
        function $v(id) { return document.getElementById(id); }
        function ajax(r) { if (r.error) { alert(r.error.Message); return null; } return r.value; }
        // 逗号分隔的值依次填入各控件（空 id 跳过），最后一个控件取余下的部分
        function fill(ids, s) {
            var v = s.split(',');
            for (var i = 0; i < ids.length; i++) if (ids[i]) $v(ids[i]).value = i == ids.length - 1 ? v.slice(i).join(',') : v[i];
        }
        // 修改转诊（hid_VisitNo 有值）：载入其转诊记录与挂号记录
        window.addEventListener('load', function () {
            var v = $v('hid_VisitNo').value, o, r, s;
            if (!v) return;
            o = Web.oDOCT.oDoct_ReferralRegistration;
            // 没有转诊记录时（答出错）不填
            if (!(r = o.Get_oDoct_Transfer(v)).error)
                fill(['txt_TransferHospital', 'txt_TransferDoctor', 'txt_TransferDate', 'txt_TransferAim', 'txt_DiagDesc', 'txt_DiagCode', 'txt_ReceiveHospital', '', 'txt_ReceiveDate', 'txt_ReceiveDoctor'], r.value);
            if ((s = ajax(o.Get_regist_visit(v))) != null)
                fill(['txt_PatientRegistID', 'txt_PatientID', 'drop_FeeType', 'txt_Name', 'drop_Sex', 'txt_Age', 'txt_Birthday', 'drop_Nation', 'txt_Address'], s);
        });
        // 确定前：病人已就诊（挂号状态大于 2，同转诊列表不许删除的规则）则不保存
        function Check() {
            var v = $v('hid_VisitNo').value, s;
            $v('hid_flag').value = 'true';
            if (!v) return true;
            if ((s = ajax(Web.oDOCT.oDoct_ReferralRegistration.Get_RegistStatus(v))) == null) return false;
            if (parseInt(s, 10) > 2) { $v('hid_flag').value = 'false'; alert('该病人已就诊，不能修改转诊登记！'); return false; }
            return true;
        }
        // 输入病人ID：带出民族与住址
        function PatInfo() {
            var id = $v('txt_PatientID').value.trim(), s;
            if (id && (s = ajax(Web.oDOCT.oDoct_ReferralRegistration.Get_Pat_Info(id))) != null) fill(['drop_Nation', 'txt_Address'], s);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc1:TitleTool ID="TitleTool1" runat="server" />
        <asp:HiddenField ID="HiddenField1" runat="server" />
        <asp:HiddenField ID="hid_VisitDate" runat="server" />
        <asp:HiddenField ID="hid_TimeSlice" runat="server" />
        <asp:HiddenField ID="hid_VisitNo" runat="server" />
        <asp:HiddenField ID="hid_OperDate" runat="server" />
        <asp:HiddenField ID="hid_flag" runat="server" />
        <asp:HiddenField ID="hid_BackToRegist" runat="server" />
        <asp:HiddenField ID="hid_HospitalName" runat="server" />
        <table>
            <tr><td id="td_BackToRegist" runat="server" colspan="4"></td></tr>
            <tr><td>转出医院：</td><td><asp:TextBox ID="txt_TransferHospital" runat="server" /></td>
                <td>转出医生：</td><td><asp:TextBox ID="txt_TransferDoctor" runat="server" /></td></tr>
            <tr><td>转出日期：</td><td><asp:TextBox ID="txt_TransferDate" runat="server" /></td>
                <td>转诊目的：</td><td><asp:TextBox ID="txt_TransferAim" runat="server" /></td></tr>
            <tr><td>诊断：</td><td><asp:TextBox ID="txt_DiagDesc" runat="server" /><cc1:AutoCompleteExtender ID="acName" runat="server" TargetControlID="txt_DiagDesc" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetDiagnosis" MinimumPrefixLength="1" OnClientItemSelected="DiagSelected" /></td>
                <td>诊断编码：</td><td><asp:TextBox ID="txt_DiagCode" runat="server" /></td></tr>
            <tr><td>接收医院：</td><td><asp:TextBox ID="txt_ReceiveHospital" runat="server" /></td>
                <td>接收医生：</td><td><asp:TextBox ID="txt_ReceiveDoctor" runat="server" /></td></tr>
            <tr><td>接收日期：</td><td><asp:TextBox ID="txt_ReceiveDate" runat="server" /></td>
                <td>号别：</td><td><asp:TextBox ID="txt_PatientRegistID" runat="server" /><cc1:AutoCompleteExtender ID="acPatientRegistID" runat="server" TargetControlID="txt_PatientRegistID" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetRegistID" MinimumPrefixLength="1" /></td></tr>
            <tr><td>科室：</td><td><asp:TextBox ID="txt_RegistDeptID" runat="server" /></td>
                <td>病人ID：</td><td><asp:TextBox ID="txt_PatientID" runat="server" onchange="PatInfo()" /><cc1:AutoCompleteExtender ID="acPatientID" runat="server" TargetControlID="txt_PatientID" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetPatient" MinimumPrefixLength="1" /></td></tr>
            <tr><td>费别：</td><td><asp:DropDownList ID="drop_FeeType" runat="server" /></td>
                <td>姓名：</td><td><asp:TextBox ID="txt_Name" runat="server" /></td></tr>
            <tr><td>性别：</td><td><asp:DropDownList ID="drop_Sex" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Text="男" /><asp:ListItem Text="女" /></asp:DropDownList></td>
                <td>年龄：</td><td><asp:TextBox ID="txt_Age" runat="server" /><asp:DropDownList ID="drop_AgeUnit" runat="server"><asp:ListItem Text="岁" /><asp:ListItem Text="月" /><asp:ListItem Text="天" /></asp:DropDownList></td></tr>
            <tr><td>出生日期：</td><td><asp:TextBox ID="txt_Birthday" runat="server" /></td>
                <td>民族：</td><td><asp:DropDownList ID="drop_Nation" runat="server" /></td></tr>
            <tr><td>住址：</td><td colspan="3"><asp:TextBox ID="txt_Address" runat="server" /></td></tr>
        </table>
        <asp:Label ID="lb_mx" runat="server" />
        <asp:Button ID="btnConfrim" runat="server" Text="确定" OnClick="btnConfrim_Click" OnClientClick="return Check();" />
        <asp:Button ID="btnCancel" runat="server" Text="重置" OnClick="btnCancel_Click" />
    </form>
</body>
</html>
