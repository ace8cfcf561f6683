<%@ Page Title="Mot de passe changé" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ChangePasswordSuccess.aspx.cs" Inherits="Norrania.WebApp.Account.ChangePasswordSuccess" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Mot de passe changé</h2>
    <p>Votre mot de passe a été changé.</p>
</asp:Content>
