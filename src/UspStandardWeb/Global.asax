<%@ Application Codebehind="Global.asax.cs" Inherits="UspStandardWeb.Global" Language="C#" %>
