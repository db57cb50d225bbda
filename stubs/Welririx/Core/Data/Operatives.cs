// Stand-in for the framework: the query conditions the module builds. A condition names a
// property path of a component class ("Object.Property.Path") in an application ("CDR.Project").
using System;
using System.Collections;
using System.Collections.Generic;

namespace Welririx.Core.Data
{
	#region Enums
	/// <summary>How a condition compares; aliases share a value.</summary>
	public enum ComparisonOperator
	{
		Equal = 0,
		Equals = 0,
		NotEqual = 1,
		Like = 2,
		IsNull = 3,
		IsNotNull = 4,
		LessThan = 5,
		LessOrEqual = 6,
		LessThanEqualTo = 6,
		NotGreaterThanDate = 6,
		GreaterThan = 7,
		GreaterThanDate = 7,
		Future = 7,
		GreaterOrEqual = 8,
		GreaterThanEqualTo = 8,
		In = 9,
		AllOf = 9,
		NotIn = 10
	}

	/// <summary>How a condition joins the ones before it; aliases share a value.</summary>
	public enum Concatinator
	{
		And = 0,
		AND = 0,
		Or = 1,
		OR = 1,
		OpenParenthasis = 2
	}
	/// <summary>The direction of an order.</summary>
	public enum OrderByDirection
	{
		Ascending,
		Descending
	}
	#endregion

	#region Operatives
	/// <summary>
	/// A list of conditions, read left to right.
	/// </summary>
	public class DBOperativeCollection : List<DBOperative>
	{
	}

	/// <summary>
	/// A condition.
	/// </summary>
	public abstract class DBOperative
	{
		/// <summary>How the condition joins the ones before it.</summary>
		public Concatinator Join { get; set; }

		public object Value { get; set; }
	}

	/// <summary>
	/// A comparison of a property path with a value; without an operator, a sort item.
	/// </summary>
	public class IDOperativeByCommonID : DBOperative
	{
		public IDOperativeByCommonID(string application, string path, ComparisonOperator op, object value)
		{
			Application = application;
			Path = path;
			Operator = op;
			Value = value;
		}

		public IDOperativeByCommonID(string application, string path)
			: this(application, path, ComparisonOperator.Equal, null)
		{
		}

		public string Application { get; private set; }
		public string Path { get; private set; }
		public ComparisonOperator Operator { get; private set; }
	}

	/// <summary>
	/// A parenthesised group: its conditions joined by Inner, the group joined to the ones before it by Outer.
	/// </summary>
	public class IDOpNestCollection : DBOperative
	{
		public IDOpNestCollection(DBOperativeCollection operatives, Concatinator inner, Concatinator outer)
		{
			Operatives = operatives;
			Inner = inner;
			Join = outer;
		}

		public DBOperativeCollection Operatives { get; private set; }
		public Concatinator Inner { get; private set; }
	}
	#endregion
}
