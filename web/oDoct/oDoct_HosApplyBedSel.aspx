<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_HosApplyBedSel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>入院床位申请</title>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnPageIndexChanging="gvInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="ApplyNo" HeaderText="申请号" />
                <asp:BoundField DataField="PatientID" HeaderText="病人ID" />
                <asp:BoundField DataField="Name" HeaderText="姓名" />
                <asp:BoundField DataField="Sex" HeaderText="性别" />
                <asp:BoundField DataField="Birthday" HeaderText="出生日期" />
                <asp:BoundField DataField="FeeType" HeaderText="费别" />
                <asp:BoundField DataField="ClinicDiagDesc" HeaderText="门诊诊断" />
                <asp:BoundField DataField="IllnessState" HeaderText="病情" />
                <asp:BoundField DataField="ApplyDeptName" HeaderText="申请科室" />
                <asp:BoundField DataField="WardName" HeaderText="病区" />
                <asp:BoundField DataField="ApplyDoctorName" HeaderText="申请医生" />
                <asp:BoundField DataField="OperateDate" HeaderText="申请时间" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
