<%@ Page Title="QA form" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Campaign.aspx.cs" Inherits="PelviNix.Campaign" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:DropDownList ID="ddlFilterUserTree" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFilterUserTree_SelectedIndexChanged">
        <asp:ListItem Value="0">Groups and users</asp:ListItem>
        <asp:ListItem Value="1">Groups</asp:ListItem>
        <asp:ListItem Value="2">Users</asp:ListItem>
    </asp:DropDownList>
    <table>
        <tr><td>Title</td><td><asp:TextBox ID="txtCompaign" runat="server" /></td></tr>
        <tr><td>Start date</td><td><asp:TextBox ID="txtDateStart" runat="server" /></td></tr>
        <tr><td>End date</td><td><asp:TextBox ID="txtDateEnd" runat="server" /></td></tr>
        <tr>
            <td><asp:Label ID="Label4" runat="server" Text="Options" /></td>
            <td>
                <asp:CheckBox ID="chkActiveAfterDate" runat="server" Text="Active after end date" />
                <asp:CheckBox ID="chkShared" runat="server" Text="Shared" />
            </td>
        </tr>
        <tr><td><asp:Label ID="Label9" runat="server" Text="Question" /></td><td><asp:TextBox ID="qeustionId" runat="server" /></td></tr>
    </table>
</asp:Content>
