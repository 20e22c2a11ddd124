using System;
using System.Globalization;

namespace C1.Win.C1FlexGrid.Util
{
	/// <summary>
	/// Converts property values to and from culture-invariant strings.
	/// </summary>
	internal static class Types
	{
		/// <summary>
		/// Returns the invariant string for a value (a type gives its name, assembly-qualified
		/// when it is not a core type).
		/// </summary>
		internal static string ToString(object value)
		{
			if (value == null)
				return "";
			Type t = value as Type;
			if (t != null)
				return t.Assembly == typeof(object).Assembly ? t.FullName : t.AssemblyQualifiedName;
			if (value is IFormattable)
				return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
			return value.ToString();
		}

		/// <summary>
		/// Returns the value of the given type that a string made by ToString stands for.
		/// </summary>
		internal static object FromString(string str, Type type)
		{
			if (type == typeof(string))
				return str;
			if (type == typeof(Type))
				return str.Length == 0 ? null : Type.GetType(str, true);
			if (type.IsEnum)
				return Enum.Parse(type, str);
			return Convert.ChangeType(str, type, CultureInfo.InvariantCulture);
		}
	}
}
