namespace TalbeRio.Translation.ui
{
	public partial class EditProject
	{
		protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;
		protected global::System.Web.UI.WebControls.Label sessionWorkId;
		protected global::System.Web.UI.ScriptManager ScriptManager1;
		protected global::System.Web.UI.Timer Timer1;
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl overlay;
		protected global::System.Web.UI.WebControls.Label statusLbl2;
		protected global::System.Web.UI.WebControls.Wizard Wizard1;
		protected global::System.Web.UI.WebControls.WizardStep ProjectSetting;
		protected global::System.Web.UI.WebControls.TextBox submissionName;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
		protected global::System.Web.UI.WebControls.TextBox txtUserName;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
		protected global::System.Web.UI.WebControls.DropDownList lstSourceContent;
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
		protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chkIncludeRef;
		protected global::System.Web.UI.WebControls.CheckBox includeBlocks;
		protected global::System.Web.UI.WebControls.CheckBox includePages;
		protected global::System.Web.UI.WebControls.CheckBox includeProducts;
		protected global::System.Web.UI.WebControls.CheckBox includeNodes;
		protected global::System.Web.UI.WebControls.CheckBox includeMedia;
		protected global::System.Web.UI.WebControls.CheckBox chkRefCA;
		protected global::System.Web.UI.WebControls.CheckBox chkRefRef;
		protected global::System.Web.UI.WebControls.CheckBox chkRefLinks;
		protected global::System.Web.UI.WebControls.TextBox txtRefDepth;
		protected global::System.Web.UI.WebControls.CheckBox includeVariations;
		protected global::System.Web.UI.WebControls.CheckBox isSkipContentArea;
		protected global::System.Web.UI.WebControls.CheckBox CheckDetection;
		protected global::System.Web.UI.WebControls.CheckBox excludeExpiredSource;
		protected global::System.Web.UI.WebControls.CheckBox excludeExpiredTarget;
		protected global::System.Web.UI.WebControls.CheckBox AutoPublish;
		protected global::System.Web.UI.WebControls.CheckBox isCancelExisting;
		protected global::System.Web.UI.WebControls.Panel Panel2;
		protected global::System.Web.UI.WebControls.TextBox txtStart;
		protected global::System.Web.UI.WebControls.TextBox txtEnd;
		protected global::System.Web.UI.WebControls.CheckBox skipSecondStep;
		protected global::System.Web.UI.WebControls.WizardStep ProjectPages;
		protected global::System.Web.UI.WebControls.Label statusLbl;
		protected global::System.Web.UI.WebControls.GridView GridView1;
		protected global::System.Web.UI.WebControls.Label disableChkLbl;
		protected global::System.Web.UI.WebControls.Label existingLbl;
		protected global::System.Web.UI.WebControls.WizardStep ProjectFiles;
		protected global::System.Web.UI.WebControls.Label Label3;
	}
}
