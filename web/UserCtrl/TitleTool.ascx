<%@ Control Language="C#" AutoEventWireup="true" Inherits="Web.UserCtrl.TitleTool" %>
