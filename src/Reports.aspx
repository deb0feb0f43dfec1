<%@ Page Title="Reports" Language="C#" MasterPageFile="~/SiteMaster.Master" AutoEventWireup="true" CodeBehind="Reports.aspx.cs" Inherits="PelviNix.Reports" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>

<asp:Content ID="Content1" ContentPlaceHolderID="MainContent" runat="server">
    <asp:UpdatePanel ID="upd1" runat="server" UpdateMode="Conditional">
        <ContentTemplate>
            <asp:DropDownList ID="ddlFilterUserTree" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlFilterUserTree_SelectedIndexChanged">
                <asp:ListItem Value="0">Groups and users</asp:ListItem>
                <asp:ListItem Value="1">Groups</asp:ListItem>
                <asp:ListItem Value="2">Users</asp:ListItem>
            </asp:DropDownList>
            <asp:DropDownList ID="ddlFilterUserTree1" runat="server">
                <asp:ListItem Value="0">By name</asp:ListItem>
                <asp:ListItem Value="1">By extension</asp:ListItem>
            </asp:DropDownList>
            <asp:TreeView ID="UsersTree" runat="server" ShowCheckBoxes="All" />
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:HiddenField ID="hdnRptType" runat="server" Value="0" />
    <asp:HiddenField ID="hdnRprtID" runat="server" Value="1" />
    <asp:HiddenField ID="hdnYAxisID" runat="server" Value="1" />
    <asp:HiddenField ID="hdSetEmailRprtPath" runat="server" />
    <asp:HiddenField ID="hdnGroupOption" runat="server" />
    <asp:HiddenField ID="hdnGroupOptionExt" runat="server" />
    <asp:HiddenField ID="hdnOptionExt" runat="server" />
    <asp:DropDownList ID="IDDReportType" runat="server">
        <asp:ListItem Value="0">Table</asp:ListItem>
        <asp:ListItem Value="1">Bar chart</asp:ListItem>
        <asp:ListItem Value="2">Pie chart</asp:ListItem>
    </asp:DropDownList>
    <asp:CheckBox ID="IDChkViewCallDetail" runat="server" Text="View call detail" />
    <asp:DropDownList ID="IDXAxis" runat="server" />
    <asp:DropDownList ID="IDYAxis" runat="server" />
    <asp:DropDownList ID="IDReportBasedOn" runat="server">
        <asp:ListItem Value="1">Total calls</asp:ListItem>
        <asp:ListItem Value="2">Call duration</asp:ListItem>
        <asp:ListItem Value="3">Average call duration</asp:ListItem>
        <asp:ListItem Value="4">All</asp:ListItem>
    </asp:DropDownList>
    <asp:CheckBox ID="IDOnlychkANIALI" runat="server" Text="Only calls with ANI/ALI" />
    <asp:DropDownList ID="IDDwnReportWithinLimit" runat="server">
        <asp:ListItem Value="0">No executive summary</asp:ListItem>
        <asp:ListItem Value="1">Executive summary</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="IDDateStart" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="IDDateStart" ErrorMessage="Start date is required" Text="*" />
    <asp:TextBox ID="IDTimeStart" runat="server" Text="00:00:00" />
    <asp:TextBox ID="IDDateEnd" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="IDDateEnd" ErrorMessage="End date is required" Text="*" />
    <asp:TextBox ID="IDTimeEnd" runat="server" Text="23:59:59" />
    <asp:DropDownList ID="IDDurationLimit" runat="server">
        <asp:ListItem Value="0">All</asp:ListItem>
        <asp:ListItem Value="1">Less than 4 sec</asp:ListItem>
        <asp:ListItem Value="2">4 to 14 sec</asp:ListItem>
        <asp:ListItem Value="3">15 to 59 sec</asp:ListItem>
        <asp:ListItem Value="4">1 to 2 min</asp:ListItem>
        <asp:ListItem Value="5">2 to 5 min</asp:ListItem>
        <asp:ListItem Value="6">5 to 10 min</asp:ListItem>
        <asp:ListItem Value="7">10 to 30 min</asp:ListItem>
        <asp:ListItem Value="8">Longer than 30 min</asp:ListItem>
    </asp:DropDownList>
    <asp:TextBox ID="IDDurationStart" runat="server" Text="00:00:00" />
    <asp:TextBox ID="IDDurationEnd" runat="server" Text="00:00:00" />
    <asp:DropDownList ID="IDLastSavedSearch" runat="server" AutoPostBack="true" OnSelectedIndexChanged="IDLastSavedSearch_SelectedIndexChanged" />
    <asp:ImageButton ID="btnDeleteTemplateLink" runat="server" ImageUrl="~/Images/delete.gif" AlternateText="Delete template" CausesValidation="false" OnClick="btnDeleteTemplateLink_Click" />
    <asp:DropDownList ID="DROPDOWNLISTRating" runat="server">
        <asp:ListItem Value="0">Any rating</asp:ListItem>
        <asp:ListItem Value="1">1 star</asp:ListItem>
        <asp:ListItem Value="2">2 stars</asp:ListItem>
        <asp:ListItem Value="3">3 stars</asp:ListItem>
        <asp:ListItem Value="4">4 stars</asp:ListItem>
        <asp:ListItem Value="5">5 stars</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="CallAnswered" runat="server">
        <asp:ListItem Value="0">Answered or not</asp:ListItem>
        <asp:ListItem Value="1">Answered</asp:ListItem>
        <asp:ListItem Value="2">Not answered</asp:ListItem>
    </asp:DropDownList>
    <asp:DropDownList ID="CallDirection" runat="server">
        <asp:ListItem Value="0">Both directions</asp:ListItem>
        <asp:ListItem Value="1">Incoming</asp:ListItem>
        <asp:ListItem Value="2">Outgoing</asp:ListItem>
    </asp:DropDownList>
    <asp:CheckBoxList ID="cblstBoxes" runat="server" RepeatDirection="Horizontal">
        <asp:ListItem Value="Critical">Critical</asp:ListItem>
        <asp:ListItem Value="BookMark">Bookmark</asp:ListItem>
        <asp:ListItem Value="StarMark">Star</asp:ListItem>
        <asp:ListItem Value="LOD">LOD</asp:ListItem>
    </asp:CheckBoxList>
    <asp:Button ID="btnView" runat="server" Text="View" OnClick="btnView_Click" />
    <asp:DropDownList ID="ddlEmailOptions" runat="server">
        <asp:ListItem Value="xls">Excel</asp:ListItem>
        <asp:ListItem Value="pdf">PDF</asp:ListItem>
        <asp:ListItem Value="doc">Word</asp:ListItem>
    </asp:DropDownList>
    <asp:Button ID="btnEmail" runat="server" Text="Export" CausesValidation="false" OnClick="btnEmail_Click" />
    <asp:ValidationSummary ID="FormValidationSummary" runat="server" />
    <div id="IDDivMsg" runat="server" visible="false">No record found.</div>
    <asp:Label ID="lblInfo" runat="server" />
    <div id="divExcel" runat="server">
        <rsweb:ReportViewer ID="IDGridReportViewer" runat="server" />
    </div>
    <div id="IDdivSaveSearch" runat="server">
        <asp:TextBox ID="txtTemplateName" runat="server" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="txtTemplateName" ErrorMessage="Template name is required" Text="*" ValidationGroup="Template" />
        <asp:Button ID="btnSaveTemplate" runat="server" Text="Save template" ValidationGroup="Template" OnClick="btnSaveTemplate_Click" />
    </div>
    <div id="divPopupStatus" runat="server"></div>
    <div id="divCreateCustomReport" runat="server">
        <asp:Label ID="label12" runat="server" Text="Table fields" />
        <asp:GridView ID="gvTableField" runat="server" AutoGenerateColumns="false" DataKeyNames="Key" OnRowDataBound="gvTableField_RowDataBound">
            <Columns>
                <asp:TemplateField>
                    <ItemTemplate><asp:CheckBox ID="chkSel" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="Caption" HeaderText="Field" />
            </Columns>
        </asp:GridView>
        <asp:Label ID="label5" runat="server" Text="Search" AssociatedControlID="txtSearchTableField" />
        <asp:TextBox ID="txtSearchTableField" runat="server" />
        <asp:Label ID="label6" runat="server" Text="in" AssociatedControlID="ddlTableField" />
        <asp:DropDownList ID="ddlTableField" runat="server">
            <asp:ListItem Value="0">Select a field</asp:ListItem>
            <asp:ListItem Value="1">Group Name</asp:ListItem>
            <asp:ListItem Value="2">User Name</asp:ListItem>
            <asp:ListItem Value="3">Duration</asp:ListItem>
            <asp:ListItem Value="4">Extension ID</asp:ListItem>
            <asp:ListItem Value="5">File Name</asp:ListItem>
            <asp:ListItem Value="6">Start Time</asp:ListItem>
            <asp:ListItem Value="7">Call Time</asp:ListItem>
            <asp:ListItem Value="8">Call Comment</asp:ListItem>
            <asp:ListItem Value="9">Extension Name</asp:ListItem>
            <asp:ListItem Value="10">Caller/Callee Number</asp:ListItem>
            <asp:ListItem Value="11">Tag</asp:ListItem>
            <asp:ListItem Value="12">ROD CustName</asp:ListItem>
            <asp:ListItem Value="13">ROD CustNum</asp:ListItem>
            <asp:ListItem Value="14">ROD CustInfo2</asp:ListItem>
            <asp:ListItem Value="15">ROD CustInfo3</asp:ListItem>
            <asp:ListItem Value="16">ROD CustInfo4</asp:ListItem>
            <asp:ListItem Value="17">ANI Name</asp:ListItem>
            <asp:ListItem Value="18">ANI Phone</asp:ListItem>
            <asp:ListItem Value="19">ANI Details</asp:ListItem>
            <asp:ListItem Value="20">Bookmarks</asp:ListItem>
        </asp:DropDownList>
        <asp:Label ID="label8" runat="server" Text="Start date" AssociatedControlID="txtDateStartCR" />
        <asp:TextBox ID="txtDateStartCR" runat="server" />
        <asp:Label ID="label9" runat="server" Text="End date" AssociatedControlID="txtDateEndCR" />
        <asp:TextBox ID="txtDateEndCR" runat="server" />
        <asp:Label ID="label1" runat="server" Text="Start time" AssociatedControlID="txtTimeStartCR" />
        <asp:TextBox ID="txtTimeStartCR" runat="server" Text="00:00:00" />
        <asp:Label ID="label2" runat="server" Text="End time" AssociatedControlID="txtTimeEndCR" />
        <asp:TextBox ID="txtTimeEndCR" runat="server" Text="23:59:59" />
        <asp:Label ID="label3" runat="server" Text="Shortest duration" AssociatedControlID="txtDurationStartCR" />
        <asp:TextBox ID="txtDurationStartCR" runat="server" Text="00:00:00" />
        <asp:Label ID="label4" runat="server" Text="Longest duration" AssociatedControlID="txtDurationEndCR" />
        <asp:TextBox ID="txtDurationEndCR" runat="server" Text="00:00:00" />
        <asp:Label ID="label7" runat="server" Text="X axis" AssociatedControlID="ddlXAxisCR" />
        <asp:DropDownList ID="ddlXAxisCR" runat="server" />
        <asp:Label ID="label10" runat="server" Text="Data item" AssociatedControlID="ddlDataItemCR" />
        <asp:DropDownList ID="ddlDataItemCR" runat="server" />
        <asp:Label ID="label11" runat="server" Text="Report data" AssociatedControlID="ddlReportDataCR" />
        <asp:DropDownList ID="ddlReportDataCR" runat="server">
            <asp:ListItem Value="1">Total calls</asp:ListItem>
            <asp:ListItem Value="2">Call duration</asp:ListItem>
            <asp:ListItem Value="3">Average call duration</asp:ListItem>
            <asp:ListItem Value="4">All</asp:ListItem>
        </asp:DropDownList>
        <asp:Button ID="btnViewCustomReport" runat="server" Text="View custom report" CausesValidation="false" OnClick="btnViewCustomReport_Click" />
    </div>
    <script>
        // Keeps the hidden fields that btnView reads in step with the report type, X axis and report data lists.
        [["IDDReportType", "hdnRptType"], ["IDXAxis", "hdnRprtID"], ["IDReportBasedOn", "hdnYAxisID"]].forEach(function (pair) {
            var list = document.querySelector("[id$='_" + pair[0] + "']"), field = document.querySelector("[id$='_" + pair[1] + "']");
            list.onchange = function () { field.value = list.value; };
            list.onchange();
        });
    </script>
</asp:Content>
