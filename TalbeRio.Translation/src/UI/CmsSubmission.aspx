<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalbeRio.Translation.ui.PageTranslation" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Translation submissions</title>
    <style type="text/css">
        th, td { padding: 2px 6px; text-align: left; vertical-align: top; }
        th { background: #ECEFF3; }
    </style>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="noContent" runat="server" Visible="false" Text="No content selected. Open this page from the gadget of a content item." />
        <asp:Panel ID="panelButtons" runat="server">
            <p>
                <asp:Button ID="btnNewProjectBtn" runat="server" Text="New project" OnClick="btnNewProject_Click" />
                <asp:Button ID="btnRefreshBtn" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
                <asp:Button ID="btnExportDashboardBtn" runat="server" Text="Export CSV" OnClick="btnExportDashboard_Click" />
                <asp:Button ID="btnCSVBtn" runat="server" Text="Export CSV" OnClick="btnCSV_Click" />
                <asp:Button ID="btnGetAllPagesBtn" runat="server" Text="All sub-items" OnClick="btnGetAllPages_Click" />
            </p>
        </asp:Panel>

        <asp:Panel ID="pnlGetcount" runat="server">
            <asp:Menu ID="mymenuTabs" runat="server" Orientation="Horizontal" OnMenuItemClick="menuTabs_MenuItemClick">
                <Items>
                    <asp:MenuItem Text="Active" Value="0" Selected="true" />
                    <asp:MenuItem Text="History" Value="1" />
                </Items>
            </asp:Menu>

            <asp:Panel ID="Panel1" runat="server">
                <table>
                    <tr><td><asp:Label ID="lblSearch" runat="server" Text="Name" /></td><td><asp:TextBox ID="txtPageName" runat="server" /></td></tr>
                    <tr><td><asp:Label ID="Label1" runat="server" Text="Target language" /></td><td>
                        <asp:DropDownList ID="lstSource" runat="server"><asp:ListItem Value="0" Text="All" /></asp:DropDownList>
                    </td></tr>
                    <tr id="tdStatus" runat="server"><td><asp:Label ID="lblStatus" runat="server" Text="Status" /></td><td>
                        <asp:DropDownList ID="ddlstatus" runat="server">
                            <asp:ListItem Value="-1" Text="All" />
                            <asp:ListItem Value="1" Text="Waiting to send" />
                            <asp:ListItem Value="2" Text="Sending" />
                            <asp:ListItem Value="4" Text="Sent" />
                            <asp:ListItem Value="7" Text="Ready for import" />
                            <asp:ListItem Value="13" Text="To cancel" />
                            <asp:ListItem Value="15" Text="Error" />
                            <asp:ListItem Value="17" Text="Import error" />
                        </asp:DropDownList>
                    </td></tr>
                    <tr id="tdHistoryStatus" runat="server"><td><asp:Label ID="Label2" runat="server" Text="Status" /></td><td>
                        <asp:DropDownList ID="ddlHistoryStatus" runat="server">
                            <asp:ListItem Value="-1" Text="All" />
                            <asp:ListItem Value="9" Text="Imported" />
                            <asp:ListItem Value="10" Text="Published" />
                            <asp:ListItem Value="14" Text="Cancelled" />
                        </asp:DropDownList>
                    </td></tr>
                    <tr id="tdPageType" runat="server"><td><asp:Label ID="lblPageType" runat="server" Text="Type" /></td><td>
                        <asp:DropDownList ID="ddlPageType" runat="server">
                            <asp:ListItem Value="7" Text="All" />
                            <asp:ListItem Value="1" Text="Pages" />
                            <asp:ListItem Value="2" Text="Blocks and media" />
                            <asp:ListItem Value="6" Text="Catalog content" />
                            <asp:ListItem Value="3" Text="Nodes" />
                            <asp:ListItem Value="4" Text="Products" />
                            <asp:ListItem Value="5" Text="Variations" />
                        </asp:DropDownList>
                    </td></tr>
                </table>
                <asp:Button ID="filterGrid" runat="server" Text="Filter" OnClick="btnFilter_Click" />
                <asp:Button ID="clearValues1" runat="server" Text="Clear" OnClick="btnClear1_Click" />
            </asp:Panel>

            <asp:MultiView ID="multiTabs" runat="server" ActiveViewIndex="0">
                <asp:View ID="view1" runat="server">
                    <p>Show <asp:DropDownList ID="gridSize1" runat="server" AutoPostBack="true" OnSelectedIndexChanged="GridView1_sizeChanged">
                        <asp:ListItem Value="10" /><asp:ListItem Value="25" /><asp:ListItem Value="50" />
                    </asp:DropDownList> per page</p>
                    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" DataKeyNames="pkid" AllowPaging="true" AllowSorting="true"
                        EmptyDataText="No active submissions." OnPageIndexChanging="GridView1_PageIndexChanging" OnSorting="GridView1_Sorting"
                        OnDataBound="GridView1_DataBound1" OnRowDataBound="GridView1_RowDataBound" OnSelectedIndexChanged="GridView1_SelectedIndexChanged">
                        <Columns>
                            <asp:TemplateField HeaderText="Submission" SortExpression="subname"><ItemTemplate><asp:Label ID="subgiud" runat="server" Text='<%# Eval("subgiud") %>' style="display:none" /><%# Eval("subname") %></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="sourceLanguage" HeaderText="Source" />
                            <asp:BoundField DataField="createdBy" HeaderText="Created by" />
                            <asp:BoundField DataField="createdDate" HeaderText="Created" SortExpression="createdDate" />
                            <asp:BoundField DataField="dueDate" HeaderText="Due" SortExpression="dueDate" />
                            <asp:TemplateField>
                                <HeaderTemplate><asp:CheckBox ID="chkAllAutoPublish" runat="server" Text="Auto-publish" /></HeaderTemplate>
                                <ItemTemplate><asp:CheckBox ID="chkAutoPublish" runat="server" Checked='<%# "AUTO_PUBLISH".Equals(Eval("PostAction")) %>' /></ItemTemplate>
                            </asp:TemplateField>
                            <asp:TemplateField HeaderText="Content" SortExpression="pageName"><ItemTemplate><%# Eval("pageName") %> (<%# Eval("pageLink") %>)</ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="projectLanguage" HeaderText="Target" />
                            <asp:TemplateField HeaderText="Status" SortExpression="status"><ItemTemplate><%# GetLocalStatus(Eval("status").ToString()) %></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="sentDate" HeaderText="Sent" SortExpression="sentDate" />
                            <asp:TemplateField HeaderText="Cancel">
                                <ItemTemplate>
                                    <asp:CheckBox ID="chkCancel" runat="server" Enabled='<%# GetLocalStatus2(Eval("status").ToString()) %>' />
                                    <asp:LinkButton ID="lnkCancel" runat="server" Text="all languages" OnClick="btn_cancelSubmissionClick" Visible='<%# GetLocalStatus2(Eval("status").ToString()) %>' />
                                </ItemTemplate>
                            </asp:TemplateField>
                        </Columns>
                    </asp:GridView>
                    <asp:Button ID="btnCancelBtn" runat="server" Text="Cancel selected" OnClick="btnCancel_Click" />
                    <asp:Button ID="btnAutoPublishButton" runat="server" Text="Auto-publish" OnClick="btnAutoPublish_Click" />
                </asp:View>
                <asp:View ID="view2" runat="server">
                    <p>Show <asp:DropDownList ID="gridSize2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="GridView2_sizeChanged">
                        <asp:ListItem Value="10" /><asp:ListItem Value="25" /><asp:ListItem Value="50" />
                    </asp:DropDownList> per page</p>
                    <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false" DataKeyNames="pkid" AllowPaging="true" AllowSorting="true"
                        EmptyDataText="No submissions in the history." OnPageIndexChanging="GridView2_PageIndexChanging" OnSorting="GridView2_Sorting">
                        <Columns>
                            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkDoPublish" runat="server" Enabled='<%# (int)Eval("status") == 9 %>' /></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="subname" HeaderText="Submission" SortExpression="subname" />
                            <asp:TemplateField HeaderText="Content" SortExpression="pageName"><ItemTemplate><%# Eval("pageName") %> (<%# Eval("pageLink") %>)</ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="projectLanguage" HeaderText="Target" />
                            <asp:TemplateField HeaderText="Status" SortExpression="status"><ItemTemplate><%# GetLocalStatus(Eval("status").ToString()) %></ItemTemplate></asp:TemplateField>
                            <asp:BoundField DataField="receivedDate" HeaderText="Received" SortExpression="receivedDate" />
                            <asp:BoundField DataField="importDate" HeaderText="Published" SortExpression="importDate" />
                            <asp:BoundField DataField="cancelDate" HeaderText="Cancelled" SortExpression="cancelDate" />
                        </Columns>
                    </asp:GridView>
                    <asp:Button ID="btnDoPublish" runat="server" Text="Publish selected" OnClick="btnDoPublish_Click" />
                </asp:View>
            </asp:MultiView>
        </asp:Panel>
        <asp:HiddenField ID="hiddenpagelink" runat="server" />
    </form>
</body>
</html>
