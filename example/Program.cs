/*
 * Runs one session against a DataSource: it sets the connection and user details, initializes,
 * prints the rows, edits a row, appends and fills a new row, deletes another, saves, reloads,
 * prints again and lists the recorded history. A setup error stops the run with its code and
 * GSC.gsSysErrMessage. The save result is printed on one line with GSC.gsErrorMessage.
 */
using System;
using System.Data;
using PELVARO.GSCommon;

namespace PELVARO.GSInfoList.Example
{
	/// <summary>
	/// Opens the people of the sample database (AA01) for user u1, edits, inserts, deletes and saves.
	/// Usage: dotnet run --project example -- SERVER   (e.g. 127.0.0.1,14330)
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			DataSource dsPeople = new DataSource();
			dsPeople.ClearAll();
			// The server comes from the first argument, with a loopback default; the other three
			// entries are passed as they stand.
			dsPeople.ConnInfo = new string[] { args.Length > 0 ? args[0] : "127.0.0.1,14330", "gs", "sa", "x" };
			dsPeople.SourceType = DataSourceType.GSObject;
			dsPeople.MainObject = "AA01";
			dsPeople.gsUser = "u1";
			dsPeople.gsUserGroup = "G01";
			dsPeople.gsFunction = "F01";
			dsPeople.ModuleCode = "M01";
			int intErr = dsPeople.Initialize();
			// SetDSDepProp runs only after Initialize returned 0, and either non-zero code ends
			// the run before any data is touched.
			if (intErr == 0)
				intErr = dsPeople.SetDSDepProp();
			if (intErr != 0)
			{
				Console.WriteLine("Initialize: " + intErr + " " + GSC.gsSysErrMessage);
				return;
			}
			Print(dsPeople);

			GSDataColumns gdsColumns = dsPeople.ListColumns;
			dsPeople.ModifyData(1, gdsColumns["ZA0101"].ListIndex, "张三丰");
			// Rows are addressed from 1 here: with 3 rows loaded, the new row is 4, one past the
			// last.
			int intNewRow = dsPeople.GetRowsCount() + 1;
			dsPeople.Insert(intNewRow);
			dsPeople.ModifyData(intNewRow, gdsColumns["ZA0100"].ListIndex, "0004");
			dsPeople.ModifyData(intNewRow, gdsColumns["ZA0101"].ListIndex, "赵六");
			dsPeople.ModifyData(intNewRow, gdsColumns["AA0107"].ListIndex, "2");
			// The next ModifyData copies AA01ID from the row above through GetOriginData, whose
			// arguments run column then row, the reverse of ModifyData's row then column.
			dsPeople.ModifyData(intNewRow, gdsColumns["AB0110"].ListIndex, "001");
			// 新行排在上一行之后：序号取上一行的序号
			dsPeople.ModifyData(intNewRow, gdsColumns["AA01ID"].ListIndex, dsPeople.GetOriginData(gdsColumns["AA01ID"].ListIndex, intNewRow - 1));
			// Delete comes after the insert, so intNewRow was counted before any row was removed.
			dsPeople.Delete(2);
			// Save's result and the error text are joined with no separator; newlines in the text
			// become spaces to keep one output line.
			Console.WriteLine("Save: " + dsPeople.Save(false) + GSC.gsErrorMessage.Replace("\n", " "));

			// The second Print follows Refresh, so it reads the data source after the save.
			dsPeople.Refresh();
			Print(dsPeople);
			Console.WriteLine("History:");
			foreach (DataRow drwHistory in dsPeople.GetHistory("InfoId = 'AA01' order by Flag").Rows)
				Console.WriteLine("  " + drwHistory["Flag"] + " " + drwHistory["ZA0100"] + " " + drwHistory["ZA0101"] + " " + drwHistory["FieldDesc"] + " " + drwHistory["OldValueDesc"] + " -> " + drwHistory["NewValueDesc"]);
		}

		/// <summary>
		/// The visible columns' captions, then the rows with codes as text.
		/// </summary>
		private static void Print(DataSource dsPeople)
		{
			GSDataColumns gdsColumns = dsPeople.ListColumns;
			// DataArray's second index is the column's position in ListColumns, hidden columns
			// included. Both loops below skip the same hidden indexes, so the captions and cells
			// stay aligned.
			object[,] objRows = dsPeople.DataArray(1, dsPeople.GetRowsCount(), out object[][] objRaw);
			for (int i = 0; i < gdsColumns.gsCount; i++)
				if (!gdsColumns[i].Hidden)
					Console.Write(gdsColumns[i].Caption + "\t");
			Console.WriteLine();
			for (int r = 0; r < objRows.GetLength(0); r++)
			{
				for (int i = 0; i < gdsColumns.gsCount; i++)
					if (!gdsColumns[i].Hidden)
						Console.Write(objRows[r, i] + "\t");
				Console.WriteLine();
			}
		}
	}
}
