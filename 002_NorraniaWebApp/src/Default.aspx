<%@ Page Title="Accueil" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="Norrania.WebApp._Default" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Norrania</h2>
    <asp:LoginView ID="HeadLoginView" runat="server" EnableViewState="false">
        <AnonymousTemplate>
            <p>Connectez-vous pour voir vos projets.</p>
        </AnonymousTemplate>
        <LoggedInTemplate>
            <p>Vos projets sont dans la liste des projets.</p>
        </LoggedInTemplate>
    </asp:LoginView>
</asp:Content>
