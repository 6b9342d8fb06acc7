/*
 * Runs DataExchange against the GsDatabase fixture and checks three things. It reads rows, and it
 * writes Chinese text and a 10,000-byte image through @p parameters and reads them back unchanged.
 * It also reports the server's error number through ref intErr or the ExecuteSql return value: 515
 * with a message naming NULL for a NULL insert, and 208 with a null table for an unknown table.
 */
using System.Data;
using PELVARO.DataAccess;
using Xunit;

namespace PELVARO.GSInfoList.Tests
{
	public class DataExchangeTests
	{
		[Fact]
		public void ReadsWritesImagesAndChineseAndReportsTheServersErrorNumber()
		{
			using (GsDatabase gsDatabase = new GsDatabase())
			{
				DataExchange dexMain = new DataExchange(gsDatabase.ConnInfo);
				int intErr = 0;
				DataTable dtbPeople = dexMain.ResultDataTable("select ZA0100, ZA0101, AA01ID from AA01 order by AA01ID", ref intErr);
				Assert.Equal(0, intErr);
				Assert.Equal(new object[] { "0001", "张三", 100 }, dtbPeople.Rows[0].ItemArray);

				// The answer carrying these 10,000 bytes back is split by TdsServer.Send into
				// packets of at most 4088 data bytes, so the byte-for-byte check covers reassembly
				// across packets.
				byte[] bytPhoto = new byte[10000];
				for (int i = 0; i < bytPhoto.Length; i++)
					bytPhoto[i] = (byte)(i * 7);
				Assert.Equal(0, dexMain.ExecuteSql("insert into AA01(ZA0100, ZA0101, ZA9998, AA01ID) values(@p0, @p1, @p2, @p3)", new object[] { "0009", "欧阳修", bytPhoto, 900 }));
				DataRow drwNew = dexMain.ResultDataTable("select ZA0101, ZA9998 from AA01 where ZA0100 = '0009'").Rows[0];
				Assert.Equal("欧阳修", drwNew["ZA0101"]);
				Assert.Equal(bytPhoto, (byte[])drwNew["ZA9998"]);
				Assert.Equal(3, dexMain.GetSingleValue("select count(*) from AA04"));

				Assert.Equal(515, dexMain.ExecuteSql("insert into AA01(ZA0100, ZA0101) values(@p0, @p1)", new object[] { null, "无名" }));
				Assert.Contains("NULL", dexMain.ErrorMessage);
				Assert.Null(dexMain.ResultDataTable("select * from XX99", ref intErr));
				Assert.Equal(208, intErr);
			}
		}
	}
}
