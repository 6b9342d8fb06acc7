// STAND-IN for Microsoft SQL Server (not available on these machines): starts the loopback TDS server
// on 127.0.0.1 and runs the SQL script files named on the command line (schema first, then data).
// Usage: dotnet run --project stubs -- PORT [script.sql ...]
using System;
using System.IO;
using System.Threading;

namespace PELVARO.SqlServerStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length < 1 || !int.TryParse(args[0], out int intPort))
			{
				Console.Error.WriteLine("usage: SqlServerStandIn PORT [script.sql ...]");
				return 2;
			}
			SqlEngine sqlEngine = new SqlEngine();
			for (int i = 1; i < args.Length; i++)
				sqlEngine.ExecuteBatch(File.ReadAllText(args[i]), null);
			using (TdsServer tdsServer = new TdsServer(sqlEngine, intPort))
			{
				Console.WriteLine("SQL Server stand-in listening on 127.0.0.1," + tdsServer.Port);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
