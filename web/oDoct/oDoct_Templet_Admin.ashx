<%@ WebHandler Language="C#" Class="Web.oDOCT.oDoct_Templet_Admin" %>
