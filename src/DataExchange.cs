/*
 * Wraps SQL Server access: each call builds its own connection from the stored connection string,
 * runs one command and disposes of the connection. The public query, statement and scalar methods
 * all pass through Execute. Execute binds optional @p parameters and runs a caller-supplied action
 * on the command. It turns any failure into an error code and keeps the text in ErrorMessage until
 * the next call clears it.
 */
using System;
using System.Data;
using System.Reflection;
using System.Data.SqlClient;

namespace PELVARO.DataAccess
{
	/// <summary>
	/// DataExchange 与 SQL Server 交换数据：查询结果表、执行语句、取单值
	/// 出错时返回数据库的错误号（0 为成功），错误信息保存在 ErrorMessage 中
	/// </summary>
	public class DataExchange
	{
		#region 变量声明
		private string strConnect;													//连接字符串
		private string strErrorMessage = "";										//最近一次的错误信息
		#endregion

		#region 构造函数
		/// <summary>
		/// strConnInfo：服务器、数据库、用户名、密码
		/// </summary>
		public DataExchange(string[] strConnInfo)
		{
			// Array positions: 0 server, 1 database, 2 user, 3 password; the array must hold at
			// least four entries.
			strConnect = "server=" + strConnInfo[0] + ";User ID=" + strConnInfo[2] + ";database=" + strConnInfo[1] + ";password=" + strConnInfo[3];
		}
		#endregion

		#region 属性声明
		public static Assembly gsAssembly => typeof(DataExchange).Assembly;

		/// <summary>
		/// 最近一次的错误信息
		/// </summary>
		public string ErrorMessage => strErrorMessage;
		#endregion

		#region 数据交换
		public DataTable ResultDataTable(string strSQL)
		{
			int intErr = 0;
			return ResultDataTable(strSQL, ref intErr);
		}

		/// <summary>
		/// 执行查询并返回结果表，出错时返回null
		/// </summary>
		public DataTable ResultDataTable(string strSQL, ref int intErr)
		{
			DataTable dtbReturn = new DataTable();
			// Fill runs inside Execute while the connection is open; on failure a partly filled
			// table is discarded and null returned.
			intErr = Execute(strSQL, null, cmd => new SqlDataAdapter(cmd).Fill(dtbReturn));
			return intErr == 0 ? dtbReturn : null;
		}

		public int ExecuteSql(string strSQL) => ExecuteSql(strSQL, null);

		/// <summary>
		/// 执行语句，objValues[i] 依次绑定到 @p0、@p1……
		/// </summary>
		public int ExecuteSql(string strSQL, object[] objValues) => Execute(strSQL, objValues, cmd => cmd.ExecuteNonQuery());

		public object GetSingleValue(string strSQL)
		{
			int intErr = 0;
			return GetSingleValue(strSQL, ref intErr);
		}

		/// <summary>
		/// 返回第一行第一列的值，出错时返回null
		/// </summary>
		public object GetSingleValue(string strSQL, ref int intErr)
		{
			object objValue = null;
			// objValue stays null on error, and a query with no rows also yields null, while a
			// NULL first cell yields DBNull.Value.
			intErr = Execute(strSQL, null, cmd => objValue = cmd.ExecuteScalar());
			return objValue;
		}
		#endregion

		#region 私有方法
		private int Execute(string strSQL, object[] objValues, Action<SqlCommand> actCommand)
		{
			// Cleared first so ErrorMessage only describes the latest call.
			strErrorMessage = "";
			try
			{
				using (SqlConnection sqlConnection = new SqlConnection(strConnect))
				using (SqlCommand cmd = new SqlCommand(strSQL, sqlConnection))
				{
					if (objValues != null)
						for (int i = 0; i < objValues.Length; i++)
							cmd.Parameters.AddWithValue("@p" + i, objValues[i] ?? DBNull.Value);
					sqlConnection.Open();
					actCommand(cmd);
				}
				return 0;
			}
			catch (SqlException SQLex)
			{
				strErrorMessage = SQLex.Message;
				// A SqlException numbered 0 is reported as -1 so that 0 keeps meaning success.
				return SQLex.Number == 0 ? -1 : SQLex.Number;
			}
			catch (Exception ex)
			{
				strErrorMessage = ex.Message;
				return -1;
			}
		}
		#endregion
	}
}
