<%@ WebHandler Language="C#" Class="Web.oDOCT.oDoct_ClinicTemplet_Admin" %>
