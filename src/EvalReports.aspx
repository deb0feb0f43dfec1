<%@ Page Title="Evaluation reports" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="EvalReports.aspx.cs" Inherits="PelviNix.EvalReports" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:HiddenField ID="selectedForm" runat="server" Value="0" />
    <asp:HiddenField ID="EvaluationType" runat="server" />
    <asp:HiddenField ID="txtQAForm" runat="server" />
    <asp:HiddenField ID="OptionString" runat="server" />
    <asp:UpdatePanel ID="upd1" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:TreeView ID="UsersTree" runat="server" ShowCheckBoxes="All" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:DropDownList ID="ReportType" runat="server">
        <asp:ListItem Value="1">Table</asp:ListItem>
        <asp:ListItem Value="2">Bar chart</asp:ListItem>
        <asp:ListItem Value="3">Stacked chart</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="ReportBy" runat="server">
        <asp:ListItem Value="1">By agent</asp:ListItem>
        <asp:ListItem Value="2">By group</asp:ListItem>
        <asp:ListItem Value="3">By scorer</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="ShortDateSelect" runat="server">
        <asp:ListItem Value="0">Custom</asp:ListItem>
        <asp:ListItem Value="1">Today</asp:ListItem>
        <asp:ListItem Value="2">Yesterday</asp:ListItem>
        <asp:ListItem Value="3">This week</asp:ListItem>
        <asp:ListItem Value="4">This month</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="txtDateStart" runat="server" />
    <asp:TextBox ID="txtDateEnd" runat="server" />
    <asp:TextBox ID="MinScore" runat="server" />
    <asp:TextBox ID="MaxScore" runat="server" />
    <asp:Button ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
    <div id="IDDivMsg" runat="server" visible="false">No record found.</div>
    <asp:Label ID="lblInfo" runat="server" />
    <div id="divExcel" runat="server">
        <rsweb:ReportViewer ID="IDGridReportViewer" runat="server" />
    </div>
</asp:Content>
