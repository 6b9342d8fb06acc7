using System.IO;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class DictionaryTests
	{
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

					gsDatabase.Query("update gs_dictitem set description = '男性' where dictid = 'AX' and dictvalue = '1'");
					Assert.Equal(0, dsMain.SetDSDepProp());
					Assert.Equal("男", OpenTests.Rows(dsMain)[0][intGender]);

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
