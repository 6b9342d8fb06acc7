using System;
using System.Data;
using System.IO;
using PELVARO.DataAccess;
using PELVARO.SqlServerStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELVARO.GSInfoList.Tests
{
	/// <summary>
	/// A fresh sample database (sql/gs_schema.sql, example/sample.sql) in the SQL Server stand-in, on a free port.
	/// </summary>
	public sealed class GsDatabase : IDisposable
	{
		public readonly TdsServer Server;
		public readonly string[] ConnInfo;

		public GsDatabase()
		{
			string strRoot = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(strRoot, "sql", "gs_schema.sql")))
				strRoot = Path.GetDirectoryName(strRoot.TrimEnd(Path.DirectorySeparatorChar));
			SqlEngine sqlEngine = new SqlEngine();
			sqlEngine.ExecuteBatch(File.ReadAllText(Path.Combine(strRoot, "sql", "gs_schema.sql")), null);
			sqlEngine.ExecuteBatch(File.ReadAllText(Path.Combine(strRoot, "example", "sample.sql")), null);
			Server = new TdsServer(sqlEngine, 0);
			ConnInfo = new[] { "127.0.0.1," + Server.Port, "gs", "sa", "x" };
		}

		/// <summary>
		/// Opens a data source as the product does: ClearAll, settings, Initialize, SetDSDepProp.
		/// </summary>
		public DataSource Open(DataSourceType dstType, string strSet, Action<DataSource> actSettings = null)
		{
			DataSource dsMain = Prepare(dstType, strSet, actSettings);
			Assert.Equal(0, dsMain.Initialize());
			Assert.Equal(0, dsMain.SetDSDepProp());
			return dsMain;
		}

		/// <summary>
		/// ClearAll and the settings of user u1 (group G01, function F01, module M01), before Initialize.
		/// </summary>
		public DataSource Prepare(DataSourceType dstType, string strSet, Action<DataSource> actSettings = null)
		{
			DataSource dsMain = new DataSource();
			dsMain.ClearAll();
			dsMain.ConnInfo = ConnInfo;
			dsMain.SourceType = dstType;
			dsMain.MainObject = strSet;
			dsMain.gsUser = "u1";
			dsMain.gsUserGroup = "G01";
			dsMain.gsFunction = "F01";
			dsMain.ModuleCode = "M01";
			actSettings?.Invoke(dsMain);
			return dsMain;
		}

		public DataTable Query(string strSQL) => new DataExchange(ConnInfo).ResultDataTable(strSQL);

		public void Dispose() => Server.Dispose();
	}
}
