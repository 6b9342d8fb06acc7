namespace PELVARO.GSInfoList
{
	using System;
	using System.Collections;

	using EditAlert;
	using PELVARO.DataAccess;
	using PELVARO.GSCommon;

	/// <summary>
	///	GSDataColumns 多GSDataColumn集合
	/// 功能：允许用户以列名或列的顺序号引用列
	/// </summary>
	public class GSDataColumns
	{
		#region 数据结构
		/// <summary>
		/// Keeps insertion order. Index and ListIndex values point into this list.
		/// </summary>
		private ArrayList arlMain;
		private Hashtable hstMain;
		private Hashtable hstSimple;
		#endregion

		#region 构造函数
		/// <summary>
		///	GSDataColumns constructor
		/// </summary>
		public GSDataColumns()
		{
			// 通过在arlMain记忆列的添加顺序，以便访问
			arlMain = new ArrayList();

			// 通过列名访问（主要用于访问完全名称）
			hstMain = new Hashtable();

			// 完全名称中握有更简单的名称，用于另一种访问途径
			hstSimple = new Hashtable();
		}
		#endregion

		#region for Interface
		/// <summary>
		///	用GSDataColumn内部索引[]引用GSDataColumn内的列
		/// </summary>
		public GSDataColumn this[int intIndex]
		{
			get 
			{
				// An index outside 0 to gsCount-1 throws from ArrayList.
				return (GSDataColumn)arlMain[intIndex];
			}
		}

		/// <summary>
		///	用GSDataColumn内部索引[]引用GSDataColumn内的列
		/// </summary>
		public GSDataColumn this[string strFullName]
		{
			get 
			{
				// A table-qualified name wins over a plain name. If neither matches, the Hashtable
				// indexer returns null rather than throwing.
				if(hstMain.ContainsKey(strFullName))
					return (GSDataColumn)hstMain[strFullName];
				else
					// hstSimple最后的优先级
					return (GSDataColumn)hstSimple[strFullName];
			}
		}

		public int gsCount
		{
			get { return arlMain.Count; }
		}
		#endregion

		#region for Programming
		/// <summary>
		///	添加一个GSDataColumn的列
		/// </summary>
		public void Add(string strTable,string strColumnName, Type typOriginal)
		{
			// 创建一个新的列
			GSDataColumn dtcTmp = new GSDataColumn(strTable,strColumnName, typOriginal);
			// Index is the position in arlMain and ListIndex is one higher, e.g. the third column
			// added gets Index 2 and ListIndex 3.
			dtcTmp.intIndex = arlMain.Count;
			dtcTmp.intListIndex = dtcTmp.intIndex+1;		// 列表序号从1开始

			// Hashtable.Add throws on a repeated table+column key, before the column goes into
			// arlMain.
			hstMain.Add(strTable+strColumnName,dtcTmp);
			// 列名收录
			arlMain.Add(dtcTmp);
			// When two tables share a plain column name, only the first one added can be found by
			// that plain name.
			if(!hstSimple.ContainsKey(strColumnName))
				hstSimple.Add(strColumnName,dtcTmp);
		}

		/// <summary>
		///	判断GSDataColumn是否已经包含了该列名
		/// </summary>
		public bool Contains(string strFullName)
		{
			// Uses the same lookup order as the string indexer, so true here means that indexer
			// returns a column.
			if(hstMain.Contains(strFullName))
				return true;
			else
				// hstSimple是最后的优先根由
				if(hstSimple.Contains(strFullName))
					return true;
		
			return false;
		}
		#endregion
	}

}
