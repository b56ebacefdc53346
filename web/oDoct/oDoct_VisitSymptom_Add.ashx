<%@ WebHandler Language="C#" Class="oDOCT.oDoct_VisitSymptom_Add" %>
