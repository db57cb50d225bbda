using System;

using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CDR.Project
{
	/// <summary>
	/// The base of the module's pick lists: a popup that lists the rows of one kind of object (the
	/// milestones, condition types, fee types ... of an application type, or the formulas of an
	/// event) in the view ProjListPopup.ascx and closes with the grid's state, the picked rows
	/// selected. Blank rows (key 1) are not listed.
	/// </summary>
	public abstract class ProjListPopupApplet : SearchApplet
	{
		#region Constants
		/// <summary>The application type key that stands for any type.</summary>
		protected const int AnyApplicationType = 1;
		#endregion

		#region Fields
		private readonly string m_ObjectName;
		private readonly string m_KeyProperty;
		private readonly string m_KeyColumn;
		private readonly string[,] m_Columns;
		#endregion

		/// <summary>
		/// A list of the rows of a class ("ApplicationProcessState"), read by its key property
		/// ("ProcessStateKey"), shown in the columns given as { ID, bind path from the class, header }
		/// (no header hides the column); the column keyColumn holds a row's key (the grid's SelectedKey).
		/// </summary>
		protected ProjListPopupApplet(string objectName, string keyProperty, string keyColumn, string[,] columns)
		{
			m_ObjectName = objectName;
			m_KeyProperty = keyProperty;
			m_KeyColumn = keyColumn;
			m_Columns = columns;
		}

		#region Properties
		/// <summary>The application whose objects the bind paths name.</summary>
		protected virtual string Application
		{
			get { return "CDR.Project"; }
		}

		/// <summary>The application type whose rows are listed; 1 for any type.</summary>
		protected int ApplicationTypeKey
		{
			get { return Converter.CastToInt(GetStateValue("ApplicationTypeKey")); }
		}
		#endregion

		#region Opening
		/// <summary>Opens the list of the rows of an application type (1 for any), one or several to pick.</summary>
		public Result InitView(bool multiSelect, int applicationTypeKey)
		{
			SaveStateValue("MultiSelect", multiSelect);
			SaveStateValue("ApplicationTypeKey", applicationTypeKey);
			return InitView(true, true, PagePath + "/ProjListPopup.ascx", new DBOperativeCollection());
		}

		/// <summary>Gives the view's frame and grid this list's application, columns and selection.</summary>
		public void SetUpView(SearchGridLayout layout, Grid grid)
		{
			layout.Application = Application;
			grid.KeyColumn = m_KeyColumn;
			grid.MultiSelect = true.Equals(GetStateValue("MultiSelect"));
			for (int i = 0; i < m_Columns.GetLength(0); i++)
			{
				string header = m_Columns[i, 2];
				grid.Columns.Add(new GridColumn { ID = m_Columns[i, 0], Bind = m_ObjectName + "." + m_Columns[i, 1], HeaderText = header, Hidden = header == null });
			}
		}
		#endregion

		#region Search
		/// <summary>The conditions of the list besides the key; by default the application type, unless any.</summary>
		protected virtual void AddConditions(DBOperativeCollection wheres)
		{
			if (ApplicationTypeKey > AnyApplicationType)
			{
				wheres.Add(new IDOperativeByCommonID(Application, m_ObjectName + ".ApplicationType", ComparisonOperator.Equal, ApplicationTypeKey));
			}
		}

		protected override Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			wheres = wheres ?? new DBOperativeCollection();
			wheres.Add(new IDOperativeByCommonID(Application, m_ObjectName + "." + m_KeyProperty, ComparisonOperator.GreaterThan, 1));
			AddConditions(wheres);
			return base.PerformSearch(wheres, substitute);
		}

		protected override void CleanUpStateSettings()
		{
			ClearStateValue("MultiSelect");
			ClearStateValue("ApplicationTypeKey");
			base.CleanUpStateSettings();
		}
		#endregion
	}
}
