<%@ WebHandler Language="C#" Class="Web.ClinicBase.ClinicBase_DiagMaintenance1" %>
