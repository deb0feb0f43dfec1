<%@ Page Title="Evalcompleted" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Evalcompleted.aspx.cs" Inherits="PelviNix.Evalcompleted" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <a href="Evaluation.aspx">Pending</a> <a href="Evalcompleted.aspx">Completed</a> <a href="CampaignList.aspx">QA forms</a>
    <asp:UpdatePanel ID="upd1" runat="server" UpdateMode="Conditional">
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
    <asp:DropDownList ID="ShortDateSelect" runat="server">
        <asp:ListItem Value="0">Custom</asp:ListItem>
        <asp:ListItem Value="1">Today</asp:ListItem>
        <asp:ListItem Value="2">Yesterday</asp:ListItem>
        <asp:ListItem Value="3">This week</asp:ListItem>
        <asp:ListItem Value="4">This month</asp:ListItem>
    </asp:DropDownList>
    <asp:HiddenField ID="txtRowCount" runat="server" />
    <asp:HiddenField ID="ttHiddenUIDX" runat="server" />
</asp:Content>
