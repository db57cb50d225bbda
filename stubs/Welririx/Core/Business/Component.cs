// Stand-in for the framework: the business component base. A component reads and writes its row
// of the in-memory store through its class metadata (see Metadata.cs); references to other
// components are created on first use and loaded with their owner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
	#region Interfaces
	/// <summary>
	/// What every component can do: load and clear itself.
	/// </summary>
	public interface IReadOnlyComponent
	{
		Result Load();
		Result Load(DBOperativeCollection where);
		Result Clear();
	}

	/// <summary>
	/// A business component.
	/// </summary>
	public interface IComponent : IReadOnlyComponent
	{
		UserInfo UserInfo { get; set; }
		bool IsLoaded { get; }
		object PrimaryKey { get; set; }

		/// <summary>When set, Add and Update also store the child collections that were used.</summary>
		bool ProcessCollectionsRecursively { get; set; }

		/// <summary>True when today lies between the effective and expiry dates (blank dates are open).</summary>
		bool IsEffective { get; }
		Result Add();
		Result Update();
		Result Delete();
		Result LoadByKey();
		Result LoadByID();
		Result CopyFrom(IComponent source);
		Result BeginTransaction();
		Result BeginTransaction(string name);
		Result CommitTransaction();
		Result CommitTransaction(string name);
		Result RollBackTransaction();
		Result RollBackTransaction(string name);
		Result SetProperty(string path, object value);
	}

	/// <summary>
	/// A collection of business components.
	/// </summary>
	public interface IComponentCollection : IComponent, IEnumerable
	{
		int Count { get; }
		int Loads { get; }
		Result Load(DBOperativeCollection where);
		Result Load(object options, DBOperativeCollection where, DBOperativeCollection sort);
		Result Add(IComponent component);
		Result Remove(IComponent component);
		Result RemoveByKey(object key);
		Result FindByKey(object key, ref IComponent found);
	}
	#endregion

	#region Persistent
	/// <summary>
	/// What components and collections share: their user and the store's named transactions.
	/// </summary>
	public abstract class Persistent
	{
		public UserInfo UserInfo { get; set; }
		public bool ProcessCollectionsRecursively { get; set; }

		#region Transactions
		public Result BeginTransaction()
		{
			return DataStore.Begin("");
		}

		public Result BeginTransaction(string name)
		{
			return DataStore.Begin(name);
		}

		public Result CommitTransaction()
		{
			return DataStore.Commit("");
		}

		public Result CommitTransaction(string name)
		{
			return DataStore.Commit(name);
		}

		public Result RollBackTransaction()
		{
			return DataStore.RollBack("");
		}

		public Result RollBackTransaction(string name)
		{
			return DataStore.RollBack(name);
		}
		#endregion
	}
	#endregion

	#region Component
	/// <summary>
	/// The base of the business components.
	/// </summary>
	public abstract class Component : Persistent, IComponent
	{
		#region Fields
		private readonly Dictionary<string, object> m_Parts = new Dictionary<string, object>();
		#endregion

		/// <summary>A new component's strings start empty, as after Clear.</summary>
		protected Component()
		{
			foreach (FieldMap field in Meta == null ? new List<FieldMap>() : Meta.Columns)
			{
				if (field.Reference == null && field.Property.PropertyType == typeof(string))
				{
					field.Property.SetValue(this, "", null);
				}
			}
		}

		#region Properties
		public bool IsLoaded { get; protected set; }

		public object PrimaryKey
		{
			get { return Meta.Key.Property.GetValue(this, null); }
			set { Meta.Key.Property.SetValue(this, Converter.ChangeType(value, Meta.Key.Property.PropertyType), null); }
		}

		public virtual bool IsEffective
		{
			get
			{
				DateTime today = ServerApplication.GetDateToday();
				System.Reflection.PropertyInfo effective = GetType().GetProperty("EffectiveDate");
				System.Reflection.PropertyInfo expire = GetType().GetProperty("ExpireDate");
				DateTime from = effective == null ? DateTime.MinValue : (DateTime)effective.GetValue(this, null);
				DateTime to = expire == null ? DateTime.MinValue : (DateTime)expire.GetValue(this, null);
				return from <= today && (to == DateTime.MinValue || to >= today);
			}
		}

		protected ComponentMetadata Meta
		{
			get { return ComponentMetadata.Get(GetType()); }
		}
		#endregion

		#region Parts
		/// <summary>A referenced component, created on first use.</summary>
		protected T Ref<T>([CallerMemberName] string name = null) where T : class
		{
			object part;
			if (!m_Parts.TryGetValue(name, out part))
			{
				Component created = (Component)Activator.CreateInstance(ComponentMetadata.Get(typeof(T)).Type);
				created.UserInfo = UserInfo;
				m_Parts[name] = part = created;
			}
			return (T)part;
		}

		protected void SetRef(object value, [CallerMemberName] string name = null)
		{
			m_Parts[name] = value;
		}

		/// <summary>A child collection: the components whose reference (ChildrenAttribute) points at this one, loaded on first use.</summary>
		protected T Children<T>([CallerMemberName] string name = null) where T : class, IComponentCollection
		{
			object part;
			if (!m_Parts.TryGetValue(name, out part))
			{
				FieldMap field = Meta.Field(name);
				T children = (T)Activator.CreateInstance(ComponentMetadata.Concrete(typeof(T)));
				children.UserInfo = UserInfo;
				// The collection's own filter of the parent is set too, so that a later Load() reads the same children.
				System.Reflection.PropertyInfo filter = children.GetType().GetProperty(field.ChildParent);
				if (filter != null && filter.CanWrite && PrimaryKey != null)
				{
					filter.SetValue(children, Converter.ChangeType(PrimaryKey, filter.PropertyType), null);
				}
				DBOperativeCollection where = new DBOperativeCollection();
				where.Add(new IDOperativeByCommonID("", field.ChildParent, ComparisonOperator.Equal, PrimaryKey));
				children.Load(where);
				m_Parts[name] = part = children;
			}
			return (T)part;
		}
		#endregion

		#region Persistence
		public virtual Result Add()
		{
			lock (DataStore.Lock)
			{
				DataTable table = DataStore.Table(Meta);
				if (FindSameId() != null)
				{
					return new Result(this, 1, ResultSeverity.Error, "Record already exists.");
				}
				FieldMap key = Meta.Key;
				if (key.ColumnType == typeof(int) && Converter.CastToInt(PrimaryKey) <= 0)
				{
					key.Property.SetValue(this, DataStore.NextKey(table, key.Column), null);
				}
				else if (DataStore.Find(Meta, PrimaryKey) != null)
				{
					return new Result(this, 1, ResultSeverity.Error, "Record already exists.");
				}
				DataRow row = table.NewRow();
				Write(row);
				table.Rows.Add(row);
				IsLoaded = true;
				return ProcessCollectionsRecursively ? StoreChildren() : Result.Success;
			}
		}

		public virtual Result Update()
		{
			lock (DataStore.Lock)
			{
				DataRow row = DataStore.Find(Meta, PrimaryKey);
				if (row == null)
				{
					return new Result(this, 2, ResultSeverity.Error, "Record not found.");
				}
				DataRow same = FindSameId();
				if (same != null && same != row)
				{
					return new Result(this, 1, ResultSeverity.Error, "Record already exists.");
				}
				Write(row);
				return ProcessCollectionsRecursively ? StoreChildren() : Result.Success;
			}
		}

		/// <summary>Stores the child collections that were used: each item points at this component; new items are added (with keys of their own), the others updated.</summary>
		private Result StoreChildren()
		{
			Result result = Result.Success;
			foreach (KeyValuePair<string, object> part in new List<KeyValuePair<string, object>>(m_Parts))
			{
				FieldMap field = Meta.Field(part.Key);
				if (field == null || field.ChildItem == null)
				{
					continue;
				}
				FieldMap parent = field.ChildItem.Field(field.ChildParent);
				foreach (Component item in (IEnumerable)part.Value)
				{
					parent.Property.SetValue(item, parent.Reference == null ? PrimaryKey : this, null);
					if (!item.IsLoaded && item.Meta.Key.ColumnType == typeof(int))
					{
						item.PrimaryKey = 0;
					}
					item.ProcessCollectionsRecursively = true;
					result += item.IsLoaded ? item.Update() : item.Add();
				}
			}
			return result;
		}

		public virtual Result Delete()
		{
			lock (DataStore.Lock)
			{
				DataRow row = DataStore.Find(Meta, PrimaryKey);
				if (row == null)
				{
					return Result.NoDataFound;
				}
				row.Table.Rows.Remove(row);
				IsLoaded = false;
				return Result.Success;
			}
		}

		/// <summary>Loads the first component whose stored values equal the values set here; with none set, none (NoDataFound).</summary>
		public virtual Result Load()
		{
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (FieldMap field in Meta.Columns)
			{
				object value = Stored(field);
				if (value != DBNull.Value && !IsDefault(value))
				{
					where.Add(new IDOperativeByCommonID("", field.Name, ComparisonOperator.Equal, value));
				}
			}
			return where.Count == 0 ? Fill(null, 0) : LoadWhere(where);
		}

		/// <summary>Loads the first component that meets the conditions.</summary>
		public Result Load(DBOperativeCollection where)
		{
			return LoadWhere(where);
		}

		public virtual Result LoadByKey()
		{
			lock (DataStore.Lock)
			{
				return Fill(DataStore.Find(Meta, PrimaryKey), 2);
			}
		}

		public virtual Result LoadByID()
		{
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (FieldMap field in Meta.Id)
			{
				where.Add(new IDOperativeByCommonID("", field.Name, ComparisonOperator.Equal, Stored(field)));
			}
			return LoadWhere(where);
		}

		/// <summary>Blanks the stored values (a string becomes empty, as a blank column reads) and drops the references.</summary>
		public virtual Result Clear()
		{
			foreach (FieldMap field in Meta.Columns)
			{
				if (field.Reference == null)
				{
					Type type = field.Property.PropertyType;
					field.Property.SetValue(this, type.IsValueType ? Activator.CreateInstance(type) : type == typeof(string) ? "" : null, null);
				}
			}
			m_Parts.Clear();
			IsLoaded = false;
			return Result.Success;
		}

		/// <summary>Copies the stored values (and references) of another component of the same class.</summary>
		public virtual Result CopyFrom(IComponent source)
		{
			foreach (FieldMap field in Meta.Columns)
			{
				field.Property.SetValue(this, field.Property.GetValue(source, null), null);
			}
			return Result.Success;
		}

		/// <summary>Sets a property, or a property of a referenced component ("Reference.Property").</summary>
		public virtual Result SetProperty(string path, object value)
		{
			object target = this;
			string[] names = path.Split('.');
			for (int i = 0; i < names.Length; i++)
			{
				System.Reflection.PropertyInfo property = ComponentMetadata.Property(target.GetType(), names[i]);
				if (property == null)
				{
					continue;
				}
				if (i == names.Length - 1)
				{
					property.SetValue(target, Converter.ChangeType(value, property.PropertyType), null);
				}
				else
				{
					target = property.GetValue(target, null);
				}
			}
			return Result.Success;
		}
		#endregion

		#region Rows
		private Result LoadWhere(DBOperativeCollection where)
		{
			lock (DataStore.Lock)
			{
				List<DataRow> rows = DataStore.Select(Meta, where);
				return Fill(rows.Count > 0 ? rows[0] : null, 2);
			}
		}

		private DataRow FindSameId()
		{
			if (Meta.Id.Count == 1 && Meta.Id[0] == Meta.Key)
			{
				return null;
			}
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (FieldMap field in Meta.Id)
			{
				where.Add(new IDOperativeByCommonID("", field.Name, ComparisonOperator.Equal, Stored(field)));
			}
			List<DataRow> rows = DataStore.Select(Meta, where);
			return rows.Count > 0 ? rows[0] : null;
		}

		/// <summary>Reads a row into the properties; NoDataFound when there is no row.</summary>
		public Result Fill(DataRow row, int depth)
		{
			if (row == null)
			{
				IsLoaded = false;
				return Result.NoDataFound;
			}
			m_Parts.Clear();
			foreach (FieldMap field in Meta.Columns)
			{
				object value = row[field.Column];
				if (field.Reference == null)
				{
					field.Property.SetValue(this, Converter.ChangeType(value, field.Property.PropertyType), null);
					continue;
				}
				Component part = (Component)field.Property.GetValue(this, null);
				part.Meta.Key.Property.SetValue(part, Converter.ChangeType(value, part.Meta.Key.Property.PropertyType), null);
				if (depth > 0 && value != DBNull.Value)
				{
					part.Fill(DataStore.Find(part.Meta, value), depth - 1);
				}
			}
			IsLoaded = true;
			return Result.Success;
		}

		private void Write(DataRow row)
		{
			foreach (FieldMap field in Meta.Columns)
			{
				row[field.Column] = Stored(field);
			}
		}

		/// <summary>The value a property stores: a reference's key, DBNull for an unset date or reference.</summary>
		private object Stored(FieldMap field)
		{
			object value = field.Property.GetValue(this, null);
			if (field.Reference != null)
			{
				value = value == null ? null : ((IComponent)value).PrimaryKey;
				return value == null || IsDefault(value) ? DBNull.Value : value;
			}
			if (value is Enum)
			{
				return (int)value;
			}
			return value == null || (value is DateTime && (DateTime)value == DateTime.MinValue) ? DBNull.Value : value;
		}

		private static bool IsDefault(object value)
		{
			return value == null || (value is string && (string)value == "") || (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())));
		}
		#endregion
	}
	#endregion
}
