<%@ Application Codebehind="Global.asax.cs" Inherits="Norrania.WebApp.Global" Language="C#" %>
