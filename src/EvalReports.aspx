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
    <select id="qaForms"><option value="0">All QA forms</option></select>
    <select id="evaluationTypes">
        <option value="0">All evaluations</option>
        <option value="1">Shared</option>
        <option value="2">Not shared</option>
    </select>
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
    <script>
        // Fills the QA form list with the user's forms and copies the chosen form and evaluation type
        // into the hidden fields that btnView reads.
        (function () {
            var forms = document.getElementById("qaForms"), types = document.getElementById("evaluationTypes");
            var field = function (id) { return document.querySelector("[id$='_" + id + "']"); };
            forms.onchange = function () {
                field("selectedForm").value = forms.value;
                field("txtQAForm").value = forms.value === "0" ? "" : forms.options[forms.selectedIndex].text;
            };
            types.onchange = function () { field("EvaluationType").value = types.value; };
            types.onchange();
            fetch("Functions.aspx/GetSurveyListDropDownList", { method: "POST", headers: { "Content-Type": "application/json" }, body: "{}" })
                .then(function (answer) { return answer.json(); })
                .then(function (answer) {
                    JSON.parse(answer.d).forEach(function (form) { forms.add(new Option(form.Title, form.SurveyID)); });
                });
        })();
    </script>
</asp:Content>
