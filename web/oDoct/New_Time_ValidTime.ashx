<%@ WebHandler Language="C#" Class="oDOCT.New_Time_ValidTime" %>
