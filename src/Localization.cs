using System;
using System.ComponentModel;

namespace C1.Util.Localization
{
	/// <summary>
	/// A <see cref="DescriptionAttribute"/> that carries a lookup key beside its text.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class C1DescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1DescriptionAttribute"/> class.
		/// </summary>
		public C1DescriptionAttribute(string key, string description) : base(description)
		{
		}
	}

	/// <summary>
	/// A <see cref="CategoryAttribute"/> used on the grid's properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class C1CategoryAttribute : CategoryAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="C1CategoryAttribute"/> class.
		/// </summary>
		public C1CategoryAttribute(string category) : base(category)
		{
		}
	}
}
