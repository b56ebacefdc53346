<%@ WebHandler Language="C#" Class="Web.oDOCT.oDoct_ConsulOperate1" %>
