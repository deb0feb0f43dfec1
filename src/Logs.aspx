<%@ Page Title="Logs" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Logs.aspx.cs" Inherits="PelviNix.Logs" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblError" runat="server" />
    <asp:GridView ID="grvLogFiles" runat="server" AutoGenerateColumns="false" ShowHeaderWhenEmpty="true"
        OnRowEditing="grvLogFiles_RowEditing" OnRowCommand="grvLogFiles_RowCommand">
        <Columns>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:CheckBox ID="chkSelectAll" runat="server" Text="Select all" AutoPostBack="true" OnCheckedChanged="chkSelectAll_CheckedChanged" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:CheckBox ID="CheckBox1" runat="server" />
                    <asp:LinkButton ID="lnkDownLoadFile" runat="server" CommandName="Edit" Text='<%# Eval("FileNames") %>' />
                </ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField>
                <HeaderTemplate>
                    <asp:LinkButton ID="lnkDeleteAll" runat="server" CommandName="LogDeleteAll" Text="Delete all" />
                </HeaderTemplate>
                <ItemTemplate>
                    <asp:LinkButton ID="lnkDelete" runat="server" CommandName="LogDelete" CommandArgument='<%# Eval("FileNames") %>' Text="Delete" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <div id="dvLog" runat="server"></div>
</asp:Content>
