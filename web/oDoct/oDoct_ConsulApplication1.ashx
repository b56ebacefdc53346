<%@ WebHandler Language="C#" Class="Web.oDOCT.oDoct_ConsulApplication1" %>
