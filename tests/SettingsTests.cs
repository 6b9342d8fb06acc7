/*
 * Covers saved column layouts, deletes through a free-SQL set, and the pass-through calls for
 * inherited rows, plain SQL and stored procedures. Each test opens its own sample database. The
 * delete test reads AA04 directly after each call to see what was left behind.
 */
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class SettingsTests
	{
		[Fact]
		public void ASavedColumnLayoutShowsOnTheNextOpenUntilItIsDeleted()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				// The second save replaces the first, so the next open shows only the single field
				// flagged 0, and AB0110 from the first save is gone.
				Assert.Equal(0, dsMain.SaveObjectPropFlag("AA01", "AA01.ZA0101,0;AA01.AB0110,0;AA01.ZA0100,1;AA01.AA01ID,1;AA01.ZC9993,1"));
				Assert.Equal(0, dsMain.SaveObjectPropFlag("AA01", "AA01.ZA0101,0;AA01.ZA0100,1;AA01.AA01ID,1;AA01.ZC9993,1"));
				Assert.Equal(new[] { "姓名" }, OpenTests.Captions(gsDatabase.Open(DataSourceType.GSObject, "AA01")));

				// Saving an empty layout with the true flag removes the stored layout, so the full
				// default caption list returns.
				Assert.Equal(0, dsMain.SaveObjectPropFlag("AA01", "", true));
				Assert.Equal(new[] { "人员编号", "姓名", "性别", "单位", "部门", "照片" }, OpenTests.Captions(gsDatabase.Open(DataSourceType.GSObject, "AA01")));

				// gsGetObjectProperty lists nine AA01 field rows, more than the six captions.
				// gsMustSelectField is true for the key AA04ID but false for AA0401.
				Assert.Equal(9, dsMain.gsGetObjectProperty("AA01").Rows.Count);
				Assert.True(dsMain.gsMustSelectField("AA04", "AA04ID"));
				Assert.False(dsMain.gsMustSelectField("AA04", "AA0401"));
			}
		}

		[Fact]
		public void AFreeSqlSetDeletesItsRowsAColumnsDataAndTemporaryRows()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSQuery, "AA04", d =>
				{
					d.gsDS_Select = "AA04.AA0401,AA04.AA0420";
					d.gsDS_From = "AA04 inner join AA01 on AA01.ZA0100 = AA04.ZA0100";
					// The name filter matches only person 0001, so the column and table deletes
					// touch only that person's two AA04 rows.
					d.gsDS_Where = "AA01.ZA0101 = '张三'";
				});
				Assert.Equal(0, dsMain.gsDeleteColData("AA0420"));
				// gsDeleteColData sets AA0420 to null on the two rows of 0001, while the 0002 row
				// keeps its value.
				Assert.Equal(new object[] { System.DBNull.Value, System.DBNull.Value, "03" }, gsDatabase.Query("select AA0420 from AA04 order by ZA0100, AA04ID").Rows.Cast<DataRow>().Select(r => r[0]));
				Assert.Equal(0, dsMain.gsDeleteTableData("AA04"));
				Assert.Equal(new object[] { "复旦大学" }, gsDatabase.Query("select AA0401 from AA04").Rows.Cast<DataRow>().Select(r => r[0]));
				// gsDeleteNewRow takes its own condition and removes the 0002 row, even though
				// that row lies outside the set's where clause.
				Assert.Equal(0, dsMain.gsDeleteNewRow("ZA0100 = '0002'"));
				Assert.Empty(gsDatabase.Query("select * from AA04").Rows);
			}
		}

		[Fact]
		public void InheritedRowsTablesStatementsAndProceduresGoThroughTheDataSource()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04");
				// AA04 inherits ZA0101 from the person row. GetInheritRow looks that row up by
				// person code and returns null for an unknown code.
				Assert.Equal("ZA0101", dsMain.InheritField);
				Assert.Equal("李四", dsMain.GetInheritRow("0002")["ZA0101"]);
				Assert.Null(dsMain.GetInheritRow("9999"));

				dsMain.gsExecuteSql("update AB01 set ZA0101 = '人力资源部' where ZA0100 = '001001'");
				Assert.Equal("人力资源部", dsMain.gsGetTable("select ZA0101 from AB01 where ZA0100 = '001001'").Rows[0][0]);

				// The command is passed by ref and errors come back through intErr. Flag 10
				// returns AB01 rows whose second column holds the requested show field.
				SqlCommand cmd = new SqlCommand("gsp_get_info");
				cmd.Parameters.AddWithValue("@flag", 10);
				cmd.Parameters.AddWithValue("@infoid", "AB01");
				cmd.Parameters.AddWithValue("@showfield", "ZA0101");
				DataTable dtbOrgs = dsMain.GetDataTableFromProcedure(ref cmd, out int intErr);
				Assert.Equal(0, intErr);
				Assert.Equal(new object[] { "总公司", "人力资源部", "财务部" }, dtbOrgs.Rows.Cast<DataRow>().Select(r => r[1]));

				cmd = new SqlCommand("gsp_get_info");
				cmd.Parameters.AddWithValue("@flag", 11);
				// With flag 11 alone the call fails, so the result is null and intErr carries the
				// SQL error number 50000.
				Assert.Null(dsMain.GetDataTableFromProcedure(ref cmd, out intErr));
				Assert.Equal(50000, intErr);
			}
		}
	}
}
