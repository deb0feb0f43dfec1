<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="PelviNix.Default" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sign in</title>
</head>
<body>
    <form id="form1" runat="server" defaultbutton="btnLogin">
        <h2>Sign in</h2>
        <span id="spnErrporLabel" runat="server"></span>
        <table>
            <tr>
                <td><label for="txtUsername">Username</label></td>
                <td>
                    <asp:TextBox ID="txtUsername" runat="server" />
                    <asp:RequiredFieldValidator ID="REQUIREDFIELDVALIDATOR3" runat="server" ControlToValidate="txtUsername" ErrorMessage="Username is required" Display="Dynamic" />
                </td>
            </tr>
            <tr>
                <td><label for="txtPassword">Password</label></td>
                <td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td>
            </tr>
            <tr>
                <td colspan="2">
                    <asp:CheckBox ID="cbAutoLogin" runat="server" Text="Remember me" />
                    <asp:CheckBox ID="cbLoginasSuperAdmin" runat="server" Text="Super admin" />
                </td>
            </tr>
        </table>
        <asp:ImageButton ID="btnLogin" runat="server" ImageUrl="~/Images/login.gif" AlternateText="Login" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
