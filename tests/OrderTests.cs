/*
 * Exercises filtering, sorting and row reordering on DataSource objects over the sample database.
 * Each test builds its own GsDatabase and opens sets through GsDatabase.Open. The DragDropRow
 * checks query the tables directly, because the moves change the stored AA01ID, AA04ID and ZC9993
 * values.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class OrderTests
	{
		/// <summary>
		/// Flattens each result row into one space-joined string, so whole tables compare as string
		/// arrays.
		/// </summary>
		private static string[] People(GsDatabase gsDatabase, string strSQL) => gsDatabase.Query(strSQL).Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)).ToArray();

		[Fact]
		public void FiltersApplyUntilRefreshAndCurrectRecordKeepsCurrentRecords()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				// AppendFilter narrows the next OpenDataSource to two rows, yet Refresh brings
				// back all three.
				dsMain.AppendFilter("AA01.AA0107 = '1'");
				Assert.Equal(0, dsMain.OpenDataSource());
				Assert.Equal(new object[] { "0001", "0003" }, OpenTests.Rows(dsMain).Select(r => r[0]));
				Assert.Equal(0, dsMain.Refresh());
				Assert.Equal(3, dsMain.GetRowsCount());

				// ReSetSQLItem swaps in a new where and order by. After InitSQLArray and a reopen,
				// only 0002 matches, and gsGetWhereString no longer holds the appended filter.
				dsMain.ReSetSQLItem(null, "AA01.AB0111 = '001002'", "AA01.ZA0100 desc");
				dsMain.InitSQLArray();
				Assert.Equal(0, dsMain.OpenDataSource());
				Assert.Equal(new object[] { "0002" }, OpenTests.Rows(dsMain).Select(r => r[0]));
				Assert.Equal("AA01.AB0111 = '001002'", dsMain.gsGetWhereString());

				// With CurrectRecord set, one AA04 row per person appears, and the later filter on
				// 0001 leaves just that person's row.
				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04", d => d.CurrectRecord = true);
				Assert.Equal(new object[] { "复旦大学", "清华大学" }, OpenTests.Rows(dsMain).Select(r => r[0]));
				dsMain.AppendFilter("AA04.ZA0100 = '0001'");
				Assert.Equal(0, dsMain.OpenDataSource());
				Assert.Equal(new object[] { "清华大学" }, OpenTests.Rows(dsMain).Select(r => r[0]));
			}
		}

		[Fact]
		public void GetFindRowsWithPagingOnReturnsTheRowsThatMeetTheFilter()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				// With paging on and a page size of 2, GetFindRows still returns both rows of
				// person 0001.
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04", d => { d.gsEnablePaging = true; d.gsPageSize = 2; });
				DataTable dtbFound = dsMain.GetFindRows("ZA0100 = '0001'");
				Assert.Equal(new object[] { "北京大学", "清华大学" }, dtbFound.Rows.Cast<DataRow>().Select(r => r["AA0401"]));
			}
		}

		[Fact]
		public void DragDropRowMovesARecordBeforeAnother()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				// Moving row 3 before row 1 reassigns the AA01ID values 100, 200 and 300: 0003
				// takes 100 and the other two shift down one slot.
				dsMain.DragDropRow(3, 1);
				Assert.Equal(new[] { "0003 100", "0001 200", "0002 300" }, People(gsDatabase, "select ZA0100, AA01ID from AA01 order by AA01ID"));

				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04", d => d.gsDS_Where = "AA04.ZA0100 = '0001'");
				// Within the where-limited set, the two rows of 0001 trade AA04ID values, and
				// ZC9993 ends up 0 and 1.
				dsMain.DragDropRow(2, 1);
				Assert.Equal(new[] { "清华大学 100 0", "北京大学 200 1" }, People(gsDatabase, "select AA0401, AA04ID, ZC9993 from AA04 where ZA0100 = '0001' order by AA04ID"));

				// gsDragDropRow takes key pairs of person code and AA04ID instead of row numbers.
				// Here it is checked only through the new AA04ID of the 0002 row.
				dsMain.gsDragDropRow(new[] { "0002", "100" }, new[] { "0001", "100" });
				Assert.Equal(new[] { "复旦大学 222" }, People(gsDatabase, "select AA0401, AA04ID from AA04 where ZA0100 = '0002'"));
			}
		}
	}
}
