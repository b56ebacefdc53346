<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_hosApplication" EnableEventValidation="false" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>申请入院</title>
    <script type="text/javascript">
        // 选中籍贯：记下地区编码（btnSave_Click 读 hidNativeCode）
        function NativeSelected(s, e) { document.getElementById('hidNativeCode').value = e.get_value(); }
        function $v(id) { return document.getElementById(id); }
        function BindWard() {
            var w = $v('ddlWardCode'), t = Web.oDOCT.oDoct_hosApplication.GetWard_DeptID($v('ddlDept').value, $v('hidHospitalID').value).value;
            if (!t) return;
            w.options.length = 0;
            for (var i = 0; i < t.Rows.length; i++) w.options.add(new Option(t.Rows[i].DeptName, t.Rows[i].DeptID));
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <table>
            <tr>
                <td><asp:Label ID="Label1" runat="server" Text="姓名" /></td>
                <td><asp:TextBox ID="txtName" runat="server" ReadOnly="true" /><asp:Label ID="Label20" runat="server" Text="*" /></td>
                <td><asp:Label ID="Label2" runat="server" Text="出生日期" /></td>
                <td><asp:TextBox ID="txtBirthday" runat="server" /><asp:Label ID="Label21" runat="server" Text="*" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label3" runat="server" Text="国籍" /></td>
                <td><asp:DropDownList ID="ddlCountry" runat="server" /></td>
                <td><asp:Label ID="Label4" runat="server" Text="籍贯" /></td>
                <td><asp:TextBox ID="txtNative" runat="server" /><asp:Label ID="Label43" runat="server" Text="" />
                    <cc1:AutoCompleteExtender ID="acName_Native" runat="server" TargetControlID="txtNative" ServicePath="oDoct_AutoComplete.asmx" ServiceMethod="GetArea" MinimumPrefixLength="1" OnClientItemSelected="NativeSelected" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label5" runat="server" Text="民族" /></td>
                <td><asp:DropDownList ID="ddlNation" runat="server" /></td>
                <td><asp:Label ID="Label6" runat="server" Text="婚姻" /></td>
                <td><asp:DropDownList ID="ddlMarriage" runat="server">
                    <asp:ListItem Value="未婚">未婚</asp:ListItem>
                    <asp:ListItem Value="已婚">已婚</asp:ListItem>
                    <asp:ListItem Value="离婚">离婚</asp:ListItem>
                    <asp:ListItem Value="丧偶">丧偶</asp:ListItem>
                    <asp:ListItem Value="其他">其他</asp:ListItem>
                </asp:DropDownList></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label7" runat="server" Text="身份证号" /></td>
                <td><asp:TextBox ID="txtCertificateNo" runat="server" /></td>
                <td><asp:Label ID="Label8" runat="server" Text="职业" /></td>
                <td><asp:DropDownList ID="ddlOccupation" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label9" runat="server" Text="血型" /></td>
                <td><asp:DropDownList ID="ddlBloodType" runat="server">
                    <asp:ListItem Value="A">A</asp:ListItem>
                    <asp:ListItem Value="B">B</asp:ListItem>
                    <asp:ListItem Value="AB">AB</asp:ListItem>
                    <asp:ListItem Value="O">O</asp:ListItem>
                    <asp:ListItem Value="未知">未知</asp:ListItem>
                </asp:DropDownList></td>
                <td><asp:Label ID="Label10" runat="server" Text="地址" /></td>
                <td><asp:TextBox ID="txtAddress" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label11" runat="server" Text="邮编" /></td>
                <td><asp:TextBox ID="txtZipCode" runat="server" /></td>
                <td><asp:Label ID="Label12" runat="server" Text="EMail" /></td>
                <td><asp:TextBox ID="txtEMail" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label13" runat="server" Text="手机" /></td>
                <td><asp:TextBox ID="txtMobilePhone" runat="server" /></td>
                <td><asp:Label ID="Label14" runat="server" Text="联系人" /></td>
                <td><asp:TextBox ID="txtLinkman" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label15" runat="server" Text="联系人电话" /></td>
                <td><asp:TextBox ID="txtLMPhone" runat="server" /></td>
                <td><asp:Label ID="Label19" runat="server" Text="申请科室" /></td>
                <td><asp:DropDownList ID="ddlDept" runat="server" onchange="BindWard()" /><asp:Label ID="Label27" runat="server" Text="*" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label17" runat="server" Text="病区" /></td>
                <td><asp:DropDownList ID="ddlWardCode" runat="server" />
                    <input id="btnWardNullBed" runat="server" type="button" value="空床" onclick="window.open('oDoct_HosApplyNullBedSel.aspx?WardCode=' + $v('ddlWardCode').value)" />
                    <input id="btnWardWaitBed" runat="server" type="button" value="待床" onclick="window.open('oDoct_HosApplyBedSel.aspx?WardCode=' + $v('ddlWardCode').value)" /></td>
                <td><asp:Label ID="Label18" runat="server" Text="病情" /></td>
                <td><asp:DropDownList ID="ddlPatientCondition" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label16" runat="server" Text="门诊诊断" /></td>
                <td><asp:TextBox ID="txtClinicDiagDesc" runat="server" /></td>
                <td><asp:Label ID="Label25" runat="server" Text="申请医生" /></td>
                <td><asp:TextBox ID="txtApplyDoctor" runat="server" ReadOnly="true" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label26" runat="server" Text="申请日期" /></td>
                <td><asp:TextBox ID="txtOperateDate" runat="server" ReadOnly="true" /></td>
                <td><asp:Label ID="Label22" runat="server" Text="担保人" /></td>
                <td><asp:TextBox ID="txtGuarantor" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="Label23" runat="server" Text="担保单位" /></td>
                <td><asp:TextBox ID="txtGuarantorOrg" runat="server" /></td>
                <td><asp:Label ID="Label24" runat="server" Text="担保人电话" /></td>
                <td><asp:TextBox ID="txtGuarantorPhone" runat="server" /></td>
            </tr>
        </table>
        <asp:RadioButton ID="rbtnAppyl" runat="server" GroupName="ApplyType" Text="申请入院" />
        <asp:RadioButton ID="rbtnInHos" runat="server" GroupName="ApplyType" Text="申请入院并且入院" />
        <asp:Button ID="btnSave" runat="server" Text="保存" OnClick="btnSave_Click" />
        <asp:Button ID="btnDelete" runat="server" Text="删除申请" OnClick="btnDelete_Click" />
        <asp:Label ID="lb_Mess" runat="server" />
        <asp:Label ID="lblMsg" runat="server" />
        <asp:HiddenField ID="hidHospitalID" runat="server" />
        <asp:HiddenField ID="hidPatientID" runat="server" />
        <asp:HiddenField ID="hidName" runat="server" />
        <asp:HiddenField ID="hidSex" runat="server" />
        <asp:HiddenField ID="hidDept" runat="server" />
        <asp:HiddenField ID="hidFeeType" runat="server" />
        <asp:HiddenField ID="hidDiagCode" runat="server" />
        <asp:HiddenField ID="hidAddressCode" runat="server" />
        <asp:HiddenField ID="hidNativeCode" runat="server" />
        <asp:HiddenField ID="hidHospitalAreaCode" runat="server" />
        <asp:HiddenField ID="hidHospitalAreaName" runat="server" />
        <asp:HiddenField ID="hidenName" runat="server" />
        <asp:HiddenField ID="hidOutpNo" runat="server" />
        <asp:HiddenField ID="hidInpNo" runat="server" />
        <asp:HiddenField ID="Hid_BirthDay" runat="server" />
    </form>
</body>
</html>
