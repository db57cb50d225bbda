// Stand-in for the framework's common CDR layer: the applet bases of the CDR modules. Licensed
// parts (billing) stay closed: HasCDRBillingLicense asks the user's licences, which the stand-in
// never grants.
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CDR.CDRCommonApplet
{
	#region CDRBaseApplet
	/// <summary>
	/// The base of the CDR applets.
	/// </summary>
	public abstract class CDRBaseApplet : ChildVisualApplet
	{
		#region Properties
		/// <summary>How the applet's pages validate their controls.</summary>
		public PageValidationMode PageValidationMode { get; set; }

		/// <summary>True when the user holds the CDR billing licence.</summary>
		public bool HasCDRBillingLicense
		{
			get { return CurrentUser.HasLicense("CDR Billing"); }
		}

		/// <summary>True while an application type is being cloned (state "Action" is "Clone").</summary>
		public bool IsCloningApplication
		{
			get { return "Clone".Equals(GetStateValue("Action")); }
		}

		/// <summary>Marks the page as having no unsaved changes.</summary>
		public bool IsClean { get; set; }

		/// <summary>Applies the next command or swap to the whole window rather than a frame.</summary>
		public bool PerformToWindow { get; set; }
		#endregion

		#region Grid binding
		/// <summary>The request cycle's grid hooks: added and changed rows go through the Bind* methods.</summary>
		protected internal override Result RunGridHook(string action, GridState grid)
		{
			bool next;
			switch (action)
			{
				case "add":
					return BindAddedGridRows(grid, out next);
				case "change":
					return BindUpdatedGridRows(grid, out next);
				default:
					return DeleteGridRows(grid, grid.Bind);
			}
		}

		/// <summary>Adds the grid's added rows to the collection it is bound to, each cell into the property its column binds.</summary>
		protected virtual Result BindAddedGridRows(GridState grid, out bool bContinue)
		{
			bContinue = true;
			BindEdits(grid, false);
			return Result.Success;
		}

		/// <summary>Puts the grid's changed rows into the items of its collection with the same keys.</summary>
		protected virtual Result BindUpdatedGridRows(GridState grid, out bool bContinue)
		{
			bContinue = true;
			BindEdits(grid, false);
			return Result.Success;
		}

		/// <summary>Deletes the items of the grid's deleted rows: from the store and from the collection the grid is bound to.</summary>
		protected override Result DeleteGridRows(GridState grid)
		{
			Result result = Result.Success;
			IComponentCollection collection = BoundCollection(grid);
			foreach (object key in collection == null ? new ArrayList() : grid.DeletedKeys)
			{
				IComponent item = null;
				if (collection.FindByKey(key, ref item).IsSuccess && item != null)
				{
					result += item.Delete();
					collection.Remove(item);
				}
			}
			return result;
		}

		/// <summary>Puts the posted edits of the view's grids into the collections they are bound to (added rows become
		/// new items, changed rows change their items, deleted rows leave); nothing is stored.</summary>
		public Result SaveGridData()
		{
			foreach (object value in VContext.ControlValues.Values)
			{
				GridState grid = value as GridState;
				if (grid != null)
				{
					BindEdits(grid, true);
				}
			}
			return Result.Success;
		}

		private IComponentCollection BoundCollection(GridState grid)
		{
			object target;
			return !string.IsNullOrEmpty(grid.Bind) && AppletHost.TryGetPath(this, grid.Bind, out target) ? target as IComponentCollection : null;
		}

		/// <summary>Binds a grid's added and changed rows (and, when asked, its deleted rows) into its collection, then forgets them.</summary>
		private void BindEdits(GridState grid, bool deleted)
		{
			IComponentCollection collection = BoundCollection(grid);
			if (collection == null)
			{
				return;
			}
			Type itemType = collection.GetType().BaseType.GetGenericArguments()[0];
			foreach (GridState.GridRow row in grid.AddedRows)
			{
				IComponent item = (IComponent)Activator.CreateInstance(itemType);
				item.UserInfo = CurrentUser.UserInfo;
				SetCells(item, row);
				if (item.PrimaryKey is int && (int)item.PrimaryKey <= 0)
				{
					// Until it is stored, a new item keeps a key of its own below zero, so that its row is told from the others.
					int below = 0;
					foreach (IComponent other in collection)
					{
						below = Math.Min(below, Converter.CastToInt(other.PrimaryKey));
					}
					item.PrimaryKey = below - 1;
				}
				collection.Add(item);
			}
			foreach (GridState.GridRow row in grid.UpdatedRows)
			{
				IComponent item = null;
				if (collection.FindByKey(row.Key, ref item).IsSuccess && item != null)
				{
					SetCells(item, row);
				}
			}
			foreach (object key in deleted ? grid.DeletedKeys : new ArrayList())
			{
				collection.RemoveByKey(key);
			}
			grid.ClearEdits();
		}

		private static void SetCells(IComponent item, GridState.GridRow row)
		{
			foreach (GridState.GridCell cell in row.Cells)
			{
				if (!string.IsNullOrEmpty(cell.Column.Bind))
				{
					item.SetProperty(cell.Column.Bind, cell.Value);
				}
			}
		}

		/// <summary>The index of a column among the ones a grid shows.</summary>
		protected int GetRGIndex(string columnId, GridState.GridColumnCollection displayedGroups)
		{
			return displayedGroups.FindIndex(c => c.ID == columnId);
		}
		#endregion

		#region Popups
		/// <summary>Opens the host's generic search over a component's rows; the picked row's grid state goes to the delegate.</summary>
		public Result OpenGenericSearchWindow(EventDelegate callback, bool modal, bool singleSelect, string moniker, string column)
		{
			return CallChildApplet("Welririx.UI.Web.GenericSearchApplet", callback, moniker, column);
		}

		/// <summary>The generic search of the system, by component moniker and the field to show.</summary>
		public Result SystemPopupSearch(string moniker, string field, EventDelegate callback)
		{
			return CallChildApplet("Welririx.UI.Web.GenericSearchApplet", callback, moniker, field);
		}

		/// <summary>Fills the responsible account holder drop-down with its choices.</summary>
		public Result SetRespAccountHolderDropDownProperties(string controlId)
		{
			DropDownBox box = FindControl(controlId) as DropDownBox;
			if (box != null && box.Items.Count == 0)
			{
				foreach (CDRRespAccountHolder holder in Enum.GetValues(typeof(CDRRespAccountHolder)))
				{
					box.AddItem(new DropDownItem { ID = holder.ToString(), Text = holder.ToString(), Value = holder.ToString() });
				}
			}
			return Result.Success;
		}
		#endregion
	}
	#endregion

	#region CDRProcessManagerAppletBase
	/// <summary>
	/// The base of the process manager applets.
	/// </summary>
	public abstract class CDRProcessManagerAppletBase : CDRBaseApplet
	{
	}
	#endregion
}
