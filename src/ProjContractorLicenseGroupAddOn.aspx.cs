using System;
using System.ComponentModel;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.Project
{
	/// <summary>
	/// Add-on variant of the contractor license group page. It uses the same header title and the
	/// same field-to-control ID binding.
	/// </summary>
	public class ProjContractorLicenseGroupAddOn :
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
		protected Welririx.UI.Web.Controls.NavigationBar NBProjContractorLicenseGroupAddOn;

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.HeaderTitle = "ProjectApplicationWorkflowApplet";
		}
		#region Web Form Designer generated code

		/// <summary>
		/// The header title is set here as well as in Page_Load, and the Load handler is wired
		/// before base.OnInit.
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
