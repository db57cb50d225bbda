// Stand-in for the framework's database: an in-memory System.Data.DataSet read at start from
// App_Data/ProjectData.xml (its tables and columns come from the component classes), shared by
// all sessions of the running host. Transactions snapshot the data and restore it on rollback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Welririx.Core.Business;

namespace Welririx.Core.Data
{
	/// <summary>
	/// The data of the running host.
	/// </summary>
	public static class DataStore
	{
		#region Fields
		private static readonly object s_Lock = new object();
		private static DataSet s_Data;
		private static readonly List<KeyValuePair<string, DataSet>> s_Transactions = new List<KeyValuePair<string, DataSet>>();
		private static readonly Dictionary<string, int> s_LastKeys = new Dictionary<string, int>();
		#endregion

		#region Data
		/// <summary>The lock every read and write of the data takes.</summary>
		public static object Lock
		{
			get { return s_Lock; }
		}

		/// <summary>The table of a component class, read from the seed file on first use.</summary>
		public static DataTable Table(ComponentMetadata meta)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				return Ensure(meta);
			}
		}

		/// <summary>A table of the store by name; null if there is none.</summary>
		public static DataTable Table(string name)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				return s_Data.Tables[name];
			}
		}

		private static void EnsureLoaded()
		{
				if (s_Data == null)
				{
					s_Data = new DataSet("ProjectData");
					foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
					{
						if (assembly.IsDynamic || (assembly != typeof(DataStore).Assembly && !assembly.GetReferencedAssemblies().Any(a => a.Name == "Welririx")))
						{
							continue;
						}
						foreach (Type type in assembly.GetTypes())
						{
							if (!type.IsAbstract && typeof(Component).IsAssignableFrom(type) && ComponentMetadata.Get(type) != null)
							{
								Ensure(ComponentMetadata.Get(type));
							}
						}
					}
					string file = Path.Combine(System.Web.HttpRuntime.AppDomainAppPath ?? ".", "App_Data", "ProjectData.xml");
					if (File.Exists(file))
					{
						s_Data.ReadXml(file, XmlReadMode.IgnoreSchema);
					}
				}
		}

		private static DataTable Ensure(ComponentMetadata meta)
		{
			DataTable table = s_Data.Tables[meta.Table];
			if (table == null)
			{
				table = s_Data.Tables.Add(meta.Table);
			}
			foreach (FieldMap field in meta.Columns)
			{
				if (!table.Columns.Contains(field.Column))
				{
					table.Columns.Add(field.Column, field.ColumnType);
				}
			}
			return table;
		}

		/// <summary>A key the table has never held nor given: above its rows' keys and every key given before.</summary>
		public static int NextKey(DataTable table, string column)
		{
			lock (s_Lock)
			{
				int next;
				s_LastKeys.TryGetValue(table.TableName, out next);
				foreach (DataRow existing in table.Rows)
				{
					next = Math.Max(next, Converter.CastToInt(existing[column]));
				}
				s_LastKeys[table.TableName] = ++next;
				return next;
			}
		}

		/// <summary>The row of a component class with the given key; null if none.</summary>
		public static DataRow Find(ComponentMetadata meta, object key)
		{
			if (key == null || key == DBNull.Value)
			{
				return null;
			}
			foreach (DataRow row in Table(meta).Rows)
			{
				if (SameValue(row[meta.Key.Column], key))
				{
					return row;
				}
			}
			return null;
		}

		/// <summary>The rows of a component class that meet the conditions.</summary>
		public static List<DataRow> Select(ComponentMetadata meta, DBOperativeCollection where)
		{
			lock (s_Lock)
			{
				List<DataRow> rows = new List<DataRow>();
				foreach (DataRow row in Table(meta).Rows)
				{
					if (where == null || Matches(meta, row, where, Concatinator.And))
					{
						rows.Add(row);
					}
				}
				return rows;
			}
		}
		#endregion

		#region Transactions
		public static Result Begin(string name)
		{
			lock (s_Lock)
			{
				EnsureLoaded();
				s_Transactions.Add(new KeyValuePair<string, DataSet>(name ?? "", s_Data.Copy()));
				return Result.Success;
			}
		}

		public static Result Commit(string name)
		{
			lock (s_Lock)
			{
				int index = Open(name);
				if (index < 0)
				{
					return new Result(1, ResultSeverity.Error, "No open transaction named " + name + ".");
				}
				s_Transactions.RemoveRange(index, s_Transactions.Count - index);
				return Result.Success;
			}
		}

		/// <summary>Restores the data as it was when the named transaction began; a name that is not open changes nothing.</summary>
		public static Result RollBack(string name)
		{
			lock (s_Lock)
			{
				int index = Open(name);
				if (index < 0)
				{
					return new Result(1, ResultSeverity.Error, "No open transaction named " + name + ".");
				}
				DataSet snapshot = s_Transactions[index].Value;
				s_Transactions.RemoveRange(index, s_Transactions.Count - index);
				s_Data.Clear();
				s_Data.Merge(snapshot);
				return Result.Success;
			}
		}

		private static int Open(string name)
		{
			for (int i = s_Transactions.Count - 1; i >= 0; i--)
			{
				if (string.IsNullOrEmpty(name) || s_Transactions[i].Key == name)
				{
					return i;
				}
			}
			return -1;
		}
		#endregion

		#region Conditions
		/// <summary>True when a row meets the conditions, read left to right.</summary>
		public static bool Matches(ComponentMetadata meta, DataRow row, DBOperativeCollection where, Concatinator inner)
		{
			bool result = true;
			bool first = true;
			foreach (DBOperative op in where)
			{
				bool value;
				Concatinator join = op.Join == Concatinator.OpenParenthasis ? Concatinator.And : op.Join;
				IDOpNestCollection nest = op as IDOpNestCollection;
				if (nest != null)
				{
					value = Matches(meta, row, nest.Operatives, nest.Inner);
				}
				else
				{
					IDOperativeByCommonID compare = (IDOperativeByCommonID)op;
					value = Values(meta, row, compare.Path).Any(v => Compare(v, compare.Operator, compare.Value));
					join = inner;
				}
				result = first ? value : (join == Concatinator.Or ? result || value : result && value);
				first = false;
			}
			return result;
		}

		/// <summary>The values a property path ("Object.Property.Path") reaches from a row.</summary>
		public static IEnumerable<object> Values(ComponentMetadata meta, DataRow row, string path)
		{
			string[] names = path.Split('.');
			int start = names.Length > 1 && names[0] == meta.Type.Name ? 1 : 0;
			List<object> values = new List<object>();
			Walk(meta, row, names, start, values);
			return values;
		}

		private static void Walk(ComponentMetadata meta, DataRow row, string[] names, int index, List<object> values)
		{
			if (index >= names.Length)
			{
				values.Add(row[meta.Key.Column]);
				return;
			}
			FieldMap field = meta.Field(names[index]);
			if (field == null)
			{
				throw new ResultException(new Result(1, ResultSeverity.Error, "Unknown property " + names[index] + " of " + meta.Type.Name));
			}
			if (field.ChildItem != null)
			{
				FieldMap parent = field.ChildItem.Field(field.ChildParent);
				foreach (DataRow child in Table(field.ChildItem).Rows)
				{
					if (SameValue(child[parent.Column], row[meta.Key.Column]))
					{
						Walk(field.ChildItem, child, names, index + 1, values);
					}
				}
				return;
			}
			object value = row[field.Column];
			if (index == names.Length - 1 || field.Reference == null)
			{
				values.Add(value);
				return;
			}
			DataRow target = Find(field.Reference, value);
			if (target != null)
			{
				Walk(field.Reference, target, names, index + 1, values);
			}
			else
			{
				values.Add(DBNull.Value);
			}
		}

		/// <summary>Compares a stored value with a condition's value.</summary>
		public static bool Compare(object stored, ComparisonOperator op, object value)
		{
			bool isNull = stored == null || stored == DBNull.Value;
			switch (op)
			{
				case ComparisonOperator.IsNull:
					return isNull;
				case ComparisonOperator.IsNotNull:
					return !isNull;
				case ComparisonOperator.In:
				case ComparisonOperator.NotIn:
					bool found = ((IEnumerable)value).Cast<object>().Any(v => SameValue(stored, v));
					return op == ComparisonOperator.In ? found : !found;
				case ComparisonOperator.Like:
					string text = Converter.CastToString(stored).ToUpperInvariant();
					string pattern = Converter.CastToString(value).ToUpperInvariant();
					if (pattern.IndexOf('%') < 0 && pattern.IndexOf('_') < 0)
					{
						return text.StartsWith(pattern);
					}
					return System.Text.RegularExpressions.Regex.IsMatch(text, "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("%", ".*").Replace("_", ".") + "$");
				case ComparisonOperator.Equal:
					return SameValue(stored, value);
				case ComparisonOperator.NotEqual:
					return !SameValue(stored, value);
			}
			if (isNull || value == null)
			{
				return false;
			}
			int order = Order(stored, value);
			switch (op)
			{
				case ComparisonOperator.LessThan:
					return order < 0;
				case ComparisonOperator.LessOrEqual:
					return order <= 0;
				case ComparisonOperator.GreaterThan:
					return order > 0;
				default:
					return order >= 0;
			}
		}

		/// <summary>True when two values are the same once brought to the stored value's type ("Y" is true).</summary>
		public static bool SameValue(object stored, object value)
		{
			bool storedNull = stored == null || stored == DBNull.Value;
			bool valueNull = value == null || value == DBNull.Value;
			if (storedNull || valueNull)
			{
				return storedNull && valueNull;
			}
			return Order(stored, value) == 0;
		}

		private static int Order(object stored, object value)
		{
			if (value is Enum)
			{
				value = (int)value;
			}
			if (stored is string || value is string && !(stored is bool || stored is DateTime || stored is int || stored is decimal))
			{
				return string.Compare(Converter.CastToString(stored), Converter.CastToString(value), StringComparison.Ordinal);
			}
			try
			{
				return ((IComparable)stored).CompareTo(Converter.ChangeType(value, stored.GetType()));
			}
			catch (FormatException)
			{
				return string.Compare(Converter.CastToString(stored), Converter.CastToString(value), StringComparison.Ordinal);
			}
		}
		#endregion
	}
}
