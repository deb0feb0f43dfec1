<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="manageComments.aspx.cs" Inherits="PelviNix.ManageComments" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Comments</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TextBox ID="txtComments" runat="server" TextMode="MultiLine" Rows="6" Columns="60" />
        <asp:HiddenField ID="txtCallID" runat="server" />
    </form>
</body>
</html>
