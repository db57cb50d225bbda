using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// Code-behind of the fee type grid the fee grids of the process manager share: the fee types of
	/// the application type loaded under "ApplType" (of one class, or all), opened by a double click
	/// and deleted in the grid. A milestone's grid hides the add-on milestone column; a grid without
	/// an add handler only lists.
	/// </summary>
	public class ProjFeeTypeGrid : System.Web.UI.UserControl
	{
		#region Controls
		protected Grid gridFeeTypes;
		protected Button bAddFeeType;
		#endregion

		#region Properties
		/// <summary>The fee types shown: a class list of the application type's FeeTypes ("StandardFees"), or empty for all.</summary>
		public string FeeTypes { get; set; }

		/// <summary>The applet method that adds a fee type of the class; empty for a grid that only lists.</summary>
		public string AddMethod { get; set; }

		/// <summary>True for the grid of a milestone.</summary>
		public bool Milestone { get; set; }
		#endregion

		#region Events
		/// <summary>Binds the grid and sets up its column and actions.</summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			gridFeeTypes.Bind = "ApplType.FeeTypes" + (string.IsNullOrEmpty(FeeTypes) ? "" : "." + FeeTypes);
			gridFeeTypes.Columns.Find(delegate(GridColumn c) { return c.ID == "gcProcess1"; }).Hidden = Milestone;
			bAddFeeType.CallMethod = AddMethod;
			bAddFeeType.Visible = gridFeeTypes.AllowDelete = !string.IsNullOrEmpty(AddMethod);
			if (!bAddFeeType.Visible)
			{
				gridFeeTypes.OnDoubleClick = null;
			}
		}
		#endregion
	}
}
