using System;
using System.ComponentModel;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.Project
{
	/// <summary>
	/// Contractor license group page. The header title is set both during init and on load, so it
	/// applies whichever runs last.
	/// </summary>
	public class ProjContractorLicenseGroup :
		Welririx.UI.Web.Controls.Page
	{
		protected Welririx.UI.Web.Controls.EditBox EBDescription;
		protected Welririx.UI.Web.Controls.EditBox EBAddOnConditionFormula;
		protected Welririx.UI.Web.Controls.EditBox ebAddOnCondHidden;
		protected Welririx.UI.Web.Controls.EditBox EBAddOnProcessState;
		protected Welririx.UI.Web.Controls.EditBox EBEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox EBExpireDate;
		protected Welririx.UI.Web.Controls.HTMLComments HTMLCComments;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.Grid gLicenseGroupTypes;
		protected Welririx.UI.Web.Controls.NavigationBar NBProjContractorLicenseGroup;

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.HeaderTitle = "ProjectApplicationWorkflowApplet";
		}
		#region Web Form Designer generated code

		/// <summary>
		/// InitializeComponent sets the header title and attaches Page_Load before base
		/// initialisation.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderTitle = "ProjectApplicationWorkflowApplet";
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
