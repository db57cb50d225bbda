using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the fee type form the four fee type pages share: it shows the parts of the
	/// page's fee class and points the amount buttons at the swap handler of that class. The parts
	/// of the other classes stay in the form, hidden, so that the save reads every field.
	/// </summary>
	public class ProjFeeSetupForm : System.Web.UI.UserControl
	{
		#region Controls
		protected GroupBox gbAtCost;
		protected GroupBox gbInitialDeposit;
		protected GroupBox gbAdditionalDeposit;
		protected Button bFeeQty;
		protected Button bFeeValue;
		#endregion

		#region Properties
		/// <summary>The class of fee type the page sets up.</summary>
		public ApplicationFeeType FeeClass { get; set; }
		#endregion

		#region Events
		/// <summary>Shows the parts of the fee class; at-cost and additional deposit fees swap quantity and value together.</summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			gbAtCost.Visible = FeeClass == ApplicationFeeType.AtCostTimesMaterial;
			gbInitialDeposit.Visible = FeeClass == ApplicationFeeType.InitialDeposit;
			gbAdditionalDeposit.Visible = FeeClass == ApplicationFeeType.AdditionalDeposit;
			if (FeeClass == ApplicationFeeType.AtCostTimesMaterial || FeeClass == ApplicationFeeType.AdditionalDeposit)
			{
				bFeeQty.CallMethod = bFeeValue.CallMethod = FeeClass == ApplicationFeeType.AtCostTimesMaterial ? "OnAtCostFeeQtyValueSwap" : "OnAdditionalDepositQtyValueSwap";
			}
		}
		#endregion
	}
}
