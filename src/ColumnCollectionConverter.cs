using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;

namespace C1.Win.C1FlexGrid
{
	/// <summary>
	/// Turns a grid's columns into an <see cref="InstanceDescriptor"/> of the seven-argument
	/// <see cref="ColumnCollection"/> constructor, so that a designer writes the layout as code.
	/// </summary>
	internal class ColumnCollectionConverter : TypeConverter
	{
		/// <summary>
		/// Returns true for <see cref="InstanceDescriptor"/>.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}

		/// <summary>
		/// Converts a <see cref="ColumnCollection"/> to an <see cref="InstanceDescriptor"/>.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			ColumnCollection cols = value as ColumnCollection;
			if (destinationType == typeof(InstanceDescriptor) && cols != null)
			{
				System.Reflection.ConstructorInfo ci = typeof(ColumnCollection).GetConstructor(new Type[] {
					typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(int), typeof(string) });
				object[] args = new object[] { cols.Count, cols.Fixed, cols.Frozen,
					cols.MinSize, cols.MaxSize, cols.DefaultSize, cols.BuildString(false) };
				return new InstanceDescriptor(ci, args);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
