<%@ Page Language="C#" AutoEventWireup="true" Inherits="TalbeRio.Translation.ui.SubmissionWizard" %>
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
        function selectAllTargets(all) {
            var boxes = document.querySelectorAll('input.targetLang');
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = all.checked;
        }
        function validateTargets(source, args) {
            args.IsValid = document.querySelectorAll('input.targetLang:checked').length > 0;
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
        <asp:Label ID="sessionWorkId" runat="server" style="display:none" />
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <asp:Timer ID="Timer1" runat="server" Interval="2000" OnTick="refreshSecondStep_Click" />
        <div id="overlay" runat="server" class="overlay"><asp:Label ID="statusLbl2" runat="server" /></div>

        <h2><asp:Label ID="newPageLabel" runat="server" /></h2>
        <div><asp:Label ID="breadCrumbs" runat="server" /></div>
        <p>
            Submission name: <asp:TextBox ID="submissionName" runat="server" Width="300" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="submissionName" ErrorMessage="Enter a submission name" Display="Dynamic" />
            <asp:CheckBox ID="pushToPD" runat="server" Text="Push to TalbeRio at once" />
            <asp:CheckBox ID="skipSecondStep" runat="server" Text="Skip the summary" />
        </p>

        <asp:Wizard ID="Wizard1" runat="server" DisplaySideBar="false" OnActiveStepChanged="StepChanged" OnFinishButtonClick="WizardFinished">
            <StartNavigationTemplate></StartNavigationTemplate>
            <StepNavigationTemplate></StepNavigationTemplate>
            <FinishNavigationTemplate></FinishNavigationTemplate>
            <WizardSteps>
                <asp:WizardStep ID="ProjectSetting" runat="server" Title="Settings" StepType="Start">
                    <table>
                        <tr><td>Project</td><td><asp:DropDownList ID="projectsList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="projectChanged" /></td></tr>
                        <tr><td>Due date (M/d/yyyy)</td><td>
                            <asp:TextBox ID="txtDate" runat="server" />
                            <input id="calButton" runat="server" type="button" value="..." onclick="popupCalendar()" />
                            <div id="calendarPanel">
                                <asp:Calendar ID="calDate" runat="server" OnSelectionChanged="calDate_SelectionChanged" OnVisibleMonthChanged="KeepCalendarVisible" OnDayRender="DayRender" />
                            </div>
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtDate" ErrorMessage="Enter a due date" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Source content</td><td><asp:DropDownList ID="lstSourceContent" runat="server" AutoPostBack="true" OnSelectedIndexChanged="sourceContentChanged" /></td></tr>
                        <tr><td>Created by</td><td>
                            <asp:TextBox ID="txtUserName" runat="server" />
                            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtUserName" ErrorMessage="Enter the creator" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Source language</td><td>
                            <asp:CheckBox ID="chkEnforce" runat="server" Text="Enforce source language" AutoPostBack="true" OnCheckedChanged="chkEnforce_CheckedChanged" />
                            <asp:DropDownList ID="lstSrcLang" runat="server" AutoPostBack="true" OnSelectedIndexChanged="sourceLangChanged" />
                        </td></tr>
                        <tr><td>Target languages</td><td>
                            <input id="targetLangAll" runat="server" type="checkbox" onclick="selectAllTargets(this)" /> All<br />
                            <asp:Repeater ID="targetLanguages" runat="server">
                                <ItemTemplate>
                                    <input id="targetLang" runat="server" type="checkbox" class="targetLang" value='<%# Eval("Locale") %>' /> <%# Eval("Name") %><br />
                                </ItemTemplate>
                            </asp:Repeater>
                            <asp:CustomValidator ID="targetLangsValidator" runat="server" ClientValidationFunction="validateTargets" ErrorMessage="Select at least one target language" Display="Dynamic" />
                        </td></tr>
                        <tr><td>Include</td><td>
                            <asp:CheckBox ID="includeChildren" runat="server" Text="Children" />
                            <asp:CheckBox ID="includeParents" runat="server" Text="Content that refers to it" />
                            <asp:CheckBox ID="includeVariations" runat="server" Text="Variations" /><br />
                            <input id="chkIncludeRef" runat="server" type="checkbox" /> Referenced:
                            <asp:CheckBox ID="includePages" runat="server" Text="Pages" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeBlocks" runat="server" Text="Blocks" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeMedia" runat="server" Text="Media" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeProducts" runat="server" Text="Products" OnCheckedChanged="includeBlocks_changed" />
                            <asp:CheckBox ID="includeNodes" runat="server" Text="Nodes" OnCheckedChanged="includeBlocks_changed" />
                            depth <asp:TextBox ID="txtRefDepth" runat="server" Text="0" Width="30" />
                        </td></tr>
                        <tr><td>Options</td><td>
                            <asp:CheckBox ID="isSkipContentArea" runat="server" Text="Skip content areas" />
                            <asp:CheckBox ID="CheckDetection" runat="server" Text="Only changed content" />
                            <asp:CheckBox ID="excludeExpiredSource" runat="server" Text="Leave out expired source" />
                            <asp:CheckBox ID="excludeExpiredTarget" runat="server" Text="Leave out expired targets" />
                            <asp:CheckBox ID="AutoPublish" runat="server" Text="Publish when translated" />
                            <asp:CheckBox ID="isCancelExisting" runat="server" Text="Cancel running translations of the same items" />
                        </td></tr>
                        <tr><td>Instructions</td><td><asp:TextBox ID="transInstruction" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
                    </table>
                </asp:WizardStep>
                <asp:WizardStep ID="ProjectPages" runat="server" Title="Items" StepType="Step">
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

        <p>
            <asp:Button ID="StepPreviousButton" runat="server" Text="Previous" OnClick="GoToFirstStep" CausesValidation="false" />
            <asp:Button ID="StepNextButton" runat="server" Text="Next" OnClick="GoToSecondStep" />
            <asp:Button ID="FinishButton" runat="server" Text="Finish" OnClick="GoToFinish" />
        </p>
    </form>
</body>
</html>
