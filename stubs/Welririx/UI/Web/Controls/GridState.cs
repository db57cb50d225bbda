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

			/// <summary>The System type of the column's values (Int16, Int32, ...); posted text is converted to it.</summary>
			public string DataType { get; set; }
			public bool Hidden { get; set; }
			public bool ReadOnly { get; set; }

			public bool Visible
			{
				get { return !Hidden; }
				set { Hidden = !value; }
			}
		}

		/// <summary>The columns of a grid, found by id or by position.</summary>
		public class GridColumnCollection : List<GridColumn>
		{
			public GridColumn this[string id]
			{
				get { return Find(c => c.ID == id); }
			}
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
		/// <summary>The key of the row being added in the grid's editor.</summary>
		public const string EditorRecordKey = "_EDITOR_RECORD_";

		private readonly List<GridRow> m_Rows = new List<GridRow>();
		#endregion

		public GridState()
		{
			Columns = new GridColumnCollection();
			EditorValues = new Dictionary<string, object>();
			TypedCells = new Dictionary<string, string>();
			CellOptions = new Dictionary<string, System.Collections.Specialized.ListDictionary>();
			AddedRows = new List<GridRow>();
			UpdatedRows = new List<GridRow>();
			SelectedRows = new List<GridRow>();
			DeletedKeys = new ArrayList();
			AcceptedRows = new List<GridRow>();
		}

		#region Properties
		/// <summary>The grid's bind expression: the CompList id of the collection it shows.</summary>
		public string Bind { get; set; }

		/// <summary>The grid's id.</summary>
		public string ID { get; set; }

		public GridColumnCollection Columns { get; private set; }

		/// <summary>The columns as the grid shows them (the stand-in groups no columns).</summary>
		public GridColumnCollection DisplayedGroups
		{
			get { return Columns; }
		}

		/// <summary>Values put into the editor's row (EditorRecordKey), by column id.</summary>
		public Dictionary<string, object> EditorValues { get; private set; }

		/// <summary>What was typed in the cells when a lookup was pressed, by posted field name; the grid shows it until its
		/// next post.</summary>
		public Dictionary<string, string> TypedCells { get; private set; }

		/// <summary>The key of the shown row the editor is on (a lookup of that row was pressed); null for the row being added.</summary>
		public object EditorRowKey { get; set; }

		/// <summary>True when the applet fills the rows itself (AddRow); the grid then keeps them.</summary>
		public bool HasOwnRows { get; private set; }

		/// <summary>The choices of a cell ("row|column").</summary>
		public Dictionary<string, System.Collections.Specialized.ListDictionary> CellOptions { get; private set; }

		/// <summary>The rows shown on the last render.</summary>
		public List<GridRow> Rows
		{
			get { return m_Rows; }
		}

		public List<GridRow> AddedRows { get; private set; }
		public List<GridRow> UpdatedRows { get; private set; }
		public List<GridRow> SelectedRows { get; private set; }
		public ArrayList DeletedKeys { get; private set; }

		/// <summary>Added rows the applet accepted; the grid shows them, even where its data lacks them, until the applet
		/// loads its data again.</summary>
		public List<GridRow> AcceptedRows { get; private set; }

		/// <summary>The load of the data the rows were last built from (the data put in, or the bound collection's
		/// Loads); when it changes, the accepted rows go.</summary>
		public object ShownLoad { get; set; }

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

		/// <summary>Takes the posted edits as the grid's rows; the grid shows them (and an empty new row) until the applet
		/// loads its data again. The edit lists stay as they are until the next post, since the applet may still be
		/// going through them.</summary>
		public Result AcceptEdits()
		{
			AcceptedRows.AddRange(AddedRows.FindAll(r => !AcceptedRows.Contains(r)));
			EditorValues.Clear();
			return Result.Success;
		}

		/// <summary>Sets a cell of a row by key; EditorRecordKey names the editor's row.</summary>
		public Result SetCellValue(string rowKey, GridColumn column, object value)
		{
			if (column == null)
			{
				return Result.Success;
			}
			if (rowKey == EditorRecordKey)
			{
				EditorValues[column.ID] = value;
				return Result.Success;
			}
			foreach (GridRow row in m_Rows)
			{
				if (Convert.ToString(row.Key) == rowKey && row.Cells[column.ID] != null)
				{
					row.Cells[column.ID].Value = value;
				}
			}
			return Result.Success;
		}

		/// <summary>Finds the item of a collection whose key is the given one.</summary>
		public Result FindSelectedComponent(int key, IEnumerable collection, out Welririx.Core.Business.IComponent found)
		{
			found = null;
			foreach (Welririx.Core.Business.IComponent item in collection)
			{
				if (Convert.ToString(item.PrimaryKey) == key.ToString())
				{
					found = item;
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>Empties the rows the applet put in.</summary>
		public void ClearData()
		{
			m_Rows.Clear();
			Data = null;
			HasOwnRows = true;
		}

		/// <summary>Adds an empty row the applet fills with SetCellData; answers its key.</summary>
		public string AddRow()
		{
			HasOwnRows = true;
			GridRow row = new GridRow { Key = m_Rows.Count.ToString() };
			foreach (GridColumn column in Columns)
			{
				row.Cells.Add(new GridCell { Column = column });
			}
			m_Rows.Add(row);
			return (string)row.Key;
		}

		public void SetCellData(string rowKey, string columnId, object value)
		{
			SetCellValue(rowKey, Columns[columnId], value);
		}

		/// <summary>Sets a cell that offers a choice of values.</summary>
		public void SetCellValueList(string rowKey, string columnId, System.Collections.Specialized.ListDictionary options, string value)
		{
			CellOptions[rowKey + "|" + columnId] = options;
			SetCellData(rowKey, columnId, value);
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
