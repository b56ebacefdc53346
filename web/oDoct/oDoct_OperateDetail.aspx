<%@ Page Language="C#" AutoEventWireup="true" Inherits="Web.oDOCT.oDoct_OperateDetail" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>医生工作区</title>
    <script type="text/javascript">
        // 本次就诊（工作站接诊时以查询串传入：VisitNo, PatientID, FeeType, Name, Sex, Birthday, Nation, RegistID, EntranceFlag）
        var visit = {};
        location.search.substring(1).split("&").forEach(function (kv) {
            var i = kv.indexOf("=");
            if (i > 0) visit[kv.substring(0, i)] = decodeURIComponent(kv.substring(i + 1).replace(/\+/g, " "));
        });
        // 就诊的各页及其代码所读的查询串
        var pages = {
            Diag: ["oDoct_Diag_InIclinic.aspx", "VisitNo"],
            OrderAdd: ["oDoct_Order_Add.aspx", "VisitNo"],
            OrderDetail: ["oDoct_Order_Detail.aspx", "VisitNo"],
            Fee: ["oDoct_Fee_Child.aspx", "VisitNo"],
            Symptom: ["oDoct_VisitSymptom.aspx", "VisitNo,PatientID"],
            ExtenData: ["oDoct_VisitExtenData.aspx", "VisitNo,PatientID"],
            Apply: ["oDoct_Apply.aspx", "VisitNo,PatientID"],
            Consul: ["oDoct_ConsulApplication.aspx", "VisitNo,PatientID"],
            ConsulOperate: ["oDoct_ConsulOperate.aspx", "VisitNo"],
            HosApply: ["oDoct_hosApplication.aspx", "VisitNo,PatientID,Name,Sex,FeeType,Birthday,Nation"],
            FeeAffirm: ["oDoct_Fee_Affirm.aspx?ModuleFlag=0", "VisitNo,PatientID"],
            PrePayDeduct: ["oDoct_PrePay_Deduct.aspx", ""]
        };
        // 在工作框架中打开就诊的一页
        function OpenPage(name) {
            var url = pages[name][0], keys = pages[name][1].split(",");
            for (var i = 0; i < keys.length; i++)
                if (keys[i] != "") url += (url.indexOf("?") < 0 ? "?" : "&") + keys[i] + "=" + encodeURIComponent(visit[keys[i]] || "");
            document.getElementById("ifrWork").src = url;
            return false;
        }
        window.addEventListener("load", function () {
            document.getElementById("sp_Patient").innerHTML = (visit.Name || "") + " " + (visit.Sex || "") + " 病人ID：" + (visit.PatientID || "") + " 就诊号：" + (visit.VisitNo || "");
            OpenPage("Diag");
        });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hidXMLEMR" runat="server" />
        <asp:HiddenField ID="hidWordMR" runat="server" />
        <span id="sp_Patient"></span>
        <div id="divMenu">
            <a href="#" id="a_Diag" onclick="return OpenPage('Diag')">诊断</a>
            <a href="#" id="a_OrderAdd" onclick="return OpenPage('OrderAdd')">开医嘱</a>
            <a href="#" id="a_OrderDetail" onclick="return OpenPage('OrderDetail')">医嘱明细</a>
            <a href="#" id="a_Fee" onclick="return OpenPage('Fee')">费用</a>
            <a href="#" id="a_Symptom" onclick="return OpenPage('Symptom')">主诉</a>
            <a href="#" id="a_ExtenData" onclick="return OpenPage('ExtenData')">发热记录</a>
            <a href="#" id="a_Apply" onclick="return OpenPage('Apply')">检查检验申请</a>
            <a href="#" id="a_Consul" onclick="return OpenPage('Consul')">会诊申请</a>
            <a href="#" id="a_ConsulOperate" onclick="return OpenPage('ConsulOperate')">会诊回复</a>
            <a href="#" id="a_HosApply" onclick="return OpenPage('HosApply')">入院申请</a>
            <a href="#" id="a_FeeAffirm" onclick="return OpenPage('FeeAffirm')">预交金扣款</a>
            <a href="#" id="a_PrePayDeduct" onclick="return OpenPage('PrePayDeduct')">扣款作废</a>
        </div>
        <iframe id="ifrWork" name="ifrWork" width="100%" height="600"></iframe>
    </form>
</body>
</html>
