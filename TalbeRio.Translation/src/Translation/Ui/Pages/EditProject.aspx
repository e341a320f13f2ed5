<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalbeRio.Translation.ui.EditProject" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Translation wizard</title>
    <style type="text/css">
        .overlay { position: fixed; top: 0; left: 0; right: 0; bottom: 0; background: rgba(255,255,255,.85); padding: 80px; text-align: center; }
        .checkChilds { cursor: pointer; }
        #calendarPanel { display: none; position: absolute; background: #fff; }
    </style>
    <script type="text/javascript">
        function isMaxLength(box) {
            if (box.value.length > 1000) {
                box.value = box.value.substring(0, 1000);
                return false;
            }
            return true;
        }
        function popupCalendar() {
            var panel = document.getElementById('calendarPanel');
            panel.style.display = panel.style.display == 'block' ? 'none' : 'block';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="sessionWorkId" runat="server" style="display:none" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Timer ID="Timer1" runat="server" Interval="3000" OnTick="refreshSecondStep_Click" />
        <div id="overlay" runat="server" class="overlay"><asp:Label ID="statusLbl2" runat="server" /></div>

        <asp:Wizard ID="Wizard1" runat="server" DisplaySideBar="false" OnActiveStepChanged="StepChanged" OnFinishButtonClick="WizardFinished">
            <WizardSteps>
                <asp:WizardStep ID="ProjectSetting" runat="server" Title="Settings" StepType="Start">
                    <table>
                        <tr><td>Submission name</td><td>
                            <asp:TextBox ID="submissionName" runat="server" Width="300" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="submissionName" ErrorMessage="Enter a submission name" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Created by</td><td>
                            <asp:TextBox ID="txtUserName" runat="server" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtUserName" ErrorMessage="Enter the creator" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Source content</td><td><asp:DropDownList ID="lstSourceContent" runat="server" AutoPostBack="true" OnSelectedIndexChanged="sourceContentChanged" /></td></tr>
                        <tr><td>Project</td><td><asp:DropDownList ID="projectsList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="projectChanged" /></td></tr>
                        <tr><td>Due date (M/d/yyyy)</td><td>
                            <asp:TextBox ID="txtDate" runat="server" />
                            <input id="calButton" runat="server" type="button" value="..." onclick="popupCalendar()" />
                            <div id="calendarPanel">
                                <asp:Calendar ID="calDate" runat="server" OnSelectionChanged="calDate_SelectionChanged" OnVisibleMonthChanged="KeepCalendarVisible" OnDayRender="DayRender" />
                            </div>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtDate" ErrorMessage="Enter a due date" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Target languages</td><td>
                            <table><tr>
                                <td><asp:ListBox ID="lstSource" runat="server" SelectionMode="Multiple" Rows="5" Width="150" /></td>
                                <td>
                                    <asp:Button ID="btnSelectsingletarget" runat="server" Text="&gt;" OnClick="btnSelectsingletarget_Click" CausesValidation="false" /><br />
                                    <asp:Button ID="btnRemovesingletarget" runat="server" Text="&lt;" OnClick="btnRemovesingletarget_Click" CausesValidation="false" /><br />
                                    <asp:Button ID="btnSelecttarget" runat="server" Text="&gt;&gt;" OnClick="btnSelecttarget_Click" CausesValidation="false" /><br />
                                    <asp:Button ID="btnRemovetarget" runat="server" Text="&lt;&lt;" OnClick="btnRemovetarget_Click" CausesValidation="false" />
                                </td>
                                <td><asp:ListBox ID="lstTarget" runat="server" SelectionMode="Multiple" Rows="5" Width="150" /></td>
                            </tr></table>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="lstTarget" ErrorMessage="Select at least one target language" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Instructions</td><td><asp:TextBox ID="transInstruction" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
                        <tr><td>Include</td><td>
                            <asp:CheckBox ID="includeChildren" runat="server" Text="Children" OnCheckedChanged="includeChildren_changed" /><br />
                            <input id="chkIncludeRef" runat="server" type="checkbox" /> Referenced:
                            <asp:CheckBox ID="includeBlocks" runat="server" Text="Blocks" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includePages" runat="server" Text="Pages" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeProducts" runat="server" Text="Products" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeNodes" runat="server" Text="Nodes" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeMedia" runat="server" Text="Media" OnCheckedChanged="includeBlocks_changed" /><br />
                            found in: <asp:CheckBox ID="chkRefCA" runat="server" Text="Content areas" />
                            <asp:CheckBox ID="chkRefRef" runat="server" Text="Content references" />
                            <asp:CheckBox ID="chkRefLinks" runat="server" Text="Links" />
                            depth <asp:TextBox ID="txtRefDepth" runat="server" Text="0" Width="30" /><br />
                            <asp:CheckBox ID="includeVariations" runat="server" Text="Variations" />
                        </td></tr>
                        <tr><td>Options</td><td>
                            <asp:CheckBox ID="isSkipContentArea" runat="server" Text="Skip content areas" />
                            <asp:CheckBox ID="CheckDetection" runat="server" Text="Only changed content" />
                            <asp:CheckBox ID="excludeExpiredSource" runat="server" Text="Leave out expired source" />
                            <asp:CheckBox ID="excludeExpiredTarget" runat="server" Text="Leave out expired targets" />
                            <asp:CheckBox ID="AutoPublish" runat="server" Text="Publish when translated" />
                            <asp:CheckBox ID="isCancelExisting" runat="server" Text="Cancel running translations of the same items" />
                            <asp:Panel ID="Panel2" runat="server" Visible="false">
                                <asp:TextBox ID="txtStart" runat="server" /> <asp:TextBox ID="txtEnd" runat="server" />
                            </asp:Panel>
                            <asp:CheckBox ID="skipSecondStep" runat="server" Text="Skip the summary" />
                        </td></tr>
                    </table>
                </asp:WizardStep>
                <asp:WizardStep ID="ProjectPages" runat="server" Title="Items" StepType="Finish">
                    <p><asp:Label ID="statusLbl" runat="server" /></p>
                    <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false" OnRowDataBound="gv1_RowDataBound" />
                    <p><asp:Label ID="disableChkLbl" runat="server" Visible="false" Text="Some languages are not enabled for some items; they are left out." /></p>
                    <p><asp:Label ID="existingLbl" runat="server" ForeColor="Red" /></p>
                </asp:WizardStep>
                <asp:WizardStep ID="ProjectFiles" runat="server" Title="Result" StepType="Complete">
                    <p><asp:Label ID="Label3" runat="server" /></p>
                </asp:WizardStep>
            </WizardSteps>
        </asp:Wizard>
    </form>
</body>
</html>
