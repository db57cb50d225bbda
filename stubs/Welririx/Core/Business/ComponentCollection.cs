// Stand-in for the framework: a collection of business components of one class, loaded from the
// in-memory store. Simple properties a collection class declares itself are filters: Load()
// takes the items whose property of the same name equals each filter that is set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	/// <summary>
	/// The base of the business component collections.
	/// </summary>
	public abstract class ComponentCollection<T> : Persistent, IComponentCollection where T : Component
	{
		#region Fields
		private readonly List<T> m_Items = new List<T>();
		#endregion

		#region Properties
		public bool IsLoaded { get; private set; }

		/// <summary>How many times the collection was loaded or emptied; a grid that shows it keeps the rows it
		/// accepted until this changes.</summary>
		public int Loads { get; private set; }

		public object PrimaryKey
		{
			get { return null; }
			set { }
		}

		public bool IsEffective
		{
			get { return true; }
		}

		/// <summary>The order Load uses when it is given none.</summary>
		protected DBOperativeCollection DefaultSort { get; set; }

		public int Count
		{
			get { return m_Items.Count; }
		}

		public T this[int index]
		{
			get { return m_Items[index]; }
		}
		#endregion

		#region Loading
		/// <summary>Loads the items that meet the collection's filters.</summary>
		public virtual Result Load()
		{
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				object value = property.CanRead && property.GetIndexParameters().Length == 0 ? property.GetValue(this, null) : null;
				if (value != null && (value is string || value.GetType().IsValueType) && !(value is string ? (string)value == "" : value.Equals(Activator.CreateInstance(value.GetType()))))
				{
					where.Add(new IDOperativeByCommonID("", property.Name, ComparisonOperator.Equal, value));
				}
			}
			return Load(null, where, null);
		}

		public Result Load(DBOperativeCollection where)
		{
			return Load(null, where, null);
		}

		/// <summary>Loads the items that meet the conditions, in the order of the sort paths.</summary>
		public virtual Result Load(object options, DBOperativeCollection where, DBOperativeCollection sort)
		{
			ComponentMetadata meta = ComponentMetadata.Get(typeof(T));
			sort = sort ?? DefaultSort;
			lock (DataStore.Lock)
			{
				List<DataRow> rows = DataStore.Select(meta, where);
				if (sort != null && sort.Count > 0)
				{
					rows.Sort((a, b) =>
					{
						foreach (DBOperative op in sort)
						{
							string path = ((IDOperativeByCommonID)op).Path;
							int order = Comparer.Default.Compare(First(meta, a, path), First(meta, b, path));
							if (order != 0)
							{
								return order;
							}
						}
						return 0;
					});
				}
				m_Items.Clear();
				foreach (DataRow row in rows)
				{
					T item = (T)Activator.CreateInstance(meta.Type);
					item.UserInfo = UserInfo;
					item.Fill(row, 2);
					m_Items.Add(item);
				}
			}
			IsLoaded = true;
			Loads++;
			return m_Items.Count == 0 ? Result.NoDataFound : Result.Success;
		}

		private static object First(ComponentMetadata meta, DataRow row, string path)
		{
			foreach (object value in DataStore.Values(meta, row, path))
			{
				return value == DBNull.Value ? null : value;
			}
			return null;
		}

		public Result LoadByKey()
		{
			return Load();
		}

		public Result LoadByID()
		{
			return Load();
		}
		#endregion

		#region Items
		public Result Add(IComponent component)
		{
			m_Items.Add((T)component);
			return Result.Success;
		}

		/// <summary>Takes the items of another collection.</summary>
		public Result CopyFrom(IComponent source)
		{
			m_Items.Clear();
			foreach (T item in (IEnumerable)source)
			{
				m_Items.Add(item);
			}
			return Result.Success;
		}

		public Result Remove(IComponent component)
		{
			return m_Items.Remove((T)component) ? Result.Success : Result.NoDataFound;
		}

		public Result RemoveByKey(object key)
		{
			IComponent found = null;
			Result result = FindByKey(key, ref found);
			return found == null ? result : Remove(found);
		}

		/// <summary>Finds the item with the given key; NoDataFound when there is none.</summary>
		public Result FindByKey(object key, ref IComponent found)
		{
			foreach (T item in m_Items)
			{
				if (DataStore.SameValue(item.PrimaryKey, key))
				{
					found = item;
					return Result.Success;
				}
			}
			return Result.NoDataFound;
		}

		/// <summary>Empties the collection and resets its filters.</summary>
		public virtual Result Clear()
		{
			m_Items.Clear();
			foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (property.CanWrite && property.GetIndexParameters().Length == 0 && (property.PropertyType.IsValueType || property.PropertyType == typeof(string)))
				{
					property.SetValue(this, property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null, null);
				}
			}
			IsLoaded = false;
			Loads++;
			return Result.Success;
		}

		public IEnumerator GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}
		#endregion

		#region Whole collection
		/// <summary>Adds the items not stored yet and updates the others.</summary>
		public Result Add()
		{
			return Update();
		}

		public Result Update()
		{
			Result result = Result.Success;
			foreach (T item in m_Items)
			{
				result += item.IsLoaded ? item.Update() : item.Add();
			}
			return result;
		}

		public Result Delete()
		{
			Result result = Result.Success;
			foreach (T item in m_Items)
			{
				result += item.Delete();
			}
			return result;
		}

		public Result SetProperty(string path, object value)
		{
			foreach (T item in m_Items)
			{
				item.SetProperty(path, value);
			}
			return Result.Success;
		}
		#endregion
	}
}
