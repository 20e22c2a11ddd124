using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using C1.Win.C1FlexGrid;
using Xunit;

namespace C1FlexGrid.Tests
{
	public class ColumnLayoutTests
	{
		// the designer's code for a grid's columns, as the converter on Cols writes it
		static ColumnCollection Designed(C1.Win.C1FlexGrid.C1FlexGrid grid)
		{
			TypeConverter tc = TypeDescriptor.GetProperties(grid)["Cols"].Converter;
			Assert.True(tc.CanConvertTo(typeof(InstanceDescriptor)));
			InstanceDescriptor id = (InstanceDescriptor)tc.ConvertTo(grid.Cols, typeof(InstanceDescriptor));
			return (ColumnCollection)id.Invoke();
		}

		// job: a layout set on one grid, written by the converter, assigned to a second grid
		[Fact]
		public void LayoutCopiesToSecondGrid()
		{
			using (GridForm a = new GridForm())
			using (GridForm b = new GridForm())
			{
				ColumnCollection cols = a.Grid.Cols;
				cols.Count = 6;
				cols.Frozen = 1;
				cols.MinSize = 10;
				cols.MaxSize = 300;
				cols.DefaultSize = 60;
				cols[1].Name = "Qty";
				cols[1].DataType = typeof(int);
				cols[1].Width = 120;
				cols[1].AllowSorting = false;
				cols[2].Caption = "Date";
				cols[2].DataType = typeof(DateTime);
				cols[2].TextAlign = TextAlignEnum.CenterCenter;
				cols[3].AllowEditing = false;
				cols[3].AllowMerging = true;
				cols[4].Visible = false;
				cols[5].DataType = typeof(System.Drawing.Image);

				// a column of the designer's collection, which has no grid, finds itself in it
				ColumnCollection designed = Designed(a.Grid);
				Assert.Equal(2, designed[2].SafeIndex);
				Assert.Equal(1, designed[2].DataIndex);
				designed[2].Selected = true;
				designed[2].Clear(ClearFlags.All);
				b.Grid.Cols = designed;

				ColumnCollection got = b.Grid.Cols;
				Assert.Equal(new int[] { 6, 1, 1, 10, 300, 60 },
					new int[] { got.Count, got.Fixed, got.Frozen, got.MinSize, got.MaxSize, got.DefaultSize });
				Assert.Same(got[1], got["Qty"]);
				Assert.Equal(typeof(int), got[1].DataType);
				Assert.Equal(TextAlignEnum.RightCenter, got[1].TextAlign);
				Assert.Equal(120, got[1].Width);
				Assert.False(got[1].AllowSorting);
				Assert.Equal("Date", got[2].Caption);
				Assert.Equal("d", got[2].Format);
				Assert.Equal(TextAlignEnum.CenterCenter, got[2].TextAlign);
				Assert.False(got[3].AllowEditing);
				Assert.True(got[3].AllowMerging);
				Assert.False(got[4].Visible);
				Assert.Equal(typeof(System.Drawing.Image), got[5].DataType);
				Assert.Equal(ImageAlignEnum.CenterCenter, got[5].ImageAlign);
			}
		}

		// job: values holding ':', ';' and '"' survive the round trip
		[Fact]
		public void QuotedValuesSurvive()
		{
			using (GridForm a = new GridForm())
			using (GridForm b = new GridForm())
			{
				a.Grid.Cols[1].Format = "{0:N2}";
				a.Grid.Cols[2].Format = "hh:mm;ss";
				a.Grid.Cols[2].Caption = "Say \"a;b:c\" now";
				a.Grid.Cols[3].Caption = "\"Quoted\"";
				a.Grid.Cols[3].ComboList = "x|y";

				b.Grid.Cols = Designed(a.Grid);

				Assert.Equal("{0:N2}", b.Grid.Cols[1].Format);
				Assert.Equal("hh:mm;ss", b.Grid.Cols[2].Format);
				Assert.Equal("Say \"a;b:c\" now", b.Grid.Cols[2].Caption);
				Assert.Equal("\"Quoted\"", b.Grid.Cols[3].Caption);
				Assert.Equal("x|y", b.Grid.Cols[3].ComboList);
			}
		}

		// job: a collection written by hand with the public constructor sets the grid's columns
		[Fact]
		public void HandWrittenCollectionSetsColumns()
		{
			using (GridForm f = new GridForm())
			{
				f.Grid.Cols = new ColumnCollection(4, 1, 0, 0, 0, 80, "1{Name:\"Price\";Width:120;}\t");
				Assert.Equal(4, f.Grid.Cols.Count);
				Assert.Equal(120, f.Grid.Cols["Price"].Width);
				Assert.Equal(1, f.Grid.Cols["Price"].Index);
				Assert.Equal(200, f.Grid.Cols[2].Left);
			}
		}

		// rule: entries with a bad or out-of-range index, and values that do not convert, are skipped
		[Fact]
		public void BadEntriesAreSkipped()
		{
			using (GridForm f = new GridForm())
			{
				f.Grid.Cols = new ColumnCollection(3, 1, 0, 0, 0, 80,
					"x{Name:\"A\";}\t7{Name:\"B\";}\t2{Width:wide;Name:\"C\";}\t");
				Assert.Null(f.Grid.Cols["A"]);
				Assert.Null(f.Grid.Cols["B"]);
				Assert.Equal(-1, f.Grid.Cols[2].Width);
				Assert.Equal("C", f.Grid.Cols[2].Name);
			}
		}
	}
}
