<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalbeRio.Translation.ui.TranslateProject" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Translation project wizard</title>
    <style type="text/css">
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
        /* a row's box ticks its languages; the arrow ticks the rows of its children (class pa<parent link>) */
        document.addEventListener('click', function (e) {
            var t = e.target, box, boxes, i;
            if (t.type == 'checkbox' && t.parentNode.className.indexOf('chkpage') >= 0) {
                boxes = t.closest('tr').querySelectorAll('input[type=checkbox]');
                for (i = 0; i < boxes.length; i++) if (!boxes[i].disabled) boxes[i].checked = t.checked;
            } else if (t.className == 'checkChilds') {
                box = t.parentNode.querySelector('.chkpage');
                var link = /\bpl(\S+)/.exec(box.className)[1], on = !box.querySelector('input').checked;
                var children = document.querySelectorAll('.chkpage.pa' + link.replace(/([^\w-])/g, '\\$1') + ' input');
                for (i = 0; i < children.length; i++) if (children[i].checked != on) children[i].click();
            }
        });
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Wizard ID="Wizard1" runat="server" DisplaySideBar="false" OnActiveStepChanged="StepChanged" OnFinishButtonClick="WizardFinished"
            StartNextButtonText="Next" StepPreviousButtonText="Previous" FinishPreviousButtonText="Previous" FinishCompleteButtonText="Finish">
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
                        <tr><td>Project</td><td><asp:DropDownList ID="projectsList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="projectChanged" /></td></tr>
                        <tr><td>Source language</td><td><asp:DropDownList ID="lstSourceLanguage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="sourceChanged" /></td></tr>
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
                                <td><asp:ListBox ID="lstSource" runat="server" SelectionMode="Multiple" Rows="5" /></td>
                                <td>
                                    <asp:Button ID="btnSelecttarget" runat="server" Text="&gt;&gt;" OnClick="btnSelecttarget_Click" CausesValidation="false" /><br />
                                    <asp:Button ID="btnSelectsingletarget" runat="server" Text="&gt;" OnClick="btnSelectsingletarget_Click" CausesValidation="false" /><br />
                                    <asp:Button ID="btnRemovesingletarget" runat="server" Text="&lt;" OnClick="btnRemovesingletarget_Click" CausesValidation="false" /><br />
                                    <asp:Button ID="btnRemovetarget" runat="server" Text="&lt;&lt;" OnClick="btnRemovetarget_Click" CausesValidation="false" />
                                </td>
                                <td><asp:ListBox ID="lstTarget" runat="server" SelectionMode="Multiple" Rows="5" /></td>
                            </tr></table>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="lstTarget" InitialValue="" ErrorMessage="Choose the target languages and select one" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Include referenced</td><td>
                            <asp:CheckBox ID="includePages" runat="server" Text="Pages" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeBlocks" runat="server" Text="Blocks" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeProducts" runat="server" Text="Products" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeNodes" runat="server" Text="Nodes" OnCheckedChanged="includeBlocks_changed" />
                        </td></tr>
                        <tr><td>Options</td><td>
                            <asp:CheckBox ID="isSkipContentArea" runat="server" Text="Skip content areas" />
                            <asp:CheckBox ID="CheckDetection" runat="server" Text="Only changed content" />
                            <asp:CheckBox ID="excludeExpired" runat="server" Text="Leave out expired content" />
                            <asp:CheckBox ID="AutoPublish" runat="server" Text="Publish when translated" />
                            <asp:CheckBox ID="isCancelExisting" runat="server" Text="Cancel running translations of the same items" />
                            <asp:CheckBox ID="skipSecondStep" runat="server" Text="Skip the summary" />
                        </td></tr>
                        <tr><td>Instructions</td><td><asp:TextBox ID="transInstruction" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
                    </table>
                </asp:WizardStep>
                <asp:WizardStep ID="ProjectPages" runat="server" Title="Items" StepType="Finish">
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
