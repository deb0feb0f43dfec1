<%@ Page Title="QA forms" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="CampaignList.aspx.cs" Inherits="PelviNix.CampaignList" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <a href="Campaign.aspx">New QA form</a>
    <asp:HiddenField ID="txtRowCount" runat="server" />
</asp:Content>
