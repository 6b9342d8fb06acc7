namespace PELVARO.GSInfoList
{
	using EditAlert;
	using PELVARO.DataAccess;
	using PELVARO.GSCommon;
	/// <summary>
	/// GSInfoList: DataSourceType.GSObject = 0, GSObjectWithParent = 1, GSTable = 2, GSCustomQuery, GSQuery, Query
	/// </summary>
	public enum DataSourceType
	{
		GSObject = 0,				// 该项数据源定义的数据列不会发生变动
		GSObjectWithParent = 1,	// 该项数据源定义的数据列会随父对象的变动而发生变动
		GSTable = 2,				// 直接相应数据表
		/// <summary>
		/// Values from here on are numbered explicitly, so stored numbers keep their meaning if
		/// members are reordered.
		/// </summary>
		GSCustomQuery = 3,
		GSQuery = 4,
		Query = 5,
	}

	//定义两种删除记录的模式，Hide表示把记录隐藏，Mark表示用红色标记
	public enum DeletedRowShowStyle
	{
		/// <summary>
		/// The numeric values are fixed, so a stored or compared setting stays valid.
		/// </summary>
		Hide = 0,
		Mark = 1,
	}

}
