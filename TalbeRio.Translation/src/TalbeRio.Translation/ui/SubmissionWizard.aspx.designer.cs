namespace TalbeRio.Translation.ui
{
    public partial class SubmissionWizard
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label sessionWorkId;
        protected System.Web.UI.ScriptManager ScriptManager1;
        protected System.Web.UI.Timer Timer1;
        protected System.Web.UI.HtmlControls.HtmlGenericControl overlay;
        protected System.Web.UI.WebControls.Label statusLbl2;
        protected System.Web.UI.WebControls.Label newPageLabel;
        protected System.Web.UI.WebControls.Label breadCrumbs;
        protected System.Web.UI.WebControls.Button StepNextButton;
        protected System.Web.UI.WebControls.Button StepPreviousButton;
        protected System.Web.UI.WebControls.Button FinishButton;
        protected System.Web.UI.WebControls.TextBox submissionName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.CheckBox pushToPD;
        protected System.Web.UI.WebControls.CheckBox skipSecondStep;
        protected System.Web.UI.WebControls.Wizard Wizard1;
        protected System.Web.UI.WebControls.WizardStep ProjectSetting;
        protected System.Web.UI.WebControls.DropDownList projectsList;
        protected System.Web.UI.WebControls.TextBox txtDate;
        protected System.Web.UI.HtmlControls.HtmlInputButton calButton;
        protected System.Web.UI.WebControls.Calendar calDate;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.DropDownList lstSourceContent;
        protected System.Web.UI.WebControls.TextBox txtUserName;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.CheckBox chkEnforce;
        protected System.Web.UI.WebControls.DropDownList lstSrcLang;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox targetLangAll;
        protected System.Web.UI.WebControls.CustomValidator targetLangsValidator;
        protected System.Web.UI.WebControls.Repeater targetLanguages;
        protected System.Web.UI.WebControls.CheckBox includeChildren;
        protected System.Web.UI.WebControls.CheckBox includeParents;
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox chkIncludeRef;
        protected System.Web.UI.WebControls.CheckBox includeBlocks;
        protected System.Web.UI.WebControls.CheckBox includePages;
        protected System.Web.UI.WebControls.CheckBox includeProducts;
        protected System.Web.UI.WebControls.CheckBox includeNodes;
        protected System.Web.UI.WebControls.CheckBox includeMedia;
        protected System.Web.UI.WebControls.TextBox txtRefDepth;
        protected System.Web.UI.WebControls.CheckBox includeVariations;
        protected System.Web.UI.WebControls.CheckBox isSkipContentArea;
        protected System.Web.UI.WebControls.CheckBox CheckDetection;
        protected System.Web.UI.WebControls.CheckBox excludeExpiredSource;
        protected System.Web.UI.WebControls.CheckBox excludeExpiredTarget;
        protected System.Web.UI.WebControls.CheckBox AutoPublish;
        protected System.Web.UI.WebControls.CheckBox isCancelExisting;
        protected System.Web.UI.WebControls.TextBox transInstruction;
        protected System.Web.UI.WebControls.WizardStep ProjectPages;
        protected System.Web.UI.WebControls.Label statusLbl;
        protected System.Web.UI.WebControls.GridView GridView1;
        protected System.Web.UI.WebControls.Label disableChkLbl;
        protected System.Web.UI.WebControls.Label existingLbl;
        protected System.Web.UI.WebControls.WizardStep ProjectFiles;
        protected System.Web.UI.WebControls.Label Label3;
    }
}
