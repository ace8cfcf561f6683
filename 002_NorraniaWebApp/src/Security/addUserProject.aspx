<%@ Page Title="Utilisateurs des projets" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="addUserProject.aspx.cs" Inherits="Norrania.WebApp.Security.addUserProject" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Utilisateurs des projets</h2>
    <asp:DropDownList ID="cbUsers" runat="server" AutoPostBack="true" DataTextField="UserName" DataValueField="ProviderUserKey" OnSelectedIndexChanged="cbUsers_SelectedIndexChanged" />
    <asp:GridView ID="gv" runat="server" AutoGenerateColumns="false" DataKeyNames="ProjectId">
        <Columns>
            <asp:TemplateField HeaderText="Projet">
                <ItemTemplate>
                    <asp:CheckBox ID="CheckBox1" runat="server" Checked='<%# Eval("IsSelected") %>' AutoPostBack="true" OnCheckedChanged="CheckBox1_CheckedChanged" />
                    <asp:Label ID="lblProjectName" runat="server" Text='<%# Eval("FriendlyName") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Label ID="lblInfos" runat="server" />
</asp:Content>
