// Stand-in for the framework: a search popup. The edit boxes of its view's SearchGridLayout are
// the search fields (Bind = the property path searched, in form order); OnSearch turns them into
// Like conditions for PerformSearch, whose base runs the query and fills the view's result grid
// (columns bound to property paths); OnSelect closes the popup with the result grid's state.
using System;
using System.Linq;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>
	/// A popup that searches and returns the picked row.
	/// </summary>
	public abstract class SearchApplet : ChildVisualApplet
	{
		#region Opening
		protected Result InitView(bool modal, string viewPath)
		{
			return InitView(modal, false, viewPath, null);
		}

		/// <summary>Opens the search view; with autoSearch the search runs when the view first loads.</summary>
		protected Result InitView(bool modal, bool autoSearch, string viewPath, DBOperativeCollection initialWheres)
		{
			SaveStateValue("__AutoSearch", autoSearch);
			return modal ? OpenModalWindow(viewPath, 0, 0, null) : SetViewPage(viewPath);
		}

		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			if (result.IsSuccess && true.Equals(GetStateValue("__AutoSearch")))
			{
				result += PerformSearch(new DBOperativeCollection(), false);
			}
			return result;
		}
		#endregion

		#region Browser-callable methods
		/// <summary>Searches with the values of the search fields.</summary>
		public Result OnSearch()
		{
			DBOperativeCollection wheres = new DBOperativeCollection();
			SearchGridLayout layout = AppletHost.AllControls(VContext.Page).OfType<SearchGridLayout>().FirstOrDefault();
			foreach (EditBox field in AppletHost.AllControls(layout).OfType<EditBox>())
			{
				if (!string.IsNullOrEmpty(field.Bind))
				{
					wheres.Add(new IDOperativeByCommonID(layout.Application, field.Bind, ComparisonOperator.Like, field.Text));
				}
			}
			return PerformSearch(wheres, false);
		}

		/// <summary>Closes the popup with the result grid's state (its selected row).</summary>
		public Result OnSelect()
		{
			Grid grid = ResultGrid;
			return grid == null || grid.State.SelectedRows.Count == 0 ? Result.Success : CloseModalView(grid.State);
		}
		#endregion

		#region Search
		/// <summary>Runs the query and shows its rows in the result grid.</summary>
		protected virtual Result PerformSearch(DBOperativeCollection wheres, bool substitute)
		{
			Grid grid = ResultGrid;
			if (grid == null)
			{
				return Result.Success;
			}
			SearchGridLayout layout = AppletHost.AllControls(VContext.Page).OfType<SearchGridLayout>().FirstOrDefault();
			string application = layout == null ? "CDR.Project" : layout.Application;
			SqlBuilder builder = new SqlBuilder(CurrentUser.GetProvider());
			builder.InitializeQuery();
			builder.SetAllWhereOperatives(wheres);
			foreach (GridColumn column in grid.Columns)
			{
				builder.AddSelectColumn(application, column.Bind);
			}
			if (grid.Columns.Count > 0)
			{
				builder.AddOrderBy(application, grid.Columns[0].Bind);
			}
			DataSetPager result;
			Result found = builder.ExecuteSql(out result);
			if (found.IsSuccess)
			{
				grid.State.AddData(result.Tables[0]);
			}
			return found;
		}

		private Grid ResultGrid
		{
			get { return AppletHost.AllControls(VContext.Page).OfType<Grid>().FirstOrDefault(); }
		}
		#endregion
	}
}
