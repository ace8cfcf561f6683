<%@ Page Title="Projets" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Lists.aspx.cs" Inherits="Norrania.WebApp.Projects.Lists" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Projets</h2>
    <asp:GridView ID="gv" runat="server" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField DataField="FriendlyName" HeaderText="Nom" />
            <asp:BoundField DataField="AccountName" HeaderText="Compte Azure" />
            <asp:BoundField DataField="ContainerName" HeaderText="Conteneur" />
            <asp:HyperLinkField DataNavigateUrlFields="Id" DataNavigateUrlFormatString="Detail.aspx?id={0}" Text="Détail" />
        </Columns>
    </asp:GridView>
</asp:Content>
