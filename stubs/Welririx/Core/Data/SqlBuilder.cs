// Stand-in for the framework: a query over the data store. Tables, columns and conditions are
// named by property paths ("Object.Property.Path") resolved through the component classes; each
// result column takes the physical name of the property it ends on (PROJAPPLDETAILTYPEKEY).
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	/// <summary>
	/// Builds and runs a query.
	/// </summary>
	public class SqlBuilder
	{
		#region Fields
		private ComponentMetadata m_Root;
		private DBOperativeCollection m_Where;
		private readonly List<string> m_Columns = new List<string>();
		private readonly List<string> m_OrderBy = new List<string>();
		#endregion

		public SqlBuilder(Provider provider)
		{
		}

		#region Building
		public void InitializeQuery()
		{
			m_Root = null;
			m_Where = null;
			m_Columns.Clear();
			m_OrderBy.Clear();
		}

		public void SetAllWhereOperatives(DBOperativeCollection where)
		{
			m_Where = where;
		}

		/// <summary>Adds an object to the query; the first one named is the one the rows come from.</summary>
		public Result AddTableToQuery(string application, string path)
		{
			if (m_Root == null)
			{
				m_Root = ComponentMetadata.Find(application, path.Split('.')[0]);
			}
			return m_Root == null ? new Result(1, ResultSeverity.Error, "Unknown object " + path) : Result.Success;
		}

		public Result AddSelectColumn(string application, string path)
		{
			AddTableToQuery(application, path);
			m_Columns.Add(path);
			return Result.Success;
		}

		public Result AddOrderBy(string application, string path)
		{
			m_OrderBy.Add(path);
			return Result.Success;
		}
		#endregion

		#region Running
		/// <summary>Runs the query: the rows of the first object that meet the conditions, ordered.</summary>
		public Result ExecuteSql(out DataSetPager result)
		{
			result = new DataSetPager();
			if (m_Root == null)
			{
				return new Result(1, ResultSeverity.Error, "No object in the query.");
			}
			DataTablePager table = new DataTablePager();
			foreach (string path in m_Columns)
			{
				string name = ColumnName(path);
				string unique = name;
				for (int i = 2; table.Columns.Contains(unique); i++)
				{
					unique = name + i;
				}
				table.Columns.Add(unique, typeof(object)).ExtendedProperties["Bind"] = path;
			}
			lock (DataStore.Lock)
			{
				List<DataRow> rows = DataStore.Select(m_Root, m_Where);
				rows.Sort((a, b) =>
				{
					foreach (string path in m_OrderBy)
					{
						int order = System.Collections.Comparer.Default.Compare(First(a, path), First(b, path));
						if (order != 0)
						{
							return order;
						}
					}
					return 0;
				});
				foreach (DataRow row in rows)
				{
					DataRow target = table.NewRow();
					for (int i = 0; i < m_Columns.Count; i++)
					{
						target[i] = First(row, m_Columns[i]) ?? DBNull.Value;
					}
					table.Rows.Add(target);
				}
			}
			result.Tables.Add(table);
			return table.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		private object First(DataRow row, string path)
		{
			foreach (object value in DataStore.Values(m_Root, row, path))
			{
				return value == DBNull.Value ? null : value;
			}
			return null;
		}

		/// <summary>The physical column name of the property a path ends on.</summary>
		private string ColumnName(string path)
		{
			string[] names = path.Split('.');
			ComponentMetadata meta = m_Root;
			FieldMap field = null;
			for (int i = names[0] == meta.Type.Name ? 1 : 0; i < names.Length && meta != null; i++)
			{
				field = meta.Field(names[i]);
				meta = field == null ? null : field.Reference ?? field.ChildItem;
			}
			return field == null ? names[names.Length - 1] : field.Column;
		}
		#endregion
	}
}
