<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="InvalidAccess.aspx.cs" Inherits="PelviNix.InvalidAccess" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Invalid access</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>You are not allowed to open that page</h2>
        <span id="spnErrporLabel" runat="server"></span>
        <asp:ImageButton ID="btnLogin" runat="server" ImageUrl="~/Images/login.gif" AlternateText="Sign in again" OnClick="lnkbtnSignout_Click" />
    </form>
</body>
</html>
