// STAND-IN for the GS database's procedures and functions on SQL Server (not available here): each is
// computed from the tables at every call. How each one decides, where the library does not tell:
// - gsp_get_propertyflag 'SET','TYPE','USER_OR_GROUP','FUNC'[,'ASSOC']: the stored gs_propertyflag.flag of
//   that set, datasourcetype, userid and funcid; else one built from the set's gs_property rows with
//   State '1' in their stored order, flag 1 where PropertySet is '1', else 0; TYPE '1' (a set shown with
//   its parent) puts the parent's (gs_structure.ParentId1) ZA0101 first. The set's keys (PKey) and its
//   <SET>ID are added, hidden, where the answer lacks them. ASSOC is not used.
// - gsp_get_associate @infoid, @infoidb and dbo.associate_propertyset('SET','OTHER',TYPE): the propertyset
//   of the gs_objectassociate row (infoida SET, infoidb OTHER, associatetype 1, or TYPE), else NULL / ''.
// - gsp_get_infoitem @infoid, @flag: the set's gs_property fields (State '1'), comma separated.
// - gsp_get_info @flag = 10, @infoid = TABLE, @showfield = FIELD: select ZA0100, FIELD from TABLE.
// - dbo.must_select_field('SET','FIELD',''): 1 where FIELD is one of SET's keys or SET's ID column.
// - p_show: pages the query (see PShow).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace PELVARO.SqlServerStandIn
{
	/// <summary>
	/// Procedure arguments, found by name (with or without @) or by position.
	/// </summary>
	internal class ProcArgs
	{
		private readonly List<KeyValuePair<string, object>> lstArgs;
		public ProcArgs(List<KeyValuePair<string, object>> lstArgs) { this.lstArgs = lstArgs; }

		public object Value(int intPosition, string strName)
		{
			foreach (KeyValuePair<string, object> kvpArg in lstArgs)
				if (kvpArg.Key != null && kvpArg.Key.TrimStart('@').Equals(strName, StringComparison.OrdinalIgnoreCase))
					return kvpArg.Value;
			return intPosition < lstArgs.Count && lstArgs[intPosition].Key == null ? lstArgs[intPosition].Value : null;
		}

		public string Text(int intPosition, string strName) => Value(intPosition, strName)?.ToString() ?? "";
	}

	public partial class SqlEngine
	{
		private static readonly string[] strProcedures = { "gsp_get_propertyflag", "gsp_get_associate", "gsp_get_infoitem", "gsp_get_info", "p_show" };

		private static bool IsProcedure(string strName) => strProcedures.Contains(strName, StringComparer.OrdinalIgnoreCase);

		private ResultSet RunProcedure(string strName, ProcArgs args, IDictionary<string, object> hstOutputs)
		{
			switch (strName.ToLowerInvariant())
			{
				case "gsp_get_propertyflag":
					return ScalarSet(PropertyFlag(args.Text(0, "infoid"), args.Text(1, "type"), args.Text(2, "userid"), args.Text(3, "funcid")));
				case "gsp_get_associate":
					return ScalarSet(Associate(args.Text(0, "infoid"), args.Text(1, "infoidb"), "1"));
				case "gsp_get_infoitem":
					return ScalarSet(string.Join(",", Query("select InfoField from gs_property where InfoId = @p0 and State = '1' order by rowid", args.Text(0, "infoid")).Rows.Select(r => r[0])));
				case "gsp_get_info":
					if (args.Text(0, "flag") != "10")
						throw new SqlServerError(50000, "gsp_get_info: this stand-in answers @flag = 10 only.");
					return Query("select ZA0100, " + Identifier(args.Text(2, "showfield")) + " from " + Identifier(args.Text(1, "infoid")));
				case "p_show":
					return PShow(args, hstOutputs);
				default:
					throw new SqlServerError(2812, "Could not find stored procedure '" + strName + "'.");
			}
		}

		private object RunFunction(string strName, ProcArgs args)
		{
			switch (strName.ToLowerInvariant())
			{
				case "associate_propertyset":
					return Associate(args.Text(0, ""), args.Text(1, ""), args.Text(2, "")) ?? "";
				case "must_select_field":
					string strSet = args.Text(0, "");
					return KeyFields(strSet).Contains(args.Text(1, ""), StringComparer.OrdinalIgnoreCase);
				default:
					throw new SqlServerError(4121, "Cannot find either column \"dbo\" or the user-defined function \"dbo." + strName + "\".");
			}
		}

		private string PropertyFlag(string strSet, string strType, string strUser, string strFunction)
		{
			ResultSet rstStored = Query("select flag from gs_propertyflag where infoid = @p0 and datasourcetype = @p1 and userid = @p2 and funcid = @p3", strSet, strType, strUser, strFunction);
			List<string> lstFlags = new List<string>();
			if (rstStored.Rows.Count > 0)
				lstFlags.AddRange(rstStored.Rows[0][0].ToString().Split(';', StringSplitOptions.RemoveEmptyEntries));
			else
			{
				if (strType == "1")
					lstFlags.Add(Query("select ParentId1 from gs_structure where infoid = @p0", strSet).Rows.Select(r => r[0]).FirstOrDefault() + ".ZA0101,0");
				foreach (object[] objRow in Query("select InfoField, PropertySet from gs_property where InfoId = @p0 and State = '1' order by rowid", strSet).Rows)
					lstFlags.Add(strSet + "." + objRow[0] + "," + ("1".Equals(objRow[1]) ? "1" : "0"));
			}
			foreach (string strKey in KeyFields(strSet))
				if (!lstFlags.Any(f => f.StartsWith(strSet + "." + strKey + ",", StringComparison.OrdinalIgnoreCase)))
					lstFlags.Add(strSet + "." + strKey + ",1");
			return string.Join(";", lstFlags);
		}

		private string[] KeyFields(string strSet)
		{
			string strPKey = Query("select PKey from gs_structure where infoid = @p0", strSet).Rows.Select(r => r[0]?.ToString()).FirstOrDefault() ?? "";
			return strPKey.Split(',', StringSplitOptions.RemoveEmptyEntries).Append(strSet + "ID").Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
		}

		private string Associate(string strSet, string strOther, string strType)
		{
			return (string)Query("select propertyset from gs_objectassociate where infoida = @p0 and infoidb = @p1 and associatetype = @p2", strSet, strOther, strType).Rows.Select(r => r[0]).FirstOrDefault();
		}

		/// <summary>
		/// p_show: @Type 0 and 1 page `select @FdShow from @FdFrom where @FdWhere order by @FdOrder`, @Type 2
		/// pages @QueryStr. With @Filter '': page 1 is the first @PageSize + @Rows rows, page p > 1 the
		/// @PageSize + 2*@Rows rows from row @PageSize*(p-1) - @Rows on, and @Count is the query's row count;
		/// with a @Filter: every row of the query that also meets it.
		/// </summary>
		private ResultSet PShow(ProcArgs args, IDictionary<string, object> hstOutputs)
		{
			string strQuery;
			if (args.Text(7, "Type") == "2")
				strQuery = TranslateSelect(args.Text(0, "QueryStr"));
			else
			{
				strQuery = "select " + args.Text(3, "FdShow") + " from " + args.Text(4, "FdFrom");
				if (args.Text(5, "FdWhere").Trim() != "")
					strQuery += " where " + args.Text(5, "FdWhere");
				if (args.Text(6, "FdOrder").Trim() != "")
					strQuery += " order by " + args.Text(6, "FdOrder");
				strQuery = TranslateSelect(strQuery);
			}
			string strFilter = args.Text(10, "Filter");
			if (strFilter.Trim() != "")
				return RunSqlite("select * from (" + strQuery + ") where " + strFilter, null).Set;

			ResultSet rstAll = RunSqlite(strQuery, null).Set;
			int intPageSize = Convert.ToInt32(args.Value(1, "PageSize"));
			int intPage = Convert.ToInt32(args.Value(2, "PageCurrent"));
			int intRows = Convert.ToInt32(args.Value(9, "Rows"));
			int intFirst = intPage <= 1 ? 1 : intPageSize * (intPage - 1) - intRows;
			int intCount = intPage <= 1 ? intPageSize + intRows : intPageSize + 2 * intRows;
			hstOutputs["@Count"] = rstAll.Rows.Count;
			rstAll.Rows = rstAll.Rows.Skip(Math.Max(intFirst - 1, 0)).Take(intCount).ToList();
			return rstAll;
		}

		private ResultSet Query(string strSQL, params object[] objValues)
		{
			Dictionary<string, object> hstParameters = new Dictionary<string, object>();
			for (int i = 0; i < objValues.Length; i++)
				hstParameters["@p" + i] = objValues[i];
			return RunSqlite(strSQL, hstParameters).Set;
		}

		private static string Identifier(string strName)
		{
			if (!Regex.IsMatch(strName, @"^\w+$"))
				throw new SqlServerError(102, "Incorrect syntax near '" + strName + "'.");
			return strName;
		}
	}
}
