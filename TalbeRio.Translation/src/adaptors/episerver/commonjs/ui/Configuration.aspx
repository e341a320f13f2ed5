<%@ Page Language="C#" AutoEventWireup="true" EnableEventValidation="false" Inherits="TalbeRio.Translation.ui.Configuration" %>
<%-- event validation is off: on Mono a postback with no clean-up option chosen fails it (RadioButton validates an unchecked group) --%>
<!DOCTYPE html>
<html>
<head>
    <title>TalbeRio Config</title>
    <style type="text/css">
        .tabs li { display: inline; margin-right: 1em; cursor: pointer; }
        .tab { display: none; border-top: 1px solid #ccc; padding: 1em 0; }
        .tab label { display: inline-block; min-width: 14em; }
        .hidden { display: none; }
    </style>
    <script type="text/javascript">
        // shows the tab whose number is in the curpage box
        function showTab(n) {
            if (n) { document.getElementById('curpage').value = n; }
            var cur = document.getElementById('curpage').value || '1';
            var tabs = document.getElementsByClassName('tab');
            for (var i = 0; i < tabs.length; i++) {
                tabs[i].style.display = tabs[i].id == 'tab' + cur ? 'block' : 'none';
            }
        }
        // a date field writes its value (M/d/yyyy or +N[d|m|h]) into the hidden box the page reads
        function copyTo(el, id) {
            document.getElementById(id).value = el.value;
        }
        function confirmDelete(el) {
            return confirm('Delete the checked language mappings?');
        }
        function confirmCleanDB(el) {
            return confirm('Delete the chosen submissions from the database? This cannot be undone.');
        }
        // auto-submission settings are shown only when auto-submission is enabled
        function disableAutoSub() {
            var enabled = document.getElementById('chkAutoSubEnabled').checked;
            document.getElementById('autoSubSettings').style.display = enabled ? 'block' : 'none';
            if (enabled) { disableTargetLanguage(); }
        }
        // only the targets of the chosen project's language directions from the chosen source can be picked
        function disableTargetLanguage() {
            var langs = JSON.parse(document.getElementById('txtAutoProjectLangs').value || '{}');
            var map = JSON.parse(document.getElementById('txtAutoLangMap').value || '[]');
            var pd = function (epiLocale) {
                for (var i = 0; i < map.length; i++) { if (map[i].EPiLanguageLocale == epiLocale) { return map[i].PDLanguageLocale; } }
                return epiLocale;
            };
            var directions = langs[document.getElementById('lstAutoSubProject').value] || {};
            var targets = directions[pd(document.getElementById('lstAutoSubSource').value)] || [];
            var options = document.getElementById('lstAutoSubTarget').options;
            for (var i = 0; i < options.length; i++) {
                options[i].disabled = targets.indexOf(pd(options[i].value)) < 0;
                if (options[i].disabled) { options[i].selected = false; }
            }
        }
        window.onload = function () { showTab(); disableAutoSub(); };
    </script>
</head>
<body>
<form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:UpdateProgress ID="updateProgress" runat="server"><ProgressTemplate>Working...</ProgressTemplate></asp:UpdateProgress>
    <h1>TalbeRio Configuration</h1>
    <asp:TextBox ID="curpage" runat="server" CssClass="hidden" />
    <ul class="tabs">
        <li onclick="showTab(1)">Connection</li>
        <li onclick="showTab(2)">Language mapping</li>
        <li id="actionTab3" runat="server" onclick="showTab(3)">General</li>
        <li id="actionTab4" runat="server" onclick="showTab(4)">Field settings</li>
        <li id="actionTab5" runat="server" onclick="showTab(5)">Commerce</li>
        <li id="actionTab6" runat="server" onclick="showTab(6)">Clean up</li>
        <li id="actionTab7" runat="server" onclick="showTab(7)">Notifications</li>
        <li id="actionTab9" runat="server" onclick="showTab(9)">Wizard defaults</li>
        <li id="actionTab10" runat="server" onclick="showTab(10)">Run scheduler</li>
        <li id="actionTab11" runat="server" onclick="showTab(11)">Import</li>
        <li id="actionTab12" runat="server" onclick="showTab(12)">Dashboard</li>
        <li id="actionTab13" runat="server" onclick="showTab(13)">Preview and logging</li>
        <li id="actionTab14" runat="server" onclick="showTab(14)">Auto submission</li>
        <li id="actionTab15" runat="server" onclick="showTab(15)">Watch log</li>
    </ul>

    <div class="tab" id="tab1">
    <asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus1" runat="server" /> <asp:Label ID="lblErrorStatus1" runat="server" ForeColor="Red" /><br />
        <label>Project Director Url</label><asp:TextBox ID="txtURL" runat="server" /><br />
        <label>User Id</label><asp:TextBox ID="txtUsername" runat="server" /><br />
        <label>Password</label><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
        <label>Basic Auth Username</label><asp:TextBox ID="basicAuthUser" runat="server" /><br />
        <label>Basic Auth Password</label><asp:TextBox ID="basicAuthPassword" runat="server" TextMode="Password" /><br />
        <label>Submission prefix</label><asp:TextBox ID="txtPrefix" runat="server" /><br />
        <label>Classifier</label><asp:TextBox ID="txtFileFormat" runat="server" />
        <asp:Label ID="msgFileFormatIncorrect" runat="server" Visible="false" ForeColor="Red" Text="Classifier not supported" /><br />
        <label>Max items per submission</label><asp:TextBox ID="txtMaxPerSub" runat="server" />
        <asp:CompareValidator ID="CompareValidator2" runat="server" ControlToValidate="txtMaxPerSub" Operator="DataTypeCheck" Type="Integer" ValidationGroup="tab1" ErrorMessage="Must be a number" /><br />
        <label>Retrieval batch size</label><asp:TextBox ID="txtMaxTargets" runat="server" />
        <asp:CompareValidator ID="maxTargetsCV" runat="server" ControlToValidate="txtMaxTargets" Operator="DataTypeCheck" Type="Integer" ValidationGroup="tab1" ErrorMessage="Must be a number" /><br />
        <label>User agent</label><asp:TextBox ID="txtUserAgent" runat="server" /><br />
        <label>User agent as identifier</label><asp:CheckBox ID="userAgentIdentifier" runat="server" /><br />
        <asp:Button ID="btnSave1" runat="server" Text="Save and test connection" OnClick="btnSave1_Click" ValidationGroup="tab1" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab2">
        <asp:GridView ID="GridView2" runat="server" AutoGenerateColumns="false" DataKeyNames="Id" EmptyDataText="No language mappings">
            <Columns>
                <asp:TemplateField HeaderText="Delete"><ItemTemplate><asp:CheckBox ID="chkDelete" runat="server" /></ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="EPiLanguage" HeaderText="EPiServer language" />
                <asp:BoundField DataField="EPiLanguageLocale" HeaderText="EPiServer locale" />
                <asp:BoundField DataField="PDLanguage" HeaderText="TalbeRio language" />
                <asp:BoundField DataField="PDLanguageLocale" HeaderText="TalbeRio locale" />
                <asp:BoundField DataField="isSource" HeaderText="Source" />
                <asp:BoundField DataField="isTarget" HeaderText="Target" />
                <asp:BoundField DataField="Reviewers" HeaderText="Reviewers" />
            </Columns>
        </asp:GridView>
        <asp:Button ID="btnDelete2" runat="server" Text="Delete checked" OnClick="btnDelete2_Click" /><br />
        <label>EPiServer language</label><asp:DropDownList ID="lstSource" runat="server" /><br />
        <label>TalbeRio locale</label><asp:DropDownList ID="lstTargets" runat="server" /><br />
        <label>Available as source</label><asp:CheckBox ID="chkAvSource" runat="server" Checked="true" /><br />
        <label>Available as target</label><asp:CheckBox ID="chkAvTarget" runat="server" Checked="true" /><br />
        <label>Reviewers (e-mails)</label><asp:TextBox ID="txtEmailReviewers" runat="server" /><br />
        <asp:Button ID="btnAdd2" runat="server" Text="Add mapping" OnClick="btnAdd2_Click" />
    </div>

    <div class="tab" id="tab3">
    <asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus3" runat="server" /><br />
        <label>Scheduler user</label><asp:TextBox ID="txtSchedulerUser" runat="server" /><br />
        <label>Gadget roles (comma-separated)</label><asp:TextBox ID="txtGrantedRoles" runat="server" /><br />
        <label>Submit</label><asp:DropDownList ID="lstSubmitType" runat="server" /><br />
        <label>Retrieve by</label><asp:DropDownList ID="lstRetrieveType" runat="server" /><br />
        <label>Ticket not found</label><asp:DropDownList ID="lstTicketNotFound" runat="server" /><br />
        <label>Keep data on uninstall</label><asp:CheckBox ID="chkKeepOnUninstall" runat="server" /><br />
        <label>Allow cancel</label><asp:CheckBox ID="chkAllowCancel" runat="server" /><br />
        <label>Handle published targets</label><asp:CheckBox ID="chkHandlePublished" runat="server" /><br />
        <label>Log level</label><asp:DropDownList ID="lstLogLevel" runat="server" /><br />
        <asp:Button ID="btnSave3" runat="server" Text="Save" OnClick="btnSave3_Click" /><br />
        <label>Archive finished before (M/d/yyyy)</label><asp:TextBox ID="txtArchiveDate" runat="server" onchange="copyTo(this, 'txtArchiveDateHidden')" />
        <asp:TextBox ID="txtArchiveDateHidden" runat="server" CssClass="hidden" />
        <asp:Button ID="btnArchive" runat="server" Text="Archive" OnClick="btnArchive_Click" />
    </ContentTemplate></asp:UpdatePanel>
    <asp:UpdatePanel ID="UpdatePanel2" runat="server"><ContentTemplate>
        <asp:Button ID="btnDwnlLog" runat="server" Text="Download log" /> <asp:Label ID="logNameDownload" runat="server" /><br />
        <asp:Button ID="btnDumpDb" runat="server" Text="Dump DB to log" OnClick="btnDump_Click" />
        <asp:TextBox ID="txtLog" runat="server" CssClass="hidden" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab4">
        <label>Content type</label><asp:DropDownList ID="pageTypeList" runat="server" AutoPostBack="true" OnSelectedIndexChanged="pageTypeChanged" />
        <asp:Button ID="syncButton" runat="server" Text="Collect properties" OnClick="btnSync_Click" />
        <asp:GridView ID="pagePropsGrid" runat="server" AutoGenerateColumns="false" DataKeyNames="propertyId">
            <Columns>
                <asp:TemplateField HeaderText="Translatable"><ItemTemplate>
                    <asp:CheckBox ID="chkTranslate" runat="server" AutoPostBack="true" OnCheckedChanged="chkTranslate_changed" Checked='<%# Eval("translatable") %>' />
                </ItemTemplate></asp:TemplateField>
                <asp:BoundField DataField="displayName" HeaderText="Property" />
                <asp:BoundField DataField="name" HeaderText="Name" />
                <asp:BoundField DataField="type" HeaderText="Type" />
                <asp:BoundField DataField="localized" HeaderText="Culture specific" />
                <asp:BoundField DataField="prevent" HeaderText="Prevent translation" />
                <asp:BoundField DataField="stringLength" HeaderText="Max length" />
            </Columns>
        </asp:GridView>
    </div>

    <div class="tab" id="tab5">
    <asp:UpdatePanel ID="UpdatePanel5" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus5" runat="server" /><br />
        <label>Commerce project</label><asp:DropDownList ID="lstCommProject" runat="server" /><br />
        <asp:Label ID="Label2" runat="server" Text="Commerce classifier" AssociatedControlID="lstCommFileFormat" /><asp:DropDownList ID="lstCommFileFormat" runat="server" /><br />
        <asp:Button ID="btnSave5" runat="server" Text="Save" OnClick="btnSave5_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab6">
    <asp:UpdatePanel ID="UpdatePanel6" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus6" runat="server" /> <asp:Label ID="lblErorrStatus6" runat="server" ForeColor="Red" /><br />
        <asp:Label ID="lblProjects" runat="server" /> <asp:Label ID="lblProjectItems" runat="server" /> <asp:Label ID="lblItemDatas" runat="server" /><br />
        <asp:RadioButton ID="cleanType1" runat="server" GroupName="cleanType" Text="All submissions" /><br />
        <asp:RadioButton ID="cleanType2" runat="server" GroupName="cleanType" Text="Active submissions" /><br />
        <asp:RadioButton ID="cleanTypeHistory" runat="server" GroupName="cleanType" Text="History submissions" /><br />
        <asp:RadioButton ID="cleanTypeOld" runat="server" GroupName="cleanType" Text="Submissions created before (M/d/yyyy)" />
        <asp:TextBox ID="cleanOldDate" runat="server" onchange="copyTo(this, 'cleanOldDateHidden')" /><asp:TextBox ID="cleanOldDateHidden" runat="server" CssClass="hidden" /><br />
        <asp:RadioButton ID="cleanType3" runat="server" GroupName="cleanType" Text="Submissions created after (M/d/yyyy)" />
        <asp:TextBox ID="cleanDate" runat="server" onchange="copyTo(this, 'cleanDateHidden')" /><asp:TextBox ID="cleanDateHidden" runat="server" CssClass="hidden" /><br />
        <asp:RadioButton ID="cleanByStatus" runat="server" GroupName="cleanType" Text="Submissions with status" /><asp:DropDownList ID="lstCleanSubStatuses" runat="server" /><br />
        <asp:RadioButton ID="cleanBySubId" runat="server" GroupName="cleanType" Text="Submission id" /><asp:TextBox ID="cleanSubId" runat="server" /><br />
        <asp:RadioButton ID="cleanType4" runat="server" GroupName="cleanType" Text="Job id" /><asp:TextBox ID="cleanProjectId" runat="server" /><br />
        <asp:RadioButton ID="cleanType5" runat="server" GroupName="cleanType" Text="Item id" /><asp:TextBox ID="cleanItemId" runat="server" /><br />
        <label>Password</label><asp:TextBox ID="cleanPassword" runat="server" TextMode="Password" /><br />
        <asp:Button ID="btnClearDB" runat="server" Text="Clean" OnClick="btnCleanDB_Click" />
        <asp:Button ID="btnRemap" runat="server" Text="Remap stores" OnClick="btnRemap_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab7">
    <asp:UpdatePanel ID="UpdatePanel7" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus7" runat="server" /> <asp:Label ID="lblErorrStatus7" runat="server" ForeColor="Red" /><br />
        <label>SMTP host</label><asp:TextBox ID="txtSmtpHost" runat="server" /><br />
        <label>SMTP port</label><asp:TextBox ID="txtSmtpPort" runat="server" />
        <asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="txtSmtpPort" Operator="DataTypeCheck" Type="Integer" ValidationGroup="tab7" ErrorMessage="Must be a number" /><br />
        <label>SMTP login</label><asp:TextBox ID="txtSmtpLogin" runat="server" /><br />
        <label>SMTP password</label><asp:TextBox ID="txtSmtpPass" runat="server" TextMode="Password" /><br />
        <label>Enable SSL</label><asp:CheckBox ID="chkEnableSSL" runat="server" /><br />
        <label>Recipients</label><asp:TextBox ID="txtMailRecepients" runat="server" /><br />
        <label>Send error mails</label><asp:CheckBox ID="chkSendError" runat="server" /><br />
        <label>Send success mails</label><asp:CheckBox ID="chkSendSuccess" runat="server" /><br />
        <asp:Button ID="btnSave7" runat="server" Text="Save" OnClick="btnSave7_Click" ValidationGroup="tab7" />
        <asp:Button ID="btnTestEmail" runat="server" Text="Send test mail" OnClick="btnTestEmail_Click" ValidationGroup="tab7" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab9">
    <asp:UpdatePanel ID="UpdatePanel9" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus9" runat="server" /> <asp:Label ID="lblErorrStatus9" runat="server" ForeColor="Red" /><br />
        <label>Project</label><asp:DropDownList ID="lstCmsProject" runat="server" /><br />
        <label>Default source</label><asp:DropDownList ID="lstDefSource" runat="server" /><br />
        <label>Job locale as default</label><asp:CheckBox ID="jobLocaleAsDefault" runat="server" /><br />
        <label>Due date (M/d/yyyy or +N[d|m|h])</label><asp:TextBox ID="txtDefDueDate" runat="server" OnTextChanged="txtDefDueDate_TextChanged" onchange="copyTo(this, 'txtDefDueDateHidden')" />
        <asp:TextBox ID="txtDefDueDateHidden" runat="server" CssClass="hidden" />
        <asp:Label ID="lblDefDueDateError" runat="server" ForeColor="Red" Text="Incorrect due date" Visible="false" /><br />
        <label>Include children</label><asp:CheckBox ID="chkIncludeChild" runat="server" /><br />
        <label>Exclude expired children</label><asp:CheckBox ID="chkExcludeExpiredChild" runat="server" /><br />
        <label>Include referenced</label>
        <asp:CheckBox ID="chkIncludeRefBlocks" runat="server" Text="Blocks" /> <asp:CheckBox ID="chkIncludeRefPages" runat="server" Text="Pages" />
        <asp:CheckBox ID="chkIncludeRefProducts" runat="server" Text="Products" /> <asp:CheckBox ID="chkIncludeRefNodes" runat="server" Text="Nodes" />
        <asp:CheckBox ID="chkIncludeRefMedia" runat="server" Text="Media" /><br />
        <label>Exclude expired references</label><asp:CheckBox ID="chkExcludeExpiredRefs" runat="server" /><br />
        <label>Depth of references</label><asp:TextBox ID="txtRefDepth" runat="server" /><br />
        <asp:Label ID="chkProdVarsLbl" runat="server" Text="Include product variations" AssociatedControlID="chkProdVars" /><asp:CheckBox ID="chkProdVars" runat="server" /><br />
        <label>Include unchanged</label><asp:CheckBox ID="chkInclUnchanged" runat="server" /><br />
        <label>Include expired source</label><asp:CheckBox ID="chkInclExpiredSource" runat="server" /><br />
        <label>Include expired target</label><asp:CheckBox ID="chkInclExpiredTarget" runat="server" /><br />
        <label>Don't cancel on resend</label><asp:CheckBox ID="chkNotCancelIfResend" runat="server" /><br />
        <label>Post-translation action</label><asp:DropDownList ID="ddlPostTranslationAction" runat="server" /><br />
        <label>Disable content tree</label><asp:CheckBox ID="chkDisableTree" runat="server" /><br />
        <label>Disable catalog tree</label><asp:CheckBox ID="chkDisableTreeCom" runat="server" /><br />
        <asp:Label ID="Label1" runat="server" Text="Non-translatable content types" /><br />
        <asp:ListBox ID="lstNTSource" runat="server" SelectionMode="Multiple" Rows="6" />
        <asp:Button ID="Button1" runat="server" Text="&gt;&gt;" OnClick="btnNTSA_Click" />
        <asp:Button ID="Button2" runat="server" Text="&gt;" OnClick="btnNTSS_Click" />
        <asp:Button ID="Button4" runat="server" Text="&lt;" OnClick="btnNTRS_Click" />
        <asp:Button ID="Button5" runat="server" Text="&lt;&lt;" OnClick="btnNTRA_Click" />
        <asp:ListBox ID="lstNTTarget" runat="server" SelectionMode="Multiple" Rows="6" /><br />
        <label>Hide non-translatable contents</label><asp:CheckBox ID="chkHideNTTargets" runat="server" /><br />
        <asp:Button ID="btnSave9" runat="server" Text="Save" OnClick="btnSave9_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab10">
    <asp:UpdatePanel ID="UpdatePanel10" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus10" runat="server" /> <asp:Label ID="lblErorrStatus10" runat="server" ForeColor="Red" /><br />
        <asp:CheckBox ID="chkSchedSend" runat="server" Text="Send" />
        <asp:CheckBox ID="chkSchedRetrieve" runat="server" Text="Retrieve" />
        <asp:CheckBox ID="chkSchedCancel" runat="server" Text="Cancel" /><br />
        <asp:Button ID="btnSave10" runat="server" Text="Run now" OnClick="btnSave10_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab11">
    <asp:UpdatePanel ID="UpdatePanel11" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus11" runat="server" /> <asp:Label ID="lblErrorStatus11" runat="server" ForeColor="Red" /><br />
        <label>Properties not to import</label><asp:TextBox ID="txtExclude" runat="server" /><br />
        <label>Referenced content version</label><asp:DropDownList ID="lstRefStatus" runat="server" /><br />
        <label>Group blocks</label><asp:CheckBox ID="chkGroupBlocks" runat="server" /><br />
        <label>Group parent blocks</label><asp:CheckBox ID="chkGroupParentBlocks" runat="server" /><br />
        <label>Export errors</label><asp:DropDownList ID="lstExportErrors" runat="server" /><br />
        <label>Non-translatable content</label><asp:DropDownList ID="lstNTCreate" runat="server" /><br />
        <label>Copy properties from</label><asp:DropDownList ID="lstCopyProps" runat="server" /><br />
        <label>Copy URL segment</label><asp:DropDownList ID="lstCopyUrl" runat="server" /><br />
        <label>Copy simple address</label><asp:DropDownList ID="lstSimpleAddress" runat="server" /><br />
        <label>Fallback</label><asp:DropDownList ID="lstCopyFallback" runat="server" /><br />
        <label>What to copy</label><asp:DropDownList ID="lstWhatToCopy" runat="server" /><br />
        <label>Deleted source content</label><asp:DropDownList ID="lstNEContent" runat="server" /><br />
        <label>Save imported as</label><asp:DropDownList ID="lstSaveStatus" runat="server" /><br />
        <label>XHTML import</label><asp:DropDownList ID="lstXhtmlImport" runat="server" /><br />
        <asp:Button ID="btnSave11" runat="server" Text="Save" OnClick="btnSave11_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab12">
    <asp:UpdatePanel ID="UpdatePanel12" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus12" runat="server" /> <asp:Label ID="lblErrorStatus12" runat="server" ForeColor="Red" /><br />
        <label>Jobs per dashboard page</label><asp:TextBox ID="txtDashboardPaging" runat="server" /><br />
        <asp:Button ID="btnSave12" runat="server" Text="Save" OnClick="btnSave12_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab13">
    <asp:UpdatePanel ID="UpdatePanel13" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus13" runat="server" /> <asp:Label ID="lblErrorStatus13" runat="server" ForeColor="Red" /><br />
        <label>Connect Url</label><asp:TextBox ID="txtPssUrl" runat="server" /><br />
        <label>Api key</label><asp:TextBox ID="txtPssApiKey" runat="server" TextMode="Password" /><br />
        <label>Connector id</label><asp:TextBox ID="txtPssConnector" runat="server" /><br />
        <label>Enable preview</label><asp:CheckBox ID="chkPssAllow" runat="server" /><br />
        <label>Clean up previews</label><asp:CheckBox ID="chkPssCleanup" runat="server" /><br />
        <label>Remote logging</label><asp:CheckBox ID="chkGccLogging" runat="server" /><br />
        <label>Logger origin</label><asp:TextBox ID="txtGccOrigin" runat="server" /><br />
        <label>Remote log level</label><asp:DropDownList ID="lstGccLogLevel" runat="server" /><br />
        <asp:Button ID="btnSave13" runat="server" Text="Save and check connection" OnClick="btnSave13_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab14">
    <asp:UpdatePanel ID="UpdatePanel4" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus14" runat="server" /> <asp:Label ID="lblErrorStatus14" runat="server" ForeColor="Red" /><br />
        <asp:HiddenField ID="txtAutoProjectLangs" runat="server" />
        <asp:HiddenField ID="txtAutoLangMap" runat="server" />
        <label>Enabled</label><asp:CheckBox ID="chkAutoSubEnabled" runat="server" /><br />
        <div id="autoSubSettings">
        <label>Project</label><asp:DropDownList ID="lstAutoSubProject" runat="server" /><br />
        <label>Source</label><asp:DropDownList ID="lstAutoSubSource" runat="server" /><br />
        <label>Targets</label><asp:ListBox ID="lstAutoSubTarget" runat="server" SelectionMode="Multiple" /><br />
        <label>Due date (M/d/yyyy or +N[d|m|h])</label><asp:TextBox ID="txtAutoSubDue" runat="server" OnTextChanged="txtAutoSubDueDate_TextChanged" onchange="copyTo(this, 'txtAutoSubDueHidden')" />
        <asp:TextBox ID="txtAutoSubDueHidden" runat="server" CssClass="hidden" />
        <asp:Label ID="txtAutoSubDueIncorrect" runat="server" ForeColor="Red" Text="Incorrect due date" Visible="false" /><br />
        <label>Prefix</label><asp:TextBox ID="txtAutoSubPrefix" runat="server" /><br />
        <label>Include referenced</label>
        <asp:CheckBox ID="chkAutoSubRefBlocks" runat="server" Text="Blocks" /> <asp:CheckBox ID="chkAutoSubRefPages" runat="server" Text="Pages" />
        <asp:CheckBox ID="chkAutoSubRefProduct" runat="server" Text="Products" /> <asp:CheckBox ID="chkAutoSubRefNodes" runat="server" Text="Nodes" />
        <asp:CheckBox ID="chkAutoSubRefMedia" runat="server" Text="Media" /><br />
        <label>Depth of references</label><asp:TextBox ID="txtAutoSubRefDepth" runat="server" /><br />
        <label>Include unchanged</label><asp:CheckBox ID="chkAutoSubUnchanged" runat="server" /><br />
        <label>Post-translation action</label><asp:DropDownList ID="lstAutoSubPostTrans" runat="server" /><br />
        </div>
        <asp:Button ID="btnSave14" runat="server" Text="Save" OnClick="btnSave14_Click" />
    </ContentTemplate></asp:UpdatePanel>
    </div>

    <div class="tab" id="tab15">
    <asp:UpdatePanel ID="UpdatePanel8" runat="server"><ContentTemplate>
        <asp:Label ID="lblStatus15" runat="server" /> <asp:Label ID="lblErrorStatus15" runat="server" ForeColor="Red" /><br />
        <label>Lines to keep</label><asp:TextBox ID="txtLastLogSize" runat="server" /><br />
        <label>Order</label><asp:DropDownList ID="lstLogSort" runat="server" /><br />
        <asp:Button ID="btnSave15" runat="server" Text="Start Watching Log" OnClick="btnSave15_Click" />
        <asp:Timer ID="LogTimer" runat="server" Interval="3000" Enabled="false" OnTick="refreshLog" />
        <asp:GridView ID="GridView1" runat="server" AutoGenerateColumns="false">
            <Columns>
                <asp:BoundField DataField="Date" HeaderText="Date" />
                <asp:BoundField DataField="Level" HeaderText="Level" />
                <asp:BoundField DataField="Message" HeaderText="Message" />
            </Columns>
        </asp:GridView>
    </ContentTemplate></asp:UpdatePanel>
    </div>
</form>
</body>
</html>
