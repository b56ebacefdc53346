<%@ WebHandler Language="C#" Class="oDOCT.oDoct_Order_Add" %>
