// Stand-in for the framework: small utilities the module calls: defaults, monikers, enum texts.
using System;
using System.Text.RegularExpressions;

namespace Welririx.Core
{
	#region NullDefault
	/// <summary>Default values.</summary>
	public static class NullDefault
	{
		public const string StringDefault = "";
	}
	#endregion

	#region Moniker
	/// <summary>
	/// Splits a moniker ("Family.Name.Component"): the family is everything before the last dot.
	/// </summary>
	public static class Moniker
	{
		public static string GetFamilyName(string moniker)
		{
			int dot = moniker.LastIndexOf('.');
			return dot < 0 ? "" : moniker.Substring(0, dot);
		}

		public static string GetCompName(string moniker)
		{
			return moniker.Substring(moniker.LastIndexOf('.') + 1);
		}
	}
	#endregion

	#region Enumerations
	/// <summary>
	/// Display texts of enum values: the member name with spaces between its words.
	/// </summary>
	public class EnumerationUtil
	{
		public string GetDisplayText(Enum value)
		{
			return Regex.Replace(value.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
		}

		/// <summary>The enum value a name or number stands for.</summary>
		public static T GetValue<T>(string text)
		{
			return (T)Converter.ChangeType(text, typeof(T));
		}
	}

	/// <summary>The enum display texts of the application.</summary>
	public class EnumerationsConfig
	{
		public EnumerationUtil GetEnumerationUtil(Type type)
		{
			return new EnumerationUtil();
		}
	}
	#endregion
}
