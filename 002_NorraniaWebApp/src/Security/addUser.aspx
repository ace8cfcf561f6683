<%@ Page Title="Ajouter un utilisateur" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="addUser.aspx.cs" Inherits="Norrania.WebApp.Security.addUser" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Ajouter un utilisateur</h2>
    <asp:CreateUserWizard ID="createUser" runat="server" LoginCreatedUser="false" OnCreatedUser="createUser_CreatedUser" />
</asp:Content>
