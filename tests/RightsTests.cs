/*
 * Checks how XE05 group rights and stored gs_propertyflag rows shape the columns of AA01 and AA04
 * sets for user u1 of group G01.
 */
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class RightsTests
	{
		[Fact]
		public void TheGroupsFieldRightsHideOneColumnAndMakeAnotherReadOnly()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				// With module M01, AA0107 drops out of the captions and AB0111 is read-only. With
				// module M02, neither holds, so these rights depend on the module code.
				gsDatabase.Query("insert into XE05 values('G01', 'AA01', 'AA0107', '1', 'M01')");
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				Assert.Equal(new[] { "人员编号", "姓名", "单位", "部门", "照片" }, OpenTests.Captions(dsMain));
				Assert.True(dsMain.ListColumns["AB0111"].ReadOnly);
				Assert.False(dsMain.ListColumns["AB0110"].ReadOnly);

				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01", d => d.ModuleCode = "M02");
				Assert.False(dsMain.ListColumns["AB0111"].ReadOnly || dsMain.ListColumns["AA0107"].Hidden);
			}
		}

		[Fact]
		public void WithoutGroupRightsTheUsersOwnStoredFlagIsUsedElseAdmins()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				// With gsIsGroupRight off and only an admin row stored, the admin's layout
				// applies; flag 0 marks a shown column.
				gsDatabase.Query("insert into gs_propertyflag values('AA04', '0', 'admin', 'F01', 'AA04', 'AA04.AA0405,0;AA04.AA0401,1')");
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04", d => d.gsIsGroupRight = false);
				Assert.Equal(new[] { "学历" }, OpenTests.Captions(dsMain));

				// Once u1 has its own stored row, it takes precedence over the admin row.
				gsDatabase.Query("insert into gs_propertyflag values('AA04', '0', 'u1', 'F01', 'AA04', 'AA04.AA0410,0;AA04.AA0401,0')");
				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04", d => d.gsIsGroupRight = false);
				Assert.Equal(new[] { "入学时间", "学校" }, OpenTests.Captions(dsMain));

				// With group rights left on, the captions match neither stored row.
				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04");
				Assert.Equal(new[] { "学校", "学历", "专业" }, OpenTests.Captions(dsMain));
			}
		}
	}
}
