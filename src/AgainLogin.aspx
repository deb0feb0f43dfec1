<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AgainLogin.aspx.cs" Inherits="PelviNix.AgainLogin" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Signed out</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>You have been signed out</h2>
        <span id="spnErrporLabel" runat="server"></span>
        <asp:ImageButton ID="btnLogin" runat="server" ImageUrl="~/Images/login.gif" AlternateText="Sign in again" OnClick="lnkbtnSignout_Click" />
    </form>
</body>
</html>
