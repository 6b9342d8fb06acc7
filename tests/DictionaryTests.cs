/*
 * Opens AA04 and AA01 as GSObject data sources and checks how dictionary-coded columns are shown.
 * A code shows as its gs_dictitem description, or as the raw code once OriginalCode is set. A code
 * added to gs_dictitem after opening is found by Refresh. Clearing a field's dictid in gs_property
 * makes a newly opened source show the raw code. The second test turns on the XML cache under a
 * temporary application path and shows that SetDSDepProp keeps serving cached descriptions until
 * gs_areaparameter's DictModifyTime changes.
 */
using System.IO;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class DictionaryTests
	{
		[Fact]
		public void CodesShowAsTextOrAsCodesAndAMissingCodeIsLookedUp()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04");
				Assert.Equal(new object[] { "大学本科", "计算机,数学" }, new[] { OpenTests.Rows(dsMain)[0][1], OpenTests.Rows(dsMain)[0][2] });
				Assert.Equal("2", dsMain.DictOrderby("XL"));
				Assert.Equal("0", dsMain.DictOrderby("AB01.ZA0101"));

				// Code 41 did not exist when dsMain was opened, so showing 中专 after Refresh means
				// a code missing from the loaded dictionary is looked up again.
				gsDatabase.Query("insert into gs_dictitem values('XL', '41', '中专')");
				gsDatabase.Query("update AA04 set AA0405 = '41' where AA0401 = '复旦大学'");
				dsMain.Refresh();
				Assert.Equal("中专", OpenTests.Rows(dsMain)[1][1]);
				dsMain.OriginalCode = true;
				Assert.Equal(new object[] { "41", "03" }, new[] { OpenTests.Rows(dsMain)[1][1], OpenTests.Rows(dsMain)[1][2] });

				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				Assert.Equal(new object[] { "男", "总公司", "财务部" }, new[] { OpenTests.Rows(dsMain)[0][2], OpenTests.Rows(dsMain)[0][3], OpenTests.Rows(dsMain)[1][4] });

				gsDatabase.Query("update gs_property set dictid = '' where infofield = 'AB0111'");
				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				Assert.Equal("001002", OpenTests.Rows(dsMain)[1][4]);
			}
		}

		[Fact]
		public void TheXmlCacheIsReadBackAndRewrittenWhenDictModifyTimeChanges()
		{
			string strTemp = Directory.CreateTempSubdirectory().FullName;
			try
			{
				using (GsDatabase gsDatabase = new GsDatabase())
				{
					DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01", d => { d.gsUseXmlData = true; d.gsApplicationPath = Path.Combine(strTemp, "app"); });
					int intGender = dsMain.ListColumns["AA0107"].Index;
					Assert.Equal("男", OpenTests.Rows(dsMain)[0][intGender]);
					Assert.True(File.Exists(Path.Combine(strTemp, "app", "XmlData", "gs_dictitem_data.xml")));

					gsDatabase.Query("update gs_dictitem set description = '男性' where dictid = 'AX' and dictvalue = '1'");
					// The description was edited in the table, but the row still shows 男, so the
					// value comes from the cache file written at open.
					Assert.Equal(0, dsMain.SetDSDepProp());
					Assert.Equal("男", OpenTests.Rows(dsMain)[0][intGender]);

					// Only after this parameter changes does SetDSDepProp pick up the edited
					// description 男性.
					gsDatabase.Query("update gs_areaparameter set paramvalue = '2026-06-01 00:00:00' where paramname = 'DictModifyTime'");
					Assert.Equal(0, dsMain.SetDSDepProp());
					Assert.Equal("男性", OpenTests.Rows(dsMain)[0][intGender]);
				}
			}
			finally
			{
				Directory.Delete(strTemp, true);
			}
		}
	}
}
