using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The grid of the detail types of one kind under an application type or a milestone; the
	/// ProjApplicationDetails, ProjReviewDetails and ProjInspectionDetails views place it, their AddOn
	/// forms (at an application type) with the add-on milestone column (gridColumn5).
	/// </summary>
	public class ProjDetailTypesGrid : UserControl
	{
		protected Literal ltTitle;
		protected NavigationBar nbDetailTypes;
		protected Grid gridDetails;

		/// <summary>The kind of detail type: Application, Review or Inspection.</summary>
		public string Kind { get; set; }

		/// <summary>True at an application type: the add-on milestone column shows.</summary>
		public bool AddOn { get; set; }

		/// <summary>Names the grid, its collection, its handlers and its key and type columns after the kind.</summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			ltTitle.Text = Kind + " Details";
			nbDetailTypes.Items[0].Method = "OnCreate" + Kind + "DetailType";
			gridDetails.ID = "grid" + Kind + "Details";
			gridDetails.Bind = Kind + "DetailTypes";
			gridDetails.OnRowSelected = "OnEdit" + Kind + "DetailType";
			gridDetails.OnRowDelete = "OnDelete" + Kind + "DetailType";
			gridDetails.Columns[0].Bind = Kind + "DetailTypeKey";
			gridDetails.Columns[2].Bind = Kind + "Type.Code";
			gridDetails.Columns[2].Hidden = Kind == "Application";
			gridDetails.Columns[4].Hidden = !AddOn;
		}
	}
}
