<%@ WebHandler Language="C#" Class="Web.oDOCT.oDoct_VisitExtenData_Add" %>
