<%@ Page Title="Change password" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="PelviNix.ChangePassword" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:Label ID="lblError" runat="server" />
    <asp:ValidationSummary ID="VsUMMARY" runat="server" />
    <table>
        <tr>
            <td><asp:Label ID="Label2" runat="server" Text="New password" AssociatedControlID="txtNewPWD" /></td>
            <td>
                <asp:TextBox ID="txtNewPWD" runat="server" TextMode="Password" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtNewPWD" ErrorMessage="New password is required" Text="*" />
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="Label8" runat="server" Text="Confirm new password" AssociatedControlID="txtConfirmNewPWD" /></td>
            <td>
                <asp:TextBox ID="txtConfirmNewPWD" runat="server" TextMode="Password" />
                <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtConfirmNewPWD" ControlToCompare="txtNewPWD" ErrorMessage="The passwords do not match" Text="*" />
            </td>
        </tr>
    </table>
    <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
</asp:Content>
