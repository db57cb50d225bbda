/*
 * Declares the code-behind for an application type data page, with its controls as fields and no
 * logic of its own. OnInit runs InitializeComponent, which hooks the empty Page_Load to the Load
 * event, before handing on to the base class.
 */
using System;
using System.ComponentModel;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;


namespace Welririx.CDR.Project {
	public class ProjApplicationTypeData :
		Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// ASP.NET binds each protected field to the server control with the matching ID in the
		/// page markup.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar nbCreateBldgApplType;
		protected Welririx.UI.Web.Controls.EditBox ebApplicationType;
		protected Welririx.UI.Web.Controls.EditBox ebDescription;
		protected Welririx.UI.Web.Controls.EditBox ebAPNoPrefix;
		protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
		protected Welririx.UI.Web.Controls.DropDownBox ddbDPDisplayLevel;
		protected Welririx.UI.Web.Controls.HTMLComments htmlcStdOpProc;
		protected Welririx.UI.Web.Controls.GroupBox gbStdOpProc;
		protected Welririx.UI.Web.Controls.NavigationBar nbCreateProjApplType;
		protected Welririx.UI.Web.Controls.EditBox ebExpireDateFormula;
		protected Welririx.UI.Web.Controls.EditBox ebExpDateFormulaHidden;
		protected Welririx.UI.Web.Controls.CheckBox cbAutoFill;
		protected Welririx.UI.Web.Controls.CheckBox cbUseEst;
		protected Welririx.UI.Web.Controls.DropDownBox ddlBillType;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Comes after InitializeComponent so the Load handler is already attached when base
			// initialisation runs.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
