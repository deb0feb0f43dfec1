<%@ Page Title="Configurations" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Configurations.aspx.cs" Inherits="PelviNix.Configurations" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblError" runat="server" />
    <asp:Label ID="lblConfigurationError" runat="server" />
    <table>
        <tr>
            <td><asp:Label ID="LABEL1" runat="server" Text="Log level" AssociatedControlID="ddlDebugLog" /></td>
            <td>
                <asp:DropDownList ID="ddlDebugLog" runat="server">
                    <asp:ListItem Value="off">Off</asp:ListItem>
                    <asp:ListItem Value="info">Info</asp:ListItem>
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL2" runat="server" Text="Pages" AssociatedControlID="ddlpages" /></td>
            <td>
                <asp:DropDownList ID="ddlpages" runat="server">
                    <asp:ListItem>1</asp:ListItem>
                    <asp:ListItem>5</asp:ListItem>
                    <asp:ListItem>10</asp:ListItem>
                    <asp:ListItem>20</asp:ListItem>
                    <asp:ListItem>50</asp:ListItem>
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL3" runat="server" Text="Rows per page" AssociatedControlID="txtPageCount" /></td>
            <td><asp:TextBox ID="txtPageCount" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL4" runat="server" Text="Database server" AssociatedControlID="txtServerName" /></td>
            <td><asp:TextBox ID="txtServerName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL5" runat="server" Text="Database name" AssociatedControlID="txtDBName" /></td>
            <td><asp:TextBox ID="txtDBName" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL6" runat="server" Text="Database user" AssociatedControlID="txtDBUser" /></td>
            <td><asp:TextBox ID="txtDBUser" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL7" runat="server" Text="Database password" AssociatedControlID="txtDBPassword" /></td>
            <td><asp:TextBox ID="txtDBPassword" runat="server" TextMode="Password" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL8" runat="server" Text="Super admin user" AssociatedControlID="txtMasterDBUser" /></td>
            <td><asp:TextBox ID="txtMasterDBUser" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="LABEL9" runat="server" Text="Super admin password" AssociatedControlID="txtMasterDBPassword" /></td>
            <td><asp:TextBox ID="txtMasterDBPassword" runat="server" TextMode="Password" /></td>
        </tr>
    </table>
    <asp:Button ID="btnSubmit" runat="server" Text="Save" OnClick="btnSubmit_Click" />
</asp:Content>
