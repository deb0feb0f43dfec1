<%@ Page Title="Monitor" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Monitor.aspx.cs" Inherits="PelviNix.Monitor" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="UPDATEPANEL1" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:DropDownList ID="ddlFilterUserTree" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFilterUserTree_SelectedIndexChanged">
                <asp:ListItem Value="0">Groups and users</asp:ListItem>
                <asp:ListItem Value="1">Groups</asp:ListItem>
                <asp:ListItem Value="2">Users</asp:ListItem>
            </asp:DropDownList>
            <asp:DropDownList ID="ddlFilterUserTree1" runat="server">
                <asp:ListItem Value="0">By name</asp:ListItem>
                <asp:ListItem Value="1">By extension</asp:ListItem>
            </asp:DropDownList>
            <asp:TreeView ID="UsersTree" runat="server" ShowCheckBoxes="All" />
        </ContentTemplate>
    </asp:UpdatePanel>
</asp:Content>
