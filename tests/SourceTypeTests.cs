/*
 * Opens AA01 and AA04 under the GSTable, GSQuery, Query and GSCustomQuery source types and checks
 * the resulting column names, captions, keys, row order and row counts. Columns reads ListColumns
 * by index up to gsCount, and each full name is the table name joined to the field name.
 */
using System.Linq;
using PELVARO.GSCommon;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class SourceTypeTests
	{
		private static string[] Columns(DataSource dsMain) => Enumerable.Range(0, dsMain.ListColumns.gsCount).Select(i => dsMain.ListColumns[i].FullName).ToArray();

		[Fact]
		public void GSTablePutsTheGroupingFieldsAndKeysFirstAndSortsByThem()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				// With ObjectAssociate AB01, the grouping fields AB0110 and AB0111 come first and
				// then the keys. Rows run 0001, 0003, 0002, and column AB0111 shows a name rather
				// than its code.
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSTable, "AA01", d => { d.gsDS_Select = "*"; d.ObjectAssociate = "AB01"; });
				Assert.Equal(new[] { "AA01AB0110", "AA01AB0111", "AA01ZA0100", "AA01ZA0101" }, Columns(dsMain).Take(4));
				Assert.Equal(new[] { "AB0110", "AB0111" }, dsMain.GroupFields);
				Assert.Equal("AB0111", dsMain.ListColumns["AB0110"].Dependent);
				Assert.Equal(new object[] { "0001", "0003", "0002" }, OpenTests.Rows(dsMain).Select(r => r[2]));
				Assert.Equal("人事部", OpenTests.Rows(dsMain)[0][1]);
			}
		}

		[Fact]
		public void GSQueryKeepsTheTablesOfItsColumnsAndTopCountKeepsTheRealRowCount()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSQuery, "AA04", d =>
				{
					d.gsDS_Select = "AA01.ZA0101,AA04.AA0401,AA04.AA0405";
					d.gsDS_From = "AA01 inner join AA04 on AA01.ZA0100 = AA04.ZA0100";
					d.gsDS_Where = "AA04.AA0405 = '21'";
					d.gsDS_Orderby = "AA04.AA0401";
					d.mTopCount = 1;
					d.PrimaryKey = new[] { "ZA0100", "AA04ID" };
				});
				// Selected columns keep their table prefix, and the PrimaryKey fields are appended
				// with the ZMFZYKEY prefix. GetRowsKeys(1, 1) reads those key values from the
				// first row.
				Assert.Equal(new[] { "AA01ZA0101", "AA04AA0401", "AA04AA0405", "ZMFZYKEYZA0100", "ZMFZYKEYAA04ID" }, Columns(dsMain));
				Assert.Equal(new[] { "0001", "100" }, dsMain.GetRowsKeys(1, 1)[0]);
				Assert.Equal(new[] { "姓名", "学校", "学历" }, OpenTests.Captions(dsMain));
				Assert.Equal(new object[] { "张三", "北京大学", "大学本科" }, OpenTests.Rows(dsMain).Single().Take(3));
				// mTopCount 1 leaves a single shown row, while GetActualRowCount still reports
				// both rows that meet the where clause.
				Assert.Equal(2, dsMain.GetActualRowCount());

				// A Query source takes its whole SQL from gsDSSQL with an empty MainObject.
				// GetRow(2) matches the second shown row, so row numbers start at 1.
				dsMain = gsDatabase.Open(DataSourceType.Query, "", d => d.gsDSSQL = "select ZA0100, ZA0101 from AA01 where AA0107 = '1' order by ZA0100");
				Assert.Equal(new object[] { "王五" }, OpenTests.Rows(dsMain).Skip(1).Select(r => r[1]));
				Assert.Equal("王五", dsMain.GetNameString(dsMain.GetRow(2)));
			}
		}

		[Fact]
		public void GSCustomQueryOpensASavedSetAndRefusesAnUnknownName()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				// The saved set named by gsDataSourceName supplies MainObject AA04 and its
				// columns.
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSCustomQuery, "", d => d.gsDataSourceName = "我的学历");
				Assert.Equal("AA04", dsMain.MainObject);
				Assert.Equal(new[] { "学校", "学历" }, OpenTests.Captions(dsMain));
				Assert.Equal(new object[] { "北京大学", "清华大学", "复旦大学" }, OpenTests.Rows(dsMain).Select(r => r[0]));

				// Prepare is used instead of Open because Open asserts a zero return. For an
				// unknown name, Initialize returns this code and sets GSC.gsSysErrMessage.
				Assert.Equal(77977825, gsDatabase.Prepare(DataSourceType.GSCustomQuery, "", d => d.gsDataSourceName = "没有的集").Initialize());
				Assert.Equal("自定义名“没有的集”不存在！", GSC.gsSysErrMessage);
			}
		}
	}
}
