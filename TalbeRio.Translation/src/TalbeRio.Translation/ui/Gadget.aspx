<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalbeRio.Translation.ui.Gadget" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>TalbeRio Translation</title>
</head>
<body>
    <form id="Form1" runat="server">
        <asp:TextBox ID="currentContent" runat="server" style="display:none" />
        <asp:Label ID="noAccess" runat="server" Visible="false" Text="You have no access to TalbeRio Translation." />
        <asp:Label ID="notLocalizable" runat="server" Visible="false" Text="This content cannot be translated." />
        <div>
            <asp:Button ID="btnNewProjectBtn" runat="server" Text="New submission" OnClick="btnNewProject_Click" />
            <asp:Button ID="viewDashboard" runat="server" Text="Dashboard" OnClick="btnViewDashboard_Click" />
            <asp:Button ID="viewDashboard2" runat="server" Text="Submissions" OnClick="btnViewDashboard2_Click" />
            <asp:Button ID="btnTranslateProject" runat="server" Text="Translate project" OnClick="btnTranslateProject_Click" />
            <asp:Button ID="btnExportDashboardBtn" runat="server" Text="Export active submissions (CSV)" OnClick="btnExportDashboard_Click" />
        </div>
    </form>
</body>
</html>
