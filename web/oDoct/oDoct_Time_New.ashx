<%@ WebHandler Language="C#" Class="oDOCT.oDoct_Time" %>
