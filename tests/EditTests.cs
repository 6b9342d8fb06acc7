/*
 * Works a GSObject data source through its edit buffer against the GsDatabase fixture. ModifyData,
 * Insert, Delete and RemoveNewRow change what the Get…Modified and row-count calls report, while
 * GetOriginData and the database keep the loaded values until Save. ClearEditPool drops every
 * pending change, so a later Save writes nothing. RemoveNewRow undoes only the insert, so a delete
 * and an edit made around it are still saved. Save refuses a new row whose key column is empty,
 * returning 515 with a message and writing no row, and it stores a 20,000-byte photo exactly.
 */
using System.Data;
using System.Linq;
using PELVARO.GSCommon;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class EditTests
	{
		[Fact]
		public void ReadingShowsEditsOnlyInTheModifiedData()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				int intName = dsMain.ListColumns["ZA0101"].ListIndex;
				dsMain.ModifyData(2, intName, "李四光");
				Assert.Equal("李四光", dsMain.GetModifiedData(intName, 2));
				Assert.Equal("李四", dsMain.GetOriginData(intName, 2));
				Assert.Equal(new object[] { "李四光", "王五" }, dsMain.GetModifiedData(new[] { intName }, 2, 5).Take(2).Select(r => r[0]));
				Assert.Equal(200, dsMain.GetOriginData(dsMain.ListColumns["AA01ID"].ListIndex, 2));
				Assert.Equal(new[] { "0002", "0003" }, dsMain.GetRowsKeys(2, 2).Select(k => k[0]));
				Assert.Equal("李四", dsMain.GetNameString(dsMain.FindRows("AA0107 = '2'").Single()));
				Assert.Equal(3, dsMain.GetActualRowCount());
				object[,] objExport = dsMain.ExportDataArray(out object[][] objRaw);
				// The export holds 李四 where the edit put 李四光, so ExportDataArray gives loaded
				// values rather than pending edits.
				Assert.Equal(new object[] { "李四", "女" }, new[] { objExport[1, 1], objExport[1, 2] });
			}
		}

		[Fact]
		public void TheEditBufferKeepsInsertsDeletesAndChangesUntilCleared()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				dsMain.Insert(2);
				// Inserting one row raises the count from the three loaded rows to four and marks
				// the source as needing a save.
				Assert.Equal(4, dsMain.GetRowsCount());
				Assert.True(dsMain.RequireSave);
				dsMain.RemoveNewRow(1);
				Assert.Equal(3, dsMain.GetRowsCount());

				dsMain.Delete(2);
				Assert.True(dsMain.IsDeleted(2) && dsMain.ContainsDeleted(3) && dsMain.ContainsDeleted(dsMain.GetRow(3)));
				Assert.False(dsMain.IsDeleted(1));
				dsMain.ModifyData(1, dsMain.ListColumns["ZA0101"].ListIndex, "张三丰");
				Assert.True(dsMain.gsIsChange(1, dsMain.ListColumns["ZA0101"].ListIndex, out object objValue));
				Assert.Equal("张三丰", objValue);
				Assert.False(dsMain.gsIsChange(1, dsMain.ListColumns["AA0107"].ListIndex, out objValue));

				dsMain.ClearEditPool();
				Assert.False(dsMain.RequireSave);
				Assert.False(dsMain.IsDeleted(2));
				// Save returns 0 after ClearEditPool, and the name is still 张三, so the cleared
				// change to 张三丰 is not written.
				Assert.Equal(0, dsMain.Save(false));
				Assert.Equal("张三", gsDatabase.Query("select ZA0101 from AA01 where ZA0100 = '0001'").Rows[0][0]);
			}
		}

		[Fact]
		public void RemoveNewRowUndoesItsInsertSoLaterEditsAreSaved()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04");
				dsMain.Delete(1);
				dsMain.Insert(1);
				dsMain.RemoveNewRow(0);
				dsMain.ModifyData(3, dsMain.ListColumns["AA0401"].ListIndex, "复旦大学医学院");
				// Three rows remain in view: the insert was undone and the delete is still
				// pending.
				Assert.Equal(3, dsMain.GetActualRowCount());
				Assert.True(dsMain.ContainsDeleted(2));
				Assert.Equal(0, dsMain.Save(false));
				// The table goes from three rows to two: the deleted row is gone and the edited
				// row carries its new name.
				Assert.Equal(new object[] { "北京大学", "复旦大学医学院" }, gsDatabase.Query("select AA0401 from AA04 order by ZA0100").Rows.Cast<DataRow>().Select(r => r[0]));
			}
		}

		[Fact]
		public void ARowWithoutItsKeyIsNotSavedAndAPhotoIsSavedByteForByte()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataSource dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA04");
				dsMain.Insert(4);
				dsMain.ModifyData(4, dsMain.ListColumns["AA0401"].ListIndex, "南京大学");
				// Save refuses the new row because its key column is empty. It returns 515, sets
				// GSC.gsErrorMessage, and leaves AA04 at its three rows.
				Assert.Equal(515, dsMain.Save(false));
				Assert.Equal("\n主键列必须输入数据！", GSC.gsErrorMessage);
				Assert.Equal(3, gsDatabase.Query("select * from AA04").Rows.Count);

				// The photo is 20,000 bytes cycling through values 0 to 250. The final equality
				// check compares every byte read back from AA01.
				byte[] bytPhoto = Enumerable.Range(0, 20000).Select(i => (byte)(i % 251)).ToArray();
				dsMain = gsDatabase.Open(DataSourceType.GSObject, "AA01");
				dsMain.ModifyData(2, dsMain.ListColumns["ZA9998"].ListIndex, bytPhoto);
				Assert.Equal(0, dsMain.Save(false));
				Assert.Equal(bytPhoto, (byte[])gsDatabase.Query("select ZA9998 from AA01 where ZA0100 = '0002'").Rows[0][0]);
			}
		}
	}
}
