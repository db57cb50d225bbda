// Stand-in for the framework: the state of a grid as the applet sees it: the rows it shows, the
// rows the user selected, added, changed or deleted on the last post, and the data put into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	/// <summary>
	/// The posted state of one grid.
	/// </summary>
	public class GridState
	{
		#region Rows and cells
		/// <summary>A column of a grid.</summary>
		public class GridColumn
		{
			public string ID { get; set; }

			/// <summary>The property path the column shows, relative to the grid's rows.</summary>
			public string Bind { get; set; }

			public string HeaderText { get; set; }
			public bool Hidden { get; set; }
			public bool ReadOnly { get; set; }
		}

		/// <summary>A cell of a row.</summary>
		public class GridCell
		{
			public GridColumn Column { get; set; }
			public object Value { get; set; }
		}

		/// <summary>The cells of a row, found by column id or by bind path.</summary>
		public class GridCellCollection : List<GridCell>
		{
			public GridCell this[string name]
			{
				get
				{
					foreach (GridCell cell in this)
					{
						if (cell.Column.ID == name || cell.Column.Bind == name)
						{
							return cell;
						}
					}
					return null;
				}
			}
		}

		/// <summary>A row of a grid.</summary>
		public class GridRow
		{
			public GridRow()
			{
				Cells = new GridCellCollection();
			}

			public object Key { get; set; }
			public GridCellCollection Cells { get; private set; }
		}
		#endregion

		#region Fields
		private readonly List<GridRow> m_Rows = new List<GridRow>();
		#endregion

		public GridState()
		{
			AddedRows = new List<GridRow>();
			UpdatedRows = new List<GridRow>();
			SelectedRows = new List<GridRow>();
			DeletedKeys = new ArrayList();
			AcceptedRows = new List<GridRow>();
		}

		#region Properties
		/// <summary>The grid's bind expression: the CompList id of the collection it shows.</summary>
		public string Bind { get; set; }

		/// <summary>The rows shown on the last render.</summary>
		public List<GridRow> Rows
		{
			get { return m_Rows; }
		}

		public List<GridRow> AddedRows { get; private set; }
		public List<GridRow> UpdatedRows { get; private set; }
		public List<GridRow> SelectedRows { get; private set; }
		public ArrayList DeletedKeys { get; private set; }

		/// <summary>Added rows the applet accepted; the next render shows them even where its data lacks them.</summary>
		public List<GridRow> AcceptedRows { get; private set; }

		/// <summary>The key of the first selected row; null when none is selected.</summary>
		public object SelectedKey
		{
			get { return SelectedRows.Count > 0 ? SelectedRows[0].Key : null; }
		}

		/// <summary>Rows put in by the applet (AddData); null when the grid shows its bound collection.</summary>
		public DataTable Data { get; private set; }
		#endregion

		#region Methods
		/// <summary>Shows the rows of a query result in the grid.</summary>
		public void AddData(DataTable table)
		{
			Data = table;
		}

		/// <summary>Asks the grid to read its rows again when it renders; it always does.</summary>
		public Result Refresh(bool reload)
		{
			return Result.Success;
		}

		/// <summary>Takes the posted edits as the grid's rows; the next render shows them.</summary>
		public Result AcceptEdits()
		{
			AcceptedRows.AddRange(AddedRows);
			ClearEdits();
			return Result.Success;
		}

		/// <summary>Forgets the edits of the last post.</summary>
		public void ClearEdits()
		{
			AddedRows.Clear();
			UpdatedRows.Clear();
			DeletedKeys.Clear();
		}
		#endregion
	}
}
