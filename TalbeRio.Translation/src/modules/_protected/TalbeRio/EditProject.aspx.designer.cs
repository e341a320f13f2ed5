namespace TalbeRio.Translation
{
    public partial class EditProject
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Wizard Wizard1;

        protected global::System.Web.UI.WebControls.WizardStep ProjectSetting;

        protected global::System.Web.UI.WebControls.TextBox submissionName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;

        protected global::System.Web.UI.WebControls.TextBox txtUserName;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;

        protected global::System.Web.UI.WebControls.DropDownList lstSourceLanguage;

        protected global::System.Web.UI.WebControls.DropDownList projectsList;

        protected global::System.Web.UI.WebControls.TextBox txtDate;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton calButton;

        protected global::System.Web.UI.WebControls.Calendar calDate;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;

        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;

        protected global::System.Web.UI.WebControls.ListBox lstSource;

        protected global::System.Web.UI.WebControls.Button btnSelectsingletarget;

        protected global::System.Web.UI.WebControls.Button btnRemovesingletarget;

        protected global::System.Web.UI.WebControls.Button btnSelecttarget;

        protected global::System.Web.UI.WebControls.Button btnRemovetarget;

        protected global::System.Web.UI.WebControls.ListBox lstTarget;

        protected global::System.Web.UI.WebControls.TextBox transInstruction;

        protected global::System.Web.UI.WebControls.CheckBox includeChildren;

        protected global::System.Web.UI.WebControls.CheckBox includeBlocks;

        protected global::System.Web.UI.WebControls.CheckBox isSkipContentArea;

        protected global::System.Web.UI.WebControls.CheckBox CheckDetection;

        protected global::System.Web.UI.WebControls.CheckBox excludeExpired;

        protected global::System.Web.UI.WebControls.CheckBox AutoPublish;

        protected global::System.Web.UI.WebControls.CheckBox isCancelExisting;

        protected global::System.Web.UI.WebControls.Panel Panel2;

        protected global::System.Web.UI.WebControls.TextBox txtStart;

        protected global::System.Web.UI.WebControls.TextBox txtEnd;

        protected global::System.Web.UI.WebControls.CheckBox skipSecondStep;

        protected global::System.Web.UI.WebControls.WizardStep ProjectPages;

        protected global::System.Web.UI.WebControls.Repeater pagesToTranslate;

        protected global::System.Web.UI.WebControls.Panel Panel1;

        protected global::System.Web.UI.WebControls.Label disableChkLbl;

        protected global::System.Web.UI.WebControls.Label existingLbl;

        protected global::System.Web.UI.WebControls.WizardStep ProjectFiles;

        protected global::System.Web.UI.WebControls.Label Label3;
    }
}
