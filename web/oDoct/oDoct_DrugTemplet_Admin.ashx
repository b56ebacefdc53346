<%@ WebHandler Language="C#" Class="Web.oDOCT.oDoct_DrugTemplet_Admin" %>
