<%@ Page Title="Projet" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Detail.aspx.cs" Inherits="Norrania.WebApp.Projects.Detail" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Projet</h2>
    <p>Nom : <asp:TextBox ID="txtNom" runat="server" ReadOnly="true" /></p>
    <p>Compte Azure : <asp:TextBox ID="txtCompteAzure" runat="server" ReadOnly="true" /></p>
    <p>Clé : <asp:TextBox ID="txtCle" runat="server" ReadOnly="true" /></p>
    <p>Conteneur : <asp:TextBox ID="txtContainer" runat="server" ReadOnly="true" /></p>
</asp:Content>
