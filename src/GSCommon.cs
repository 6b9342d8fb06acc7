namespace PELVARO.GSCommon
{
	/// <summary>
	/// GSC 公共方法与最近一次的错误信息
	/// </summary>
	public class GSC
	{
		#region 错误信息
		/// <summary>
		/// 保存数据时的错误信息（DataSource.Save 先清空，再逐条追加）
		/// </summary>
		public static string gsErrorMessage = "";

		/// <summary>
		/// 系统错误信息（数据库或数据源初始化的错误）
		/// </summary>
		public static string gsSysErrMessage = "";
		#endregion

		#region 公共方法
		/// <summary>
		/// 用分隔符连接两个字符串，任一为空（或null）时不加分隔符
		/// </summary>
		public static string JoinString(string strFirst, string strSecond, string strSeparator)
		{
			if (strFirst == null || strFirst == "")
				return strSecond ?? "";
			if (strSecond == null || strSecond == "")
				return strFirst;
			return strFirst + strSeparator + strSecond;
		}
		#endregion
	}

	/// <summary>
	/// 信息项的数据类型，以数字存放在 gs_property.DataType 中（0 为普通字符型）
	/// </summary>
	public enum PropDataType
	{
		Int = 1,
		Blob = 2,
		Image = 3,
		Date = 4,
		DateTime = 5,
		Boolean = 6,
		Attachment = 7,
		Multimedia = 8,
		Dictionary = 9,					// 代码（gs_dictitem）
		OrgDictCode = 10,
		MutilDict = 11,					// 多选代码，逗号分隔
		OrgDict = 12,					// 机构代码，DictId 为“表.字段”
		UpdownDictString = 13,
		BothCodeAndDefDictString = 14,
	}

	/// <summary>
	/// 信息项的管理属性，以数字存放在 gs_property.Restriction 中（0 为无限制）
	/// </summary>
	public enum Restriction
	{
		自动写入 = 1,					// 由数据库写入，新增记录时不写
	}
}
