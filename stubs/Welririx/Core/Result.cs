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
		Error = 3,
		Severe = 4,
		Critical = 5,
		Fatal = 6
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
		public const ResultSeverity SEVERITY_ERROR = ResultSeverity.Error;

		public Result(long code, ResultSeverity severity, string description)
			: this(null, code, severity, description)
		{
		}

		public Result(long code, ResultSeverity severity, string description, Exception exception)
			: this(null, code, severity, description)
		{
			Exception = exception;
		}

		public Result(object source, long code, ResultSeverity severity, string description)
		{
			Source = source;
			Code = code;
			Severity = severity;
			Description = description ?? "";
		}

		/// <summary>A copy of another result.</summary>
		public Result(Result other)
			: this(other.Source, other.Code, other.Severity, other.Description)
		{
			Exception = other.Exception;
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
		public long Code { get; private set; }
		public Exception Exception { get; private set; }
		public ResultSeverity Severity { get; private set; }
		public string Description { get; private set; }

		public bool IsSuccess
		{
			get { return Severity < ResultSeverity.Error; }
		}

		public bool HasFailed
		{
			get { return !IsSuccess; }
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

		/// <summary>Two results are equal when their code and severity are.</summary>
		public static bool operator ==(Result first, Result second)
		{
			if ((object)first == null || (object)second == null)
			{
				return (object)first == (object)second;
			}
			return first.Code == second.Code && first.Severity == second.Severity;
		}

		public static bool operator !=(Result first, Result second)
		{
			return !(first == second);
		}

		public override bool Equals(object other)
		{
			return other is Result && this == (Result)other;
		}

		public override int GetHashCode()
		{
			return Code.GetHashCode();
		}

		public override string ToString()
		{
			return Description;
		}
	}
	#endregion

	#region Result codes
	/// <summary>Codes of the results the applet layer reports.</summary>
	public static class AppletResultCodes
	{
		public const long NULLComplist = 9001;
		public const long NOTFOUNDTreeState = 9002;
		public const long FAILEDApplicationTypeCloning = 9003;
	}

	/// <summary>Codes of unexpected errors.</summary>
	public enum ErrorNumberEnum
	{
		UnexpectedError = 9101,
		AddGridData = 9102
	}

	/// <summary>Codes of the persistence layer's results.</summary>
	public enum PersistenceResults
	{
		HSPERR_BASE_CHECK_CRITERIA = 9201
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

		public ResultException(string message, Result result) : base(message)
		{
			Result = result;
		}

		public Result Result { get; private set; }
	}
	#endregion
}
