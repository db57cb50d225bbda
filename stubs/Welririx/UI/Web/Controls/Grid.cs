// Stand-in for the framework: a grid. It shows the rows of its bound collection (Bind = CompList
// id, or a path from one) or the data an applet put into its GridState, one selection box a row; where the view
// allows it, the cells are editable and buttons post an added row, the changed rows or the
// selected rows to delete. Posted fields: NAME$sel (selected keys), NAME$act (add, change,
// delete, select, or lookup|COLUMN for a column's lookup button), NAME$new$COLUMN and
// NAME$rINDEX$COLUMN (cell values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.UI;

namespace Welririx.UI.Web.Controls
{
	#region GridColumn
	/// <summary>
	/// A column as declared in markup.
	/// </summary>
	public class GridColumn : GridState.GridColumn
	{
		/// <summary>Applet method a lookup button beside the column's new-row cell calls (act = lookup|column).</summary>
		public string OnLookup { get; set; }
	}
	#endregion

	#region Grid
	/// <summary>
	/// A grid, declared as &lt;Columns&gt;&lt;wx:GridColumn ID=".." Bind=".." HeaderText=".."/&gt;&lt;/Columns&gt;.
	/// </summary>
	[ParseChildren(true), PersistChildren(false)]
	public class Grid : System.Web.UI.WebControls.WebControl
	{
		#region Fields
		private readonly List<GridColumn> m_Columns = new List<GridColumn>();
		private GridState m_State;
		#endregion

		public Grid() : base(HtmlTextWriterTag.Table)
		{
		}

		#region Properties
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public List<GridColumn> Columns
		{
			get { return m_Columns; }
		}

		/// <summary>The CompList id of the collection the grid shows, or a path to it ("Id.Property").</summary>
		public string Bind { get; set; }

		/// <summary>The id of the column that holds a row's key; the first column when empty.</summary>
		public string KeyColumn { get; set; }

		public bool MultiSelect { get; set; }
		public bool AllowAdd { get; set; }
		public bool AllowChange { get; set; }
		public bool AllowDelete { get; set; }

		/// <summary>Shows a Select button that posts the selection (act = select).</summary>
		public bool AllowSelect { get; set; }

		/// <summary>Applet methods called for added, changed, deleted or selected rows instead of the grid hooks.</summary>
		public string OnRowAdd { get; set; }
		public string OnRowChange { get; set; }
		public string OnRowDelete { get; set; }
		public string OnRowSelected { get; set; }

		/// <summary>Applet method a double click on a row calls, with that row selected.</summary>
		public string OnDoubleClick { get; set; }

		/// <summary>Passes the double-clicked row's key to the OnDoubleClick method as its argument.</summary>
		public bool DoubleClickKey { get; set; }

		/// <summary>The grid's state; the applet keeps it between requests.</summary>
		public GridState State
		{
			get
			{
				if (m_State == null)
				{
					m_State = new GridState();
				}
				m_State.Bind = Bind;
				m_State.ID = ID;
				if (m_State.Columns.Count == 0)
				{
					m_State.Columns.AddRange(m_Columns);
				}
				return m_State;
			}
			set { m_State = value; }
		}
		#endregion

		#region Methods
		/// <summary>Shows the rows of a query result.</summary>
		public void AddData(DataTable table)
		{
			State.AddData(table);
		}

		/// <summary>The column the rows are sorted by, and the direction (the stand-in keeps the applet's order).</summary>
		public string SortColumn { get; set; }
		public bool SortAscending { get; set; }

		public string AddRow()
		{
			return State.AddRow();
		}

		public void ClearData()
		{
			State.ClearData();
		}

		public void SetCellData(string rowKey, string columnId, object value)
		{
			State.SetCellData(rowKey, columnId, value);
		}

		public void SetCellValueList(string rowKey, string columnId, System.Collections.Specialized.ListDictionary options, string value)
		{
			State.SetCellValueList(rowKey, columnId, options, value);
		}

		/// <summary>Builds a row from the values of its cells.</summary>
		public GridState.GridRow MakeRow(Func<GridColumn, object> cellValue)
		{
			GridState.GridRow row = new GridState.GridRow();
			foreach (GridColumn column in m_Columns)
			{
				row.Cells.Add(new GridState.GridCell { Column = column, Value = cellValue(column) });
			}
			string keyColumn = string.IsNullOrEmpty(KeyColumn) && m_Columns.Count > 0 ? m_Columns[0].ID : KeyColumn;
			GridState.GridCell key = row.Cells[keyColumn];
			row.Key = key == null ? null : key.Value;
			return row;
		}

		/// <summary>Puts the editor on a shown row (by index; -1 for the row being added); its cells keep what was typed in them (TypedCells).</summary>
		public void OpenEditor(int index)
		{
			State.EditorRowKey = index < 0 ? null : State.Rows[index].Key;
			State.EditorValues.Clear();
		}

		/// <summary>Reads the posted selection and edits into the state (the rows of the last render stay).</summary>
		public GridState ReadPost(System.Collections.Specialized.NameValueCollection form)
		{
			GridState state = State;
			state.ClearEdits();
			string action = form[UniqueID + "$act"];
			bool lookup = action != null && action.StartsWith("lookup|");
			state.TypedCells.Clear();
			foreach (string name in lookup ? form.AllKeys : new string[0])
			{
				// A lookup keeps what was typed in every row, as the browser's window does.
				if (name != null && (name.StartsWith(UniqueID + "$new$") || name.StartsWith(UniqueID + "$r")))
				{
					state.TypedCells[name] = form[name];
				}
			}
			if (state.EditorRowKey != null && !lookup)
			{
				// The editor leaves a shown row when anything but a lookup is pressed.
				state.EditorRowKey = null;
				state.EditorValues.Clear();
			}
			state.SelectedRows.Clear();
			string[] selected = form.GetValues(UniqueID + "$sel") ?? new string[0];
			for (int i = 0; i < state.Rows.Count; i++)
			{
				GridState.GridRow row = state.Rows[i];
				if (Array.IndexOf(selected, Convert.ToString(row.Key)) >= 0)
				{
					state.SelectedRows.Add(row);
				}
			}
			if (action == "add")
			{
				state.AddedRows.Add(MakeRow(c => Typed(c, form[UniqueID + "$new$" + c.ID] ?? "")));
				state.EditorValues.Clear();
			}
			else if (action == "change")
			{
				for (int i = 0; i < state.Rows.Count; i++)
				{
					GridState.GridRow old = state.Rows[i];
					bool changed = false;
					GridState.GridRow row = MakeRow(c =>
					{
						string posted = form[UniqueID + "$r" + i + "$" + c.ID];
						object before = old.Cells[c.ID] == null ? null : old.Cells[c.ID].Value;
						if (posted == null || posted == FormatCell(before))
						{
							return before ?? "";
						}
						changed = true;
						return Typed(c, posted);
					});
					row.Key = old.Key;
					if (changed)
					{
						state.UpdatedRows.Add(row);
					}
				}
			}
			else if (action == "delete")
			{
				foreach (GridState.GridRow row in state.SelectedRows)
				{
					state.DeletedKeys.Add(row.Key);
				}
			}
			return state;
		}

		/// <summary>False when the cell holds posted text that did not convert to its column's DataType.</summary>
		public static bool IsValid(GridState.GridCell cell)
		{
			return string.IsNullOrEmpty(cell.Column.DataType) || cell.Column.DataType == "String" || !(cell.Value is string) || (string)cell.Value == "";
		}

		/// <summary>Posted text as a value of the column's DataType; text that does not convert stays as it is (see IsValid).</summary>
		private static object Typed(GridColumn column, string text)
		{
			Type type = string.IsNullOrEmpty(column.DataType) ? null : Type.GetType("System." + column.DataType);
			try
			{
				return type == null ? text : Welririx.Core.Converter.ChangeType(text, type);
			}
			catch (Exception exception) when (exception is FormatException || exception is OverflowException)
			{
				return text;
			}
		}

		/// <summary>The text a cell shows.</summary>
		public static string FormatCell(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return "";
			}
			if (value is DateTime)
			{
				return (DateTime)value == DateTime.MinValue ? "" : ((DateTime)value).ToString("MM/dd/yyyy");
			}
			if (value is bool)
			{
				return (bool)value ? "Y" : "N";
			}
			return Convert.ToString(value);
		}
		#endregion

		#region Rendering
		protected override void RenderContents(HtmlTextWriter writer)
		{
			GridState state = State;
			writer.Write("<tr><th></th>");
			foreach (GridColumn column in m_Columns)
			{
				if (!column.Hidden)
				{
					writer.Write("<th>" + HttpUtility.HtmlEncode(column.HeaderText ?? column.ID) + "</th>");
				}
			}
			writer.Write("</tr>");
			for (int i = 0; i < state.Rows.Count; i++)
			{
				GridState.GridRow row = state.Rows[i];
				string key = HttpUtility.HtmlAttributeEncode(FormatCell(row.Key));
				bool selected = state.SelectedRows.Exists(r => Equals(FormatCell(r.Key), FormatCell(row.Key)));
				string dblclick = string.IsNullOrEmpty(OnDoubleClick) ? "" : " ondblclick=\"var r=this.getElementsByTagName('input')[0];r.checked=true;var h=document.createElement('input');h.type='hidden';h.name='__call';h.value='" + OnDoubleClick + "';r.form.appendChild(h);" + (DoubleClickKey ? "h=h.cloneNode();h.name='__args';h.value='" + key + "';r.form.appendChild(h);" : "") + "r.form.submit();\"";
				writer.Write("<tr" + dblclick + "><td><input type=\"" + (MultiSelect ? "checkbox" : "radio") + "\" name=\"" + UniqueID + "$sel\" value=\"" + key + "\"" + (selected ? " checked" : "") + "/>");
				// The editor's row shows the values put into it (a lookup's answer), its hidden cells included.
				bool editing = state.EditorRowKey != null && FormatCell(state.EditorRowKey) == FormatCell(row.Key);
				foreach (GridState.GridCell cell in row.Cells)
				{
					if (cell.Column.Hidden && AllowChange)
					{
						writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$r" + i + "$" + cell.Column.ID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Shown("$r" + i + "$", cell.Column, editing, cell.Value)) + "\"/>");
					}
				}
				writer.Write("</td>");
				foreach (GridState.GridCell cell in row.Cells)
				{
					if (cell.Column.Hidden)
					{
						continue;
					}
					string text = Shown("$r" + i + "$", cell.Column, editing, cell.Value);
					writer.Write("<td class=\"" + cell.Column.ID + "\">");
					System.Collections.Specialized.ListDictionary options;
					if (state.CellOptions.TryGetValue(Convert.ToString(row.Key) + "|" + cell.Column.ID, out options))
					{
						writer.Write("<select name=\"" + UniqueID + "$r" + i + "$" + cell.Column.ID + "\">");
						foreach (DictionaryEntry option in options)
						{
							string value = Convert.ToString(option.Value);
							writer.Write("<option " + (value == text ? "selected=\"selected\" " : "") + "value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\">" + HttpUtility.HtmlEncode(Convert.ToString(option.Key)) + "</option>");
						}
						writer.Write("</select>");
					}
					else if (AllowChange && !cell.Column.ReadOnly)
					{
						writer.Write("<input name=\"" + UniqueID + "$r" + i + "$" + cell.Column.ID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\"/>");
						RenderLookup(writer, cell.Column as GridColumn, "|" + i);
					}
					else
					{
						writer.Write(HttpUtility.HtmlEncode(text));
					}
					writer.Write("</td>");
				}
				writer.Write("</tr>");
			}
			if (AllowAdd)
			{
				writer.Write("<tr><td>+");
				foreach (GridColumn column in m_Columns)
				{
					// A hidden cell of the new row keeps the value the applet put in it (a lookup's key).
					if (column.Hidden)
					{
						writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "$new$" + column.ID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Shown("$new$", column, state.EditorRowKey == null, null)) + "\"/>");
					}
				}
				writer.Write("</td>");
				foreach (GridColumn column in m_Columns)
				{
					if (!column.Hidden)
					{
						writer.Write("<td><input name=\"" + UniqueID + "$new$" + column.ID + "\" value=\"" + HttpUtility.HtmlAttributeEncode(Shown("$new$", column, state.EditorRowKey == null, null)) + "\"/>");
						RenderLookup(writer, column, "");
						writer.Write("</td>");
					}
				}
				writer.Write("</tr>");
			}
			writer.Write("<tr><td colspan=\"" + (m_Columns.Count + 1) + "\">");
			RenderAction(writer, AllowAdd, "add", "Add");
			RenderAction(writer, AllowChange, "change", "Change");
			RenderAction(writer, AllowDelete, "delete", "Delete");
			RenderAction(writer, AllowSelect, "select", "Select");
			writer.Write("</td></tr>");
		}

		/// <summary>The text a cell (of the row whose fields the prefix names) shows: in the editor's row, the value put
		/// into it, if any; else what was typed in it before a lookup; else its value.</summary>
		private string Shown(string prefix, GridState.GridColumn column, bool editing, object value)
		{
			object edited;
			string typed;
			return editing && State.EditorValues.TryGetValue(column.ID, out edited) ? FormatCell(edited) : State.TypedCells.TryGetValue(UniqueID + prefix + column.ID, out typed) ? typed : FormatCell(value);
		}

		private void RenderLookup(HtmlTextWriter writer, GridColumn column, string row)
		{
			if (column != null && !string.IsNullOrEmpty(column.OnLookup))
			{
				writer.Write("<button type=\"submit\" name=\"" + UniqueID + "$act\" value=\"lookup|" + column.ID + row + "\">...</button>");
			}
		}

		private void RenderAction(HtmlTextWriter writer, bool allowed, string action, string text)
		{
			if (allowed)
			{
				writer.Write("<button type=\"submit\" name=\"" + UniqueID + "$act\" value=\"" + action + "\">" + text + "</button> ");
			}
		}
		#endregion
	}
	#endregion
}
