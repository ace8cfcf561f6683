<%@ Page Title="Se connecter" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Norrania.WebApp.Account.Login" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Se connecter</h2>
    <asp:Login ID="LoginUser" runat="server" EnableViewState="false" />
    <p><asp:HyperLink ID="RegisterHyperLink" runat="server" EnableViewState="false">S'inscrire</asp:HyperLink></p>
</asp:Content>
