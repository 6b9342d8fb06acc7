/*
 * Runs the example program against a fresh sample database, then reads back the people table, the
 * change history and the edit alerts to check that one edit, one insert and one delete were all
 * saved.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class ExampleTests
	{
		[Fact]
		public void TheExampleSavesItsEditInsertAndDeleteWithHistoryAndEditAlerts()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				PELVARO.GSInfoList.Example.Program.Main(new[] { gsDatabase.ConnInfo[0] });

				DataTable dtbPeople = gsDatabase.Query("select ZA0100, ZA0101, AA0107, ZC9993, AA01ID from AA01 order by AA01ID");
				// Person 0003 is missing because it was deleted, and the new person 0004 has been
				// appended with AA01ID 400.
				Assert.Equal(new[] { "0001 张三丰 1 1 100", "0002 李四 2 1 200", "0004 赵六 2 1 400" }, dtbPeople.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
				DataTable dtbHistory = gsDatabase.Query("select Flag, ZA0100, InfoField, OldValueCode, NewValueCode from gs_modifyrecord order by Flag");
				// Each row's columns are joined with spaces. Where the field and code columns are
				// empty, a row ends in three spaces, so only the edit row (flag 3) carries a field
				// and its old and new values.
				Assert.Equal(new[] { "1 0004   ", "2 0003   ", "3 0001 ZA0101 张三 张三丰" }, dtbHistory.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
				DataTable dtbAlerts = gsDatabase.Query("select EditType, ZA0100, InfoId, InfoField from gs_editalert order by EditType");
				Assert.Equal(new[] { "0 0001 AA01 ZA0101", "1 0004 AA01 ", "2 0003 AA01 " }, dtbAlerts.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
			}
		}
	}
}
