<%@ Application Codebehind="Global.asax.cs" Inherits="TimesheetAppForm.MvcApplication" Language="C#" %>
