<%@ Page Title="Search" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Search.aspx.cs" Inherits="PelviNix.Search" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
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
    <asp:TextBox ID="txtDateStart" runat="server" />
    <asp:TextBox ID="txtTimeStart" runat="server" Text="00:00:00" />
    <asp:TextBox ID="txtDateEnd" runat="server" />
    <asp:TextBox ID="txtTimeEnd" runat="server" Text="23:59:59" />
    <asp:DropDownList ID="IDDurationLimit" runat="server">
        <asp:ListItem Value="0">All</asp:ListItem>
        <asp:ListItem Value="1">Less than 4 sec</asp:ListItem>
        <asp:ListItem Value="2">4 to 14 sec</asp:ListItem>
        <asp:ListItem Value="3">15 to 59 sec</asp:ListItem>
        <asp:ListItem Value="4">1 to 2 min</asp:ListItem>
        <asp:ListItem Value="5">2 to 5 min</asp:ListItem>
        <asp:ListItem Value="6">5 to 10 min</asp:ListItem>
        <asp:ListItem Value="7">10 to 30 min</asp:ListItem>
        <asp:ListItem Value="8">Longer than 30 min</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="txtDurationStart" runat="server" Text="00:00:00" />
    <asp:TextBox ID="txtDurationEnd" runat="server" Text="00:00:00" />
    <asp:TextBox ID="txtFieldsText" runat="server" />
    <asp:DropDownList ID="ddlFields" runat="server">
        <asp:ListItem Value="ANI">Caller</asp:ListItem>
        <asp:ListItem Value="CalledID">Called</asp:ListItem>
        <asp:ListItem Value="CustName">Customer name</asp:ListItem>
        <asp:ListItem Value="CALL_COMMENT">Comment</asp:ListItem>
        <asp:ListItem Value="Tag">Tag</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="DROPDOWNLISTRating" runat="server">
        <asp:ListItem Value="0">Any rating</asp:ListItem>
        <asp:ListItem Value="1">1 star</asp:ListItem>
        <asp:ListItem Value="2">2 stars</asp:ListItem>
        <asp:ListItem Value="3">3 stars</asp:ListItem>
        <asp:ListItem Value="4">4 stars</asp:ListItem>
        <asp:ListItem Value="5">5 stars</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="CallAnswered" runat="server">
        <asp:ListItem Value="0">Answered or not</asp:ListItem>
        <asp:ListItem Value="1">Answered</asp:ListItem>
        <asp:ListItem Value="2">Not answered</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="CallDirection" runat="server">
        <asp:ListItem Value="0">Both directions</asp:ListItem>
        <asp:ListItem Value="1">Incoming</asp:ListItem>
        <asp:ListItem Value="2">Outgoing</asp:ListItem>
    </asp:DropDownList>
    <asp:CheckBoxList ID="cblstBoxes" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="Critical">Critical</asp:ListItem>
        <asp:ListItem Value="BookMark">Bookmark</asp:ListItem>
        <asp:ListItem Value="StarMark">Star</asp:ListItem>
        <asp:ListItem Value="LOD">LOD</asp:ListItem>
    </asp:CheckBoxList>
    <asp:HiddenField ID="txtRowCount" runat="server" />
</asp:Content>
