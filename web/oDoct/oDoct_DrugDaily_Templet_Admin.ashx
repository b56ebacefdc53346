<%@ WebHandler Language="C#" Class="Web.oDOCT.oDcot_DrugDaily_Templet_Admin" %>
