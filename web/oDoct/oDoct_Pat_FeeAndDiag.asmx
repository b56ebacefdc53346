<%@ WebService Language="C#" Class="Web.oDOCT.oDoct_Pat_FeeAndDiag" %>
