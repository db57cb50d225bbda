// Stand-in for the framework: value conversions.
using System;
using System.Globalization;

namespace Welririx.Core
{
	/// <summary>
	/// Converts loosely typed values; a missing or unreadable value gives the type's default.
	/// </summary>
	public static class Converter
	{
		public static int CastToInt(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return 0;
			}
			if (value is Enum)
			{
				return (int)value;
			}
			int result;
			if (value is string)
			{
				return int.TryParse((string)value, NumberStyles.Any, CultureInfo.InvariantCulture, out result) ? result : 0;
			}
			return Convert.ToInt32(value, CultureInfo.InvariantCulture);
		}

		public static string CastToString(object value)
		{
			return value == null || value == DBNull.Value ? "" : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		/// <summary>Converts a value to the given type (strings are parsed; "Y" and "on" are true).</summary>
		public static object ChangeType(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (value == null || value == DBNull.Value || (value is string && (string)value == "" && target != typeof(string)))
			{
				return target.IsValueType ? Activator.CreateInstance(target) : null;
			}
			if (target.IsInstanceOfType(value))
			{
				return value;
			}
			if (target == typeof(bool) && value is string)
			{
				string text = ((string)value).Trim();
				return text == "Y" || text == "on" || text.Equals("true", StringComparison.OrdinalIgnoreCase) || text == "1";
			}
			if (target.IsEnum)
			{
				return value is string && !char.IsDigit(((string)value)[0]) ? Enum.Parse(target, (string)value) : Enum.ToObject(target, CastToInt(value));
			}
			if (target == typeof(DateTime) && value is string)
			{
				return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
			}
			if (target == typeof(string))
			{
				return CastToString(value);
			}
			return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
		}
	}
}
