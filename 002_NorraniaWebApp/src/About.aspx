<%@ Page Title="À propos" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="About.aspx.cs" Inherits="Norrania.WebApp.About" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>À propos</h2>
    <p>Norrania synchronise vos dossiers locaux avec des conteneurs Azure.</p>
</asp:Content>
