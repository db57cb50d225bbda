// Stand-in for the framework: the outcome of an operation.
using System;

namespace Welririx.Core
{
	#region ResultSeverity
	/// <summary>
	/// How bad a result is.
	/// </summary>
	public enum ResultSeverity
	{
		Success = 0,
		Information = 1,
		Warning = 2,
		Error = 3
	}
	#endregion

	#region Result
	/// <summary>
	/// The outcome of an operation: success (NoDataFound is a success that found nothing) or a
	/// failure with a code, a severity and a description. Adding two results keeps the worse one.
	/// </summary>
	public class Result
	{
		/// <summary>The code of a success that found no data.</summary>
		public const int NoDataFoundCode = 100;

		public Result(int code, ResultSeverity severity, string description)
			: this(null, code, severity, description)
		{
		}

		public Result(object source, int code, ResultSeverity severity, string description)
		{
			Source = source;
			Code = code;
			Severity = severity;
			Description = description ?? "";
		}

		#region Properties
		public static Result Success
		{
			get { return new Result(0, ResultSeverity.Success, ""); }
		}

		/// <summary>A success that found no data.</summary>
		public static Result NoDataFound
		{
			get { return new Result(NoDataFoundCode, ResultSeverity.Success, "No data found."); }
		}

		public object Source { get; private set; }
		public int Code { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Description { get; private set; }

		public bool IsSuccess
		{
			get { return Severity != ResultSeverity.Error; }
		}

		public bool IsNoDataFound
		{
			get { return IsSuccess && Code == NoDataFoundCode; }
		}
		#endregion

		/// <summary>Combines two results: a failure wins over a success, the first failure over a later one.</summary>
		public static Result operator +(Result first, Result second)
		{
			if (first == null)
			{
				return second;
			}
			if (second == null)
			{
				return first;
			}
			if (!first.IsSuccess)
			{
				return first;
			}
			if (!second.IsSuccess)
			{
				return second;
			}
			return first.IsNoDataFound ? first : second;
		}

		public override string ToString()
		{
			return Description;
		}
	}
	#endregion

	#region ResultException
	/// <summary>
	/// An exception that carries a failed result.
	/// </summary>
	public class ResultException : Exception
	{
		public ResultException(Result result) : base(result == null ? "" : result.Description)
		{
			Result = result;
		}

		public Result Result { get; private set; }
	}
	#endregion
}
