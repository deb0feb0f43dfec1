<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Functions.aspx.cs" Inherits="PelviNix.PageFunctions" %>

<!DOCTYPE html>
<html>
<head runat="server">
    <title>Functions</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
