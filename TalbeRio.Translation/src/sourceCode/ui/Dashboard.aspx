<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalbeRio.Translation.ui.Dashboard" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Translation dashboard</title>
    <style type="text/css">
        .submission td { background: #ECEFF3; font-weight: bold; }
        .sort input { border: none; background: none; text-decoration: underline; cursor: pointer; }
    </style>
</head>
<body>
    <form id="form2" runat="server">
        <asp:TextBox ID="txtSelectedId" runat="server" style="display:none" />
        <asp:HiddenField ID="hiddenpagelink" runat="server" />
        <asp:Menu ID="mymenuTabs" runat="server" Orientation="Horizontal" OnMenuItemClick="menuTabs_MenuItemClick">
            <Items>
                <asp:MenuItem Text="Active" Value="0" Selected="true" />
                <asp:MenuItem Text="History" Value="1" />
            </Items>
        </asp:Menu>

        <asp:Panel ID="Panel1" runat="server">
            <table>
                <tr><td><asp:Label ID="Label3" runat="server" Text="Show" /></td><td>
                    <asp:DropDownList ID="lstContext" runat="server">
                        <asp:ListItem Value="1" Text="This content and its sub-items" />
                        <asp:ListItem Value="2" Text="The whole site" />
                        <asp:ListItem Value="3" Text="Submissions with this content" />
                    </asp:DropDownList>
                </td></tr>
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
                        <asp:ListItem Value="3" Text="Nodes" />
                        <asp:ListItem Value="4" Text="Products" />
                        <asp:ListItem Value="5" Text="Variations" />
                        <asp:ListItem Value="6" Text="Catalog content" />
                    </asp:DropDownList>
                </td></tr>
            </table>
            <asp:Button ID="filterGrid" runat="server" Text="Filter" OnClick="btnFilter_Click" />
            <asp:Button ID="clearValues1" runat="server" Text="Clear" OnClick="btnClear1_Click" />
        </asp:Panel>

        <p>
            <asp:Button ID="btnNewProjectBtn" runat="server" Text="New submission" OnClick="btnNewProject_Click" />
            <asp:Button ID="btnRefreshBtn" runat="server" Text="Refresh" OnClick="btnRefresh_Click" />
            <asp:Button ID="btnGetAllPagesBtn" runat="server" Text="All sub-items" OnClick="btnGetAllPages_Click" />
            <asp:Button ID="btnExportDashboardBtn" runat="server" Text="Export CSV" OnClick="btnExportDashboard_Click" />
            <asp:Button ID="btnCSVBtn" runat="server" Text="Export CSV" OnClick="btnCSV_Click" />
        </p>

        <table class="sort">
            <tr><td>Sort by</td>
                <td><asp:Label ID="sortNameChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortName" runat="server" Text="Name" OnClick="sortName_Click" /><asp:Label ID="sortNameDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortNameDirA" runat="server" Text="&#9650;" Visible="false" /></td>
                <td><asp:Label ID="sortSubNameChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortSubName" runat="server" Text="Submission" OnClick="sortSubName_Click" /><asp:Label ID="sortSubNameDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortSubNameDirA" runat="server" Text="&#9650;" Visible="false" /></td>
                <td><asp:Label ID="sortStatusChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortStatus" runat="server" Text="Status" OnClick="sortStatus_Click" /><asp:Label ID="sortStatusDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortStatusDirA" runat="server" Text="&#9650;" Visible="false" /></td>
                <td><asp:Label ID="sortDCChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortDC" runat="server" Text="Created" OnClick="sortDC_Click" /><asp:Label ID="sortDCDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortDCDirA" runat="server" Text="&#9650;" Visible="false" /></td>
                <td><asp:Label ID="sortDueDateChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortDueDate" runat="server" Text="Due" OnClick="sortDueDate_Click" /><asp:Label ID="sortDueDateDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortDueDateDirA" runat="server" Text="&#9650;" Visible="false" /></td>
            </tr>
            <tr id="trSortDateSent" runat="server"><td></td>
                <td><asp:Label ID="sortDMChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortDM" runat="server" Text="Sent" OnClick="sortDM_Click" /><asp:Label ID="sortDMDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortDMDirA" runat="server" Text="&#9650;" Visible="false" /></td>
            </tr>
            <tr id="trSortDateReceived" runat="server"><td></td>
                <td><asp:Label ID="sortDPChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortDP" runat="server" Text="Received" OnClick="sortDP_Click" /><asp:Label ID="sortDPDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortDPDirA" runat="server" Text="&#9650;" Visible="false" /></td>
            </tr>
            <tr id="trSortDateCancelled" runat="server"><td></td>
                <td><asp:Label ID="sortDCaChecked" runat="server" Text="&#10003;" Visible="false" /><asp:Button ID="sortDCa" runat="server" Text="Cancelled" OnClick="sortDCa_Click" /><asp:Label ID="sortDCaDirD" runat="server" Text="&#9660;" Visible="false" /><asp:Label ID="sortDCaDirA" runat="server" Text="&#9650;" Visible="false" /></td>
            </tr>
        </table>

        <p><asp:Label ID="itemsCount" runat="server" /></p>
        <asp:MultiView ID="multiTabs" runat="server" ActiveViewIndex="0">
            <asp:View ID="view1" runat="server">
                <asp:Label ID="noContentActive" runat="server" Visible="false" Text="No content selected." />
                <asp:Label ID="noSubmissions" runat="server" Visible="false" Text="No active submissions." />
                <table>
                    <asp:Repeater ID="submissions" runat="server" OnItemDataBound="submissions_ItemDataBound">
                        <ItemTemplate>
                            <asp:PlaceHolder ID="subissionName" runat="server"><tr class="submission"><td colspan="6"><asp:Label ID="subname" runat="server" /></td></tr></asp:PlaceHolder>
                            <tr>
                                <td><asp:CheckBox ID="isSelected" runat="server" /><asp:Label ID="pkid" runat="server" Text='<%# Eval("pkid") %>' style="display:none" /><asp:Label ID="subgiud" runat="server" Text='<%# Eval("subgiud") %>' style="display:none" /></td>
                                <td><asp:Label ID="objectIcon" runat="server" CssClass="icon" /> <%# Eval("pageName") %> (<%# Eval("pageLink") %>)</td>
                                <td><%# Eval("projectLanguage") %></td>
                                <td><asp:Label ID="statusIcon" runat="server" CssClass="icon" /> <%# GetLocalStatus(Eval("status").ToString()) %></td>
                                <td><%# Eval("PostAction") %></td>
                                <td><asp:Label ID="dates" runat="server" /></td>
                            </tr>
                        </ItemTemplate>
                    </asp:Repeater>
                </table>
                <asp:Button ID="btnCancelBtn" runat="server" Text="Cancel selected" OnClick="btnCancel_Click" />
                <asp:Button ID="btnAutoPublishEnable" runat="server" Text="Publish when translated" OnClick="btnAutoPublishEnable_Click" />
                <asp:Button ID="btnAutoPublishDisable" runat="server" Text="Do not publish" OnClick="btnAutoPublishDisable_Click" />
            </asp:View>
            <asp:View ID="view2" runat="server">
                <asp:Label ID="noContentHistory" runat="server" Visible="false" Text="No content selected." />
                <asp:Label ID="noHistory" runat="server" Visible="false" Text="No submissions in the history." />
                <table>
                    <asp:Repeater ID="history" runat="server" OnItemDataBound="submissions_ItemDataBound">
                        <ItemTemplate>
                            <asp:PlaceHolder ID="subissionName" runat="server"><tr class="submission"><td colspan="6"><asp:Label ID="subname" runat="server" /></td></tr></asp:PlaceHolder>
                            <tr>
                                <td><asp:CheckBox ID="isSelected" runat="server" /><asp:Label ID="pkid" runat="server" Text='<%# Eval("pkid") %>' style="display:none" /><asp:Label ID="subgiud" runat="server" Text='<%# Eval("subgiud") %>' style="display:none" /></td>
                                <td><asp:Label ID="objectIcon" runat="server" CssClass="icon" /> <%# Eval("pageName") %> (<%# Eval("pageLink") %>)</td>
                                <td><%# Eval("projectLanguage") %></td>
                                <td><asp:Label ID="statusIcon" runat="server" CssClass="icon" /> <%# GetLocalStatus(Eval("status").ToString()) %></td>
                                <td><%# Eval("PostAction") %></td>
                                <td><asp:Label ID="dates" runat="server" /></td>
                            </tr>
                        </ItemTemplate>
                    </asp:Repeater>
                </table>
                <asp:Button ID="btnDoPublish" runat="server" Text="Publish selected" OnClick="btnDoPublish_Click" />
            </asp:View>
        </asp:MultiView>
    </form>
</body>
</html>
