<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_HosApplyNullBedSel" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>病区空床</title>
</head>
<body>
    <form id="form1" runat="server">
        <yyc:SmartGridView ID="gvInfo" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="15" OnPageIndexChanging="gvInfo_PageIndexChanging">
            <Columns>
                <asp:BoundField DataField="WardCode" HeaderText="病区编号" />
                <asp:BoundField DataField="WardName" HeaderText="病区" />
                <asp:BoundField DataField="BedTotal" HeaderText="床位数" />
                <asp:BoundField DataField="NullBed" HeaderText="空床数" />
            </Columns>
        </yyc:SmartGridView>
    </form>
</body>
</html>
