<%@ WebHandler Language="C#" Class="oDOCT.oDoct_Defind_Time" %>
