// Stand-in for the framework: how a component persists. A class names its table, key and natural
// key (TableAttribute); simple properties map to columns of their own name unless ColumnAttribute
// names another; a reference to another component maps to that component's key column; a child
// collection (ChildrenAttribute) holds the components whose given reference points back here.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Welririx.Core.Business
{
	#region Attributes
	/// <summary>The table of a component class, its key property and its natural key (comma-separated properties).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TableAttribute : Attribute
	{
		public TableAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
		public string Key { get; set; }
		public string Id { get; set; }
	}

	/// <summary>The physical column of a property.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ColumnAttribute : Attribute
	{
		public ColumnAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>A collection of the components whose reference property ParentProperty points at this one.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class ChildrenAttribute : Attribute
	{
		public ChildrenAttribute(string parentProperty)
		{
			ParentProperty = parentProperty;
		}

		public string ParentProperty { get; private set; }
	}

	/// <summary>A property that is not stored.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class NotStoredAttribute : Attribute
	{
	}
	#endregion

	#region FieldMap
	/// <summary>
	/// One stored property of a component class.
	/// </summary>
	public class FieldMap
	{
		public PropertyInfo Property { get; set; }
		public string Column { get; set; }

		/// <summary>The component class a reference points at; null for a simple value.</summary>
		public ComponentMetadata Reference { get; set; }

		/// <summary>For a child collection: the item class and its reference back to the parent.</summary>
		public ComponentMetadata ChildItem { get; set; }
		public string ChildParent { get; set; }

		public Type ColumnType
		{
			get
			{
				if (Reference != null)
				{
					return Reference.Key.ColumnType;
				}
				Type type = Property.PropertyType;
				return type.IsEnum ? typeof(int) : type;
			}
		}
	}
	#endregion

	#region ComponentMetadata
	/// <summary>
	/// The persistence metadata of a component class.
	/// </summary>
	public class ComponentMetadata
	{
		private static readonly Dictionary<Type, ComponentMetadata> s_ByType = new Dictionary<Type, ComponentMetadata>();
		private readonly Dictionary<string, FieldMap> m_Fields = new Dictionary<string, FieldMap>(StringComparer.OrdinalIgnoreCase);

		#region Properties
		public Type Type { get; private set; }
		public string Table { get; private set; }
		public FieldMap Key { get; private set; }
		public List<FieldMap> Id { get; private set; }
		public List<FieldMap> Columns { get; private set; }
		#endregion

		#region Lookup
		/// <summary>The metadata of a component class (or of the class an interface IX names: X).</summary>
		public static ComponentMetadata Get(Type type)
		{
			lock (s_ByType)
			{
				ComponentMetadata meta;
				if (!s_ByType.TryGetValue(type, out meta))
				{
					Type concrete = type;
					if (type.IsInterface)
					{
						concrete = type.Assembly.GetType(type.Namespace + "." + type.Name.Substring(1), false)
							?? ServerApplication.FindType(type.Namespace + "." + type.Name.Substring(1));
					}
					if (concrete == null || concrete.GetCustomAttributes(typeof(TableAttribute), true).Length == 0)
					{
						return null;
					}
					if (concrete != type)
					{
						meta = Get(concrete);
						s_ByType[type] = meta;
						return meta;
					}
					meta = new ComponentMetadata { Type = type };
					s_ByType[type] = meta;
					meta.Build();
				}
				return meta;
			}
		}

		/// <summary>The metadata of the class an application ("CDR.Project") and class name name.</summary>
		public static ComponentMetadata Find(string application, string className)
		{
			Type type = ServerApplication.FindType("Welririx." + application + "." + className)
				?? ServerApplication.FindType("Welririx." + application.Split('.')[0] + "." + className);
			return type == null ? null : Get(type);
		}

		public FieldMap Field(string name)
		{
			FieldMap field;
			return m_Fields.TryGetValue(name, out field) ? field : null;
		}
		#endregion

		#region Build
		private void Build()
		{
			TableAttribute table = (TableAttribute)Type.GetCustomAttributes(typeof(TableAttribute), true)[0];
			Table = table.Name;
			Columns = new List<FieldMap>();
			Id = new List<FieldMap>();
			foreach (PropertyInfo property in Type.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
			{
				string name = Name(property);
				if (name == null || property.DeclaringType == typeof(Component) || property.GetIndexParameters().Length > 0
					|| property.GetCustomAttributes(typeof(NotStoredAttribute), true).Length > 0 || m_Fields.ContainsKey(name))
				{
					continue;
				}
				FieldMap field = new FieldMap { Property = property };
				object[] column = property.GetCustomAttributes(typeof(ColumnAttribute), true);
				field.Column = column.Length > 0 ? ((ColumnAttribute)column[0]).Name : name;
				object[] children = property.GetCustomAttributes(typeof(ChildrenAttribute), true);
				if (children.Length > 0)
				{
					Type itemType = property.PropertyType;
					while (itemType != null && !(itemType.IsGenericType && itemType.GetGenericTypeDefinition() == typeof(ComponentCollection<>)))
					{
						itemType = itemType.BaseType;
					}
					field.ChildItem = Get(itemType.GetGenericArguments()[0]);
					field.ChildParent = ((ChildrenAttribute)children[0]).ParentProperty;
					m_Fields[name] = field;
					continue;
				}
				if (typeof(IComponent).IsAssignableFrom(property.PropertyType))
				{
					field.Reference = Get(property.PropertyType);
					if (field.Reference == null || !property.CanWrite)
					{
						continue;
					}
				}
				else if (!IsSimple(property.PropertyType) || !property.CanWrite)
				{
					continue;
				}
				m_Fields[name] = field;
				Columns.Add(field);
			}
			Key = Field(table.Key);
			foreach (string id in (table.Id ?? table.Key).Split(','))
			{
				Id.Add(Field(id.Trim()));
			}
		}

		/// <summary>The name of a public property, or of an explicit interface implementation ("IX.Name" gives "Name"); null for others.</summary>
		public static string Name(PropertyInfo property)
		{
			MethodInfo getter = property.GetGetMethod(true);
			if (getter != null && getter.IsPublic)
			{
				return property.Name;
			}
			return property.Name.Contains(".") ? property.Name.Substring(property.Name.LastIndexOf('.') + 1) : null;
		}

		/// <summary>A public property of a type, or its explicit interface implementation, by name.</summary>
		public static PropertyInfo Property(Type type, string name)
		{
			PropertyInfo found = type.GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
			if (found != null)
			{
				return found;
			}
			foreach (PropertyInfo property in type.GetProperties(BindingFlags.NonPublic | BindingFlags.Instance))
			{
				if (property.Name.EndsWith("." + name))
				{
					return property;
				}
			}
			return null;
		}

		private static bool IsSimple(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
		}
		#endregion
	}
	#endregion
}
