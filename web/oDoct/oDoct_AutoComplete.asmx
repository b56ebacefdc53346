<%@ WebService Language="C#" Class="Web.oDOCT.oDoct_AutoComplete" %>
