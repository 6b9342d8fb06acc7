// STAND-IN for Microsoft SQL Server, which these machines can't have: it runs the T-SQL that the
// library sends on an in-memory SQLite database (Microsoft.Data.Sqlite). Not the real server.
//
// What it does with SQL Server's dialect:
// - a batch is split at ';' and at line breaks that start a new statement, outside quotes and parentheses;
//   it runs in one transaction, rolled back when a statement fails;
// - `select top N` / `top 100 percent`, `ALIAS = expr` in a select list, `insert T(...)`, `delete T where`,
//   `delete T from ... where`, `update T set ... from ... where`, `if [not] exists(select ...) ... else ...`,
//   `declare @x binary(16) select @x = textptr(C) from T where W` + `updatetext T.C @x null null @p` (the
//   column gets the value), procedure calls with or without EXEC, `select dbo.fn(...)`;
// - a unique key is checked at the end of an update, as SQL Server does (SQLite checks it row by row);
// - CREATE TABLE: character columns compare without case (as a CI collation does) and refuse a text
//   longer than their declared length (varchar counts code page 936 bytes, nvarchar characters);
// - errors carry SQL Server's numbers: 515 NULL into NOT NULL, 547 foreign key, 2601 duplicate key,
//   8152 text too long, 208 unknown table, 50000 anything else.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace PELVARO.SqlServerStandIn
{
	/// <summary>
	/// A result set: column names, .NET types and rows.
	/// </summary>
	public class ResultSet
	{
		public string[] Names;
		public Type[] Types;
		public List<object[]> Rows = new List<object[]>();
	}

	/// <summary>
	/// What one statement gave: a result set, or a count of rows affected.
	/// </summary>
	public class StatementResult
	{
		public ResultSet Set;
		public int RowsAffected;
	}

	/// <summary>
	/// An error with SQL Server's number.
	/// </summary>
	public class SqlServerError : Exception
	{
		public int Number;
		public SqlServerError(int intNumber, string strMessage) : base(strMessage) { Number = intNumber; }
	}

	/// <summary>
	/// The database: one in-memory SQLite connection, used by one request at a time.
	/// </summary>
	public partial class SqlEngine
	{
		private readonly SqliteConnection sqlConnection;
		private SqliteTransaction sqlTransaction;
		private readonly Dictionary<string, string[]> hstTextPointers = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		public readonly object Lock = new object();
		internal static readonly Encoding GBK;

		static SqlEngine()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			GBK = Encoding.GetEncoding(936);
		}

		public SqlEngine()
		{
			sqlConnection = new SqliteConnection("Data Source=:memory:");
			sqlConnection.Open();
			sqlConnection.CreateFunction<object, long>("gbklen", o => o is string s ? GBK.GetByteCount(s) : 0, true);
			using (SqliteCommand cmd = sqlConnection.CreateCommand())
			{
				cmd.CommandText = "pragma foreign_keys = on";
				cmd.ExecuteNonQuery();
			}
		}

		#region batches
		/// <summary>
		/// Runs a batch (its statements in one transaction) with parameters named @p0, @p1, ...
		/// </summary>
		public List<StatementResult> ExecuteBatch(string strSQL, IDictionary<string, object> hstParameters)
		{
			return InTransaction(() => SplitBatch(strSQL).Select(s => ExecuteStatement(s, hstParameters)).ToList());
		}

		/// <summary>
		/// Calls a procedure by name with (name or null, value) arguments; output values go into hstOutputs.
		/// </summary>
		public List<StatementResult> CallProcedure(string strName, List<KeyValuePair<string, object>> lstArgs, IDictionary<string, object> hstOutputs)
		{
			return InTransaction(() => new List<StatementResult> { new StatementResult { Set = RunProcedure(strName, new ProcArgs(lstArgs), hstOutputs) } });
		}

		/// <summary>
		/// One request at a time, in one transaction, rolled back when it fails.
		/// </summary>
		private List<StatementResult> InTransaction(Func<List<StatementResult>> fncRun)
		{
			lock (Lock)
			{
				sqlTransaction = sqlConnection.BeginTransaction();
				try
				{
					List<StatementResult> lstResults = fncRun();
					sqlTransaction.Commit();
					return lstResults;
				}
				catch
				{
					sqlTransaction.Rollback();
					throw;
				}
				finally
				{
					sqlTransaction = null;
					hstTextPointers.Clear();
				}
			}
		}

		/// <summary>
		/// Splits a batch at ';', at a line "GO", and at a line break followed by a statement keyword,
		/// outside quotes, brackets and parentheses; comments are dropped.
		/// </summary>
		public static List<string> SplitBatch(string strSQL)
		{
			List<string> lstStatements = new List<string>();
			StringBuilder sbdCurrent = new StringBuilder();
			int intDepth = 0;
			int i = 0;
			void Flush()
			{
				string strStatement = sbdCurrent.ToString().Trim();
				if (strStatement != "" && !strStatement.Equals("go", StringComparison.OrdinalIgnoreCase))
					lstStatements.Add(strStatement);
				sbdCurrent.Clear();
			}
			while (i < strSQL.Length)
			{
				char c = strSQL[i];
				if (c == '\'' || c == '"' || c == '[')
				{
					char chrEnd = c == '[' ? ']' : c;
					int j = i + 1;
					while (j < strSQL.Length && !(strSQL[j] == chrEnd && !(chrEnd != ']' && j + 1 < strSQL.Length && strSQL[j + 1] == chrEnd)))
						j += (chrEnd != ']' && strSQL[j] == chrEnd) ? 2 : 1;
					sbdCurrent.Append(strSQL, i, Math.Min(j + 1, strSQL.Length) - i);
					i = j + 1;
					continue;
				}
				if (c == '-' && i + 1 < strSQL.Length && strSQL[i + 1] == '-')
				{
					while (i < strSQL.Length && strSQL[i] != '\n')
						i++;
					continue;
				}
				if (c == '/' && i + 1 < strSQL.Length && strSQL[i + 1] == '*')
				{
					int j = strSQL.IndexOf("*/", i + 2);
					i = j < 0 ? strSQL.Length : j + 2;
					sbdCurrent.Append(' ');
					continue;
				}
				if (c == '(')
					intDepth++;
				else if (c == ')')
					intDepth--;
				else if (c == ';' && intDepth == 0)
				{
					Flush();
					i++;
					continue;
				}
				else if (c == '\n' && intDepth == 0)
				{
					Match mchNext = Regex.Match(strSQL.Substring(i + 1), @"^\s*(\w+)");
					string strWord = mchNext.Success ? mchNext.Groups[1].Value.ToLowerInvariant() : "";
					string strCurrent = sbdCurrent.ToString().TrimStart().ToLowerInvariant();
					if (strCurrent.Trim() == "go" || Regex.IsMatch(strWord, "^(insert|update|delete|declare|updatetext|create|drop|alter|if|exec|execute|go)$")
						|| (strWord == "select" && !strCurrent.StartsWith("insert") && !strCurrent.StartsWith("if")))
						Flush();
				}
				sbdCurrent.Append(c);
				i++;
			}
			Flush();
			return lstStatements;
		}
		#endregion

		#region statements
		private StatementResult ExecuteStatement(string strStatement, IDictionary<string, object> hstParameters)
		{
			string strWord = Regex.Match(strStatement, @"^\w+").Value.ToLowerInvariant();
			Match mchMatch;
			switch (strWord)
			{
				case "if":
					return ExecuteIf(strStatement, hstParameters);
				case "declare":
					mchMatch = Regex.Match(strStatement, @"^declare\s+(@\w+)\s+\w+(\s*\(\s*\d+\s*\))?\s+select\s+@\w+\s*=\s*textptr\s*\(\s*(\w+)\s*\)\s+from\s+(\S+)\s+where\s+(.+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (!mchMatch.Success)
						throw new SqlServerError(50000, "This stand-in runs declare only as a text pointer: " + strStatement);
					hstTextPointers[mchMatch.Groups[1].Value] = new[] { mchMatch.Groups[4].Value, mchMatch.Groups[3].Value, mchMatch.Groups[5].Value };
					return new StatementResult();
				case "updatetext":
					mchMatch = Regex.Match(strStatement, @"^updatetext\s+(\w+)\.(\w+)\s+(@\w+)\s+null\s+null\s+(@\w+)\s*$", RegexOptions.IgnoreCase);
					if (!mchMatch.Success || !hstTextPointers.TryGetValue(mchMatch.Groups[3].Value, out string[] strPointer))
						throw new SqlServerError(7133, "NULL textptr (text, ntext, or image pointer) passed to UpdateText function.");
					return RunSqlite("update " + strPointer[0] + " set " + strPointer[1] + " = " + mchMatch.Groups[4].Value + " where " + strPointer[2], hstParameters);
				case "exec":
				case "execute":
					return ExecuteStatement(strStatement.Substring(strWord.Length).TrimStart(), hstParameters);
				case "select":
					mchMatch = Regex.Match(strStatement, @"^select\s+dbo\.(\w+)\s*\((.*)\)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
					if (mchMatch.Success)
						return new StatementResult { Set = ScalarSet(RunFunction(mchMatch.Groups[1].Value, new ProcArgs(ParseArguments(mchMatch.Groups[2].Value)))) };
					return RunSqlite(TranslateSelect(strStatement), hstParameters);
				case "insert":
					return RunSqlite(Regex.Replace(strStatement, @"^insert\s+(?!into\b)", "insert into ", RegexOptions.IgnoreCase), hstParameters);
				case "delete":
					return RunSqlite(TranslateDelete(strStatement), hstParameters);
				case "update":
					return RunUpdate(TranslateUpdate(strStatement), hstParameters);
				case "create":
					return RunSqlite(TranslateCreate(strStatement), hstParameters);
				default:
					if (IsProcedure(strWord))
					{
						string strArgs = strStatement.Substring(strWord.Length).Trim();
						return new StatementResult { Set = RunProcedure(strWord, new ProcArgs(ParseArguments(strArgs)), new Dictionary<string, object>()) };
					}
					return RunSqlite(strStatement, hstParameters);
			}
		}

		/// <summary>
		/// SQLite checks a unique key row by row, SQL Server at the end of the statement: where an update
		/// collides with a row that it moves too (AA04ID = AA04ID + 100), its rows are taken out, updated
		/// aside and put back, so that only the final state is checked.
		/// </summary>
		private StatementResult RunUpdate(string strUpdate, IDictionary<string, object> hstParameters)
		{
			RunSqlite("savepoint gs_update", null);
			try
			{
				StatementResult stmResult = RunSqlite(strUpdate, hstParameters);
				RunSqlite("release gs_update", null);
				return stmResult;
			}
			catch (SqlServerError e) when (e.Number == 2601)
			{
				RunSqlite("rollback to gs_update", null);
				RunSqlite("release gs_update", null);
			}
			Match mchSet = Regex.Match(strUpdate, @"^update\s+(\w+)\s+set\s", RegexOptions.IgnoreCase);
			string strTable = mchSet.Groups[1].Value;
			int intWhere = TopLevelIndex(strUpdate, "where");
			string strSet = intWhere < 0 ? strUpdate.Substring(mchSet.Length) : strUpdate.Substring(mchSet.Length, intWhere - mchSet.Length);
			string strWhere = intWhere < 0 ? "" : " " + strUpdate.Substring(intWhere);
			string strColumns = string.Join(",", RunSqlite("pragma table_info(" + strTable + ")", null).Set.Rows.Select(r => r[1]));
			RunSqlite("pragma defer_foreign_keys = on", null);
			RunSqlite("create temp table gs_moved as select rowid as gs_rowid, * from " + strTable + strWhere, hstParameters);
			try
			{
				RunSqlite("update gs_moved set " + strSet, hstParameters);
				RunSqlite("delete from " + strTable + " where rowid in (select gs_rowid from gs_moved)", null);
				return RunSqlite("insert into " + strTable + "(rowid," + strColumns + ") select gs_rowid," + strColumns + " from gs_moved", null);
			}
			finally
			{
				RunSqlite("drop table gs_moved", null);
			}
		}

		private StatementResult ExecuteIf(string strStatement, IDictionary<string, object> hstParameters)
		{
			Match mchMatch = Regex.Match(strStatement, @"^if\s+(not\s+)?exists\s*\(", RegexOptions.IgnoreCase);
			if (!mchMatch.Success)
				throw new SqlServerError(50000, "This stand-in runs if only with [not] exists(select ...): " + strStatement);
			int intClose = MatchingParenthesis(strStatement, mchMatch.Length - 1);
			string strQuery = strStatement.Substring(mchMatch.Length, intClose - mchMatch.Length);
			bool blnExists = RunSqlite(TranslateSelect(strQuery), hstParameters).Set.Rows.Count > 0;
			string strRest = strStatement.Substring(intClose + 1).Trim();
			int intElse = TopLevelIndex(strRest, "else");
			string strThen = intElse < 0 ? strRest : strRest.Substring(0, intElse);
			string strElse = intElse < 0 ? "" : strRest.Substring(intElse + 4);
			string strChosen = (blnExists != (mchMatch.Groups[1].Value != "")) ? strThen : strElse;
			return strChosen.Trim() == "" ? new StatementResult() : ExecuteStatement(strChosen.Trim(), hstParameters);
		}
		#endregion

		#region T-SQL to SQLite
		/// <summary>
		/// top N, top 100 percent and ALIAS = expr items of a select.
		/// </summary>
		internal static string TranslateSelect(string strSelect)
		{
			string strLimit = "";
			Match mchTop = Regex.Match(strSelect, @"^\s*select\s+(distinct\s+)?top\s+(\d+)(\s+percent)?\s", RegexOptions.IgnoreCase);
			if (mchTop.Success)
			{
				if (mchTop.Groups[3].Value == "")
					strLimit = " limit " + mchTop.Groups[2].Value;
				strSelect = "select " + mchTop.Groups[1].Value + strSelect.Substring(mchTop.Length);
			}
			Match mchStart = Regex.Match(strSelect, @"^\s*select\s+(distinct\s+)?", RegexOptions.IgnoreCase);
			int intFrom = TopLevelIndex(strSelect, "from", mchStart.Length);
			string strList = intFrom < 0 ? strSelect.Substring(mchStart.Length) : strSelect.Substring(mchStart.Length, intFrom - mchStart.Length);
			List<string> lstItems = SplitTopLevel(strList, ',');
			for (int i = 0; i < lstItems.Count; i++)
			{
				Match mchAlias = Regex.Match(lstItems[i], @"^\s*(\w+)\s*=(?!=)\s*(.+?)\s*$", RegexOptions.Singleline);
				if (mchAlias.Success)
					lstItems[i] = " " + mchAlias.Groups[2].Value + " as " + mchAlias.Groups[1].Value;
			}
			return strSelect.Substring(0, mchStart.Length) + string.Join(",", lstItems) + (intFrom < 0 ? " " : " " + strSelect.Substring(intFrom)) + strLimit;
		}

		/// <summary>
		/// delete T where ..., delete T from ... where ...
		/// </summary>
		private static string TranslateDelete(string strDelete)
		{
			Match mchMatch = Regex.Match(strDelete, @"^delete\s+(?!from\b)(\w+)\s*", RegexOptions.IgnoreCase);
			if (!mchMatch.Success)
				return strDelete;
			string strTable = mchMatch.Groups[1].Value;
			string strRest = strDelete.Substring(mchMatch.Length);
			if (Regex.IsMatch(strRest, @"^from\s", RegexOptions.IgnoreCase))
				return "delete from " + strTable + " where rowid in (select " + strTable + ".rowid " + strRest + ")";
			return "delete from " + strTable + " " + strRest;
		}

		/// <summary>
		/// update T set ... from ... where ...
		/// </summary>
		private static string TranslateUpdate(string strUpdate)
		{
			int intFrom = TopLevelIndex(strUpdate, "from");
			if (intFrom < 0)
				return strUpdate;
			string strTable = Regex.Match(strUpdate, @"^update\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
			return strUpdate.Substring(0, intFrom) + " where rowid in (select " + strTable + ".rowid " + strUpdate.Substring(intFrom) + ")";
		}

		/// <summary>
		/// Character columns compare without case and refuse a text longer than their length.
		/// </summary>
		private static string TranslateCreate(string strCreate)
		{
			int intOpen = strCreate.IndexOf('(');
			if (intOpen < 0 || !Regex.IsMatch(strCreate, @"^create\s+table\s", RegexOptions.IgnoreCase))
				return strCreate;
			int intClose = MatchingParenthesis(strCreate, intOpen);
			List<string> lstColumns = SplitTopLevel(strCreate.Substring(intOpen + 1, intClose - intOpen - 1), ',');
			for (int i = 0; i < lstColumns.Count; i++)
			{
				Match mchColumn = Regex.Match(lstColumns[i], @"^\s*\[?(\w+)\]?\s+(n?)(var)?char\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
				if (mchColumn.Success)
					lstColumns[i] += " collate nocase check(" + (mchColumn.Groups[2].Value == "" ? "gbklen" : "length") + "(" + mchColumn.Groups[1].Value + ") <= " + mchColumn.Groups[4].Value + ")";
				else if (Regex.IsMatch(lstColumns[i], @"^\s*\[?\w+\]?\s+n?text\b", RegexOptions.IgnoreCase))
					lstColumns[i] += " collate nocase";
			}
			return strCreate.Substring(0, intOpen + 1) + string.Join(",", lstColumns) + strCreate.Substring(intClose);
		}

		/// <summary>
		/// Where a word stands outside quotes and parentheses, or -1.
		/// </summary>
		internal static int TopLevelIndex(string strText, string strWord, int intStart = 0)
		{
			int intDepth = 0;
			for (int i = intStart; i < strText.Length; i++)
			{
				char c = strText[i];
				if (c == '\'')
				{
					i = strText.IndexOf('\'', i + 1);
					if (i < 0)
						return -1;
				}
				else if (c == '(')
					intDepth++;
				else if (c == ')')
					intDepth--;
				else if (intDepth == 0 && string.Compare(strText, i, strWord, 0, strWord.Length, StringComparison.OrdinalIgnoreCase) == 0
					&& (i == 0 || !IsWordChar(strText[i - 1])) && (i + strWord.Length == strText.Length || !IsWordChar(strText[i + strWord.Length])))
					return i;
			}
			return -1;
		}

		private static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '.';

		internal static List<string> SplitTopLevel(string strText, char chrSeparator)
		{
			List<string> lstParts = new List<string>();
			int intDepth = 0, intStart = 0;
			bool blnQuoted = false;
			for (int i = 0; i < strText.Length; i++)
			{
				char c = strText[i];
				if (c == '\'')
					blnQuoted = !blnQuoted;
				else if (!blnQuoted && c == '(')
					intDepth++;
				else if (!blnQuoted && c == ')')
					intDepth--;
				else if (!blnQuoted && intDepth == 0 && c == chrSeparator)
				{
					lstParts.Add(strText.Substring(intStart, i - intStart));
					intStart = i + 1;
				}
			}
			lstParts.Add(strText.Substring(intStart));
			return lstParts;
		}

		private static int MatchingParenthesis(string strText, int intOpen)
		{
			int intDepth = 0;
			for (int i = intOpen; i < strText.Length; i++)
			{
				if (strText[i] == '\'')
					i = strText.IndexOf('\'', i + 1);
				else if (strText[i] == '(')
					intDepth++;
				else if (strText[i] == ')' && --intDepth == 0)
					return i;
				if (i < 0)
					break;
			}
			throw new SqlServerError(102, "Incorrect syntax near '('.");
		}

		/// <summary>
		/// Procedure arguments: 'text', numbers, bare words or NULL, each maybe named (@name = value).
		/// </summary>
		internal static List<KeyValuePair<string, object>> ParseArguments(string strArgs)
		{
			List<KeyValuePair<string, object>> lstArgs = new List<KeyValuePair<string, object>>();
			if (strArgs.Trim() == "")
				return lstArgs;
			foreach (string strPart in SplitTopLevel(strArgs, ','))
			{
				Match mchArg = Regex.Match(strPart, @"^\s*(?:(@\w+)\s*=\s*)?(.*?)\s*$", RegexOptions.Singleline);
				string strValue = mchArg.Groups[2].Value;
				object objValue = strValue;
				if (strValue.Length >= 2 && strValue.StartsWith("'") && strValue.EndsWith("'"))
					objValue = strValue.Substring(1, strValue.Length - 2).Replace("''", "'");
				else if (strValue.Equals("null", StringComparison.OrdinalIgnoreCase))
					objValue = null;
				lstArgs.Add(new KeyValuePair<string, object>(mchArg.Groups[1].Success ? mchArg.Groups[1].Value : null, objValue));
			}
			return lstArgs;
		}
		#endregion

		#region SQLite
		/// <summary>
		/// Runs one statement on SQLite; its result columns typed from the declared column types.
		/// </summary>
		internal StatementResult RunSqlite(string strSQL, IDictionary<string, object> hstParameters)
		{
			try
			{
				using (SqliteCommand cmd = sqlConnection.CreateCommand())
				{
					cmd.Transaction = sqlTransaction;
					cmd.CommandText = strSQL;
					if (hstParameters != null)
						foreach (Match mchName in Regex.Matches(strSQL, @"@\w+"))
							if (!cmd.Parameters.Contains(mchName.Value) && hstParameters.TryGetValue(mchName.Value, out object objValue))
								cmd.Parameters.AddWithValue(mchName.Value, objValue ?? DBNull.Value);
					using (SqliteDataReader reader = cmd.ExecuteReader())
					{
						if (reader.FieldCount == 0)
							return new StatementResult { RowsAffected = Math.Max(reader.RecordsAffected, 0) };
						ResultSet rstResult = new ResultSet { Names = new string[reader.FieldCount], Types = new Type[reader.FieldCount] };
						string[] strDeclared = new string[reader.FieldCount];
						for (int i = 0; i < reader.FieldCount; i++)
						{
							rstResult.Names[i] = reader.GetName(i);
							try { strDeclared[i] = reader.GetDataTypeName(i).ToLowerInvariant(); }
							catch { strDeclared[i] = ""; }
						}
						while (reader.Read())
						{
							object[] objRow = new object[reader.FieldCount];
							for (int i = 0; i < objRow.Length; i++)
								objRow[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
							rstResult.Rows.Add(objRow);
						}
						for (int i = 0; i < reader.FieldCount; i++)
						{
							rstResult.Types[i] = DeclaredType(strDeclared[i]) ?? ValueType(rstResult.Rows.Select(r => r[i]));
							foreach (object[] objRow in rstResult.Rows)
								objRow[i] = ToType(objRow[i], rstResult.Types[i]);
						}
						return new StatementResult { Set = rstResult, RowsAffected = rstResult.Rows.Count };
					}
				}
			}
			catch (SqliteException e)
			{
				throw ToSqlServerError(e);
			}
		}

		private static SqlServerError ToSqlServerError(SqliteException e)
		{
			string strMessage = e.Message;
			if (strMessage.Contains("NOT NULL constraint failed"))
				return new SqlServerError(515, "Cannot insert the value NULL into column '" + strMessage.Split(':').Last().Trim(' ', '\'', '.') + "'; column does not allow nulls.");
			if (strMessage.Contains("FOREIGN KEY constraint failed"))
				return new SqlServerError(547, "The statement conflicted with a FOREIGN KEY constraint.");
			if (strMessage.Contains("UNIQUE constraint failed"))
				return new SqlServerError(2601, "Cannot insert duplicate key row: " + strMessage.Split(':').Last().Trim(' ', '\'', '.') + ".");
			if (strMessage.Contains("CHECK constraint failed"))
				return new SqlServerError(8152, "String or binary data would be truncated.");
			if (strMessage.Contains("no such table"))
				return new SqlServerError(208, "Invalid object name '" + strMessage.Split(':').Last().Trim(' ', '\'', '.') + "'.");
			return new SqlServerError(50000, strMessage);
		}

		private static Type DeclaredType(string strType)
		{
			switch (strType)
			{
				case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext":
					return typeof(string);
				case "int": case "smallint": case "tinyint":
					return typeof(int);
				case "bigint":
					return typeof(long);
				case "bit":
					return typeof(bool);
				case "datetime": case "smalldatetime": case "date":
					return typeof(DateTime);
				case "image": case "varbinary": case "binary":
					return typeof(byte[]);
				case "float": case "real":
					return typeof(double);
				case "decimal": case "numeric": case "money":
					return typeof(decimal);
				default:
					return null;
			}
		}

		/// <summary>
		/// The type of a computed column, from its values.
		/// </summary>
		private static Type ValueType(IEnumerable<object> objValues)
		{
			List<object> lstValues = objValues.Where(o => o != null).ToList();
			if (lstValues.Count == 0 || lstValues.Any(o => o is string))
				return typeof(string);
			if (lstValues.All(o => o is byte[]))
				return typeof(byte[]);
			if (lstValues.All(o => o is long))
				return lstValues.All(o => (long)o >= int.MinValue && (long)o <= int.MaxValue) ? typeof(int) : typeof(long);
			if (lstValues.All(o => o is long || o is double))
				return typeof(double);
			return lstValues[0].GetType();
		}

		internal static object ToType(object objValue, Type typTarget)
		{
			if (objValue == null || objValue.GetType() == typTarget)
				return objValue;
			if (typTarget == typeof(string))
				return objValue is byte[] bytValue ? Encoding.UTF8.GetString(bytValue) : Convert.ToString(objValue, System.Globalization.CultureInfo.InvariantCulture);
			if (typTarget == typeof(bool))
				return Convert.ToInt64(objValue) != 0;
			if (typTarget == typeof(DateTime))
				return Convert.ToDateTime(objValue, System.Globalization.CultureInfo.InvariantCulture);
			if (typTarget == typeof(byte[]))
				return objValue is string strValue ? Encoding.UTF8.GetBytes(strValue) : objValue;
			return Convert.ChangeType(objValue, typTarget, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static ResultSet ScalarSet(object objValue)
		{
			ResultSet rstResult = new ResultSet { Names = new[] { "" }, Types = new[] { objValue?.GetType() ?? typeof(string) } };
			rstResult.Rows.Add(new[] { objValue });
			return rstResult;
		}
		#endregion
	}
}
