/*
 * Holds the descriptive settings of one column: its table and column names, .NET type, defined
 * data type, restriction, display flags, sizes, ordering values and assorted dictionary and
 * condition strings. The constructor sets every value to a neutral default, except the table,
 * column name and original type, which the caller supplies. GSDataColumns creates each instance
 * and sets its two internal position fields, so only those two values depend on the order in which
 * columns are added. Every other value is read or replaced through plain properties.
 */
namespace PELVARO.GSInfoList
{
	using System;
	using System.Data;

	using EditAlert;
	using PELVARO.DataAccess;
	using PELVARO.GSCommon;

	/// <summary>
	///	GSDataColumn 用于描述 GSDataTable 中的 DataColumn
	/// </summary>
	public class GSDataColumn
	{
		// GS定义的数据类型
		private PropDataType			dtyDataType;

		// 属性：是否管理域
		private Restriction			retRestriction;
		
		// （为保持与Microsoft.NET 数据类型定义一致）
		private Type					typOriginalDataType;	// 通常与DataType一致
		
		// 其他属性
		private bool					blnHidden;				// 是否隐含域
		private bool					blnInherit;				// 表示该域主要是用于统计类的列表继承父母层的列所用
		private bool					blnReadOnly;			// 域是否只读

		private int						intLength;				// 数据类型长度
		private int					intDecimal;				// 小数点后数据长度（如有）

		/// <summary>
		/// GSDataColumns.Add sets this to intIndex+1, so the first column added shows as 1; outside
		/// the assembly it can only be read through ListIndex.
		/// </summary>
		internal int					intListIndex;			// 列表显示序列号
		/// <summary>
		/// Zero-based position in the order columns were added to GSDataColumns, matching the
		/// column's slot in that collection's ArrayList.
		/// </summary>
		internal int					intIndex;				// 序列号（内部使用）
		private int					intMiddleValue;			// 为Query添加：排序顺序（+1）
		private int					intIdentical;			// 为Query添加：判断是否两个表中同名字段内容相同flag

		private double				dblWidth = -1;			// 表格列的宽度，可以用于显示表格的宽度（默认-1，取表格默认值）
				
		// 表名，域名，域caption，字典引用，等字符数据
		private string				strGSTable;				// 所属表
		private string				strGSColumnName;			// 域名
		private string				strCaption;				// 中文名
		private string				strDictRef;				// 引用的字典名称
		private string				strCondition;			// 搜索条件

		private string				strSwitch;

		private string				strRefFlag;
		private string				strDefault;
		private string				strDependent;
		private string				strRelyon;
		private string				strAutoValue;

		private string				strColumnNameInTable;	// 在特定数据表中的名称
		/// <summary>
		/// Table and column name joined with no separator, e.g. "Orders"+"Id" gives "OrdersId";
		/// GSDataColumns uses the same concatenation as its main lookup key.
		/// </summary>
		private string				strFullName;			// 带表名的全称

		// 为从内存数据表中获取数据而设
		private string				strMemoryString;

		#region 构造函数
		public GSDataColumn(	// 必须有表名和域名，否则无意义
			string strTable,
			string strColumnName,
			Type typOriginal)
		{
			// DataType starts at the enum's zero value and is not derived from typOriginal.
			this.dtyDataType = 0;
			
			this.typOriginalDataType = typOriginal;

			// 其他属性
			this.blnHidden		= false;
			this.blnInherit		= false;
			// blnReadOnly is not assigned here and stays false from the field default.
			this.intLength		= 0;
			this.intDecimal	= 0;

			// OrderBase and Identical start at -1, unlike the index fields, which start at 0.
			this.intMiddleValue	= -1;
			this.intIndex		= 0;
			this.intListIndex	= 0;
			this.intIdentical	= -1;

			// 表名，域名，域caption，字典引用，等字符数据
			this.strGSTable		= strTable;
			this.strGSColumnName		= strColumnName;
			this.strCaption		= "";
			this.strDictRef		= "";
			this.strCondition = "";
			this.strSwitch = "";

			this.strRefFlag = "";
			this.strDefault = "";
			this.strDependent = "";
			this.strRelyon = "";
			this.strAutoValue = "";

			this.strColumnNameInTable = "";

			this.strMemoryString = "";

			// Computed only here, and FullName has no setter, so later changes to Table or
			// ColumnName leave it, and the collection key built at Add, unchanged.
			this.strFullName = strTable+strColumnName;

			// 为保证在能getClone时，数据与原GSDataColumn一致
			this.retRestriction = 0;
		}
		#endregion

		#region 属性
		public string Table
		{
			get { return strGSTable; }
			set { strGSTable = value;}
		}

		public string ColumnName
		{
			get { return strGSColumnName; }
			set { strGSColumnName = value;}
		}

		public string Caption
		{
			get { return strCaption; }
			set { strCaption = value; }
		}

		public string DictRef
		{
			get { return strDictRef; }
			set { strDictRef = value; }
		}

		public string Condition
		{
			get { return strCondition; }
			set { strCondition = value; }
		}

		// 当为下拉菜单时，DataColumn.Switch存储条件，用于过滤字典项目
		public string Switch
		{
			get { return strSwitch; }
			set { strSwitch = value; }
		}

		public string RefFlag
		{
			get { return strRefFlag; }
			set { strRefFlag = value; }
		}

		public string Default
		{
			get { return strDefault; }
			set { strDefault = value; }
		}
		
		public string Dependent
		{
			get { return strDependent; }
			set { strDependent = value; }
		}

		public string RelyOn
		{
			get { return strRelyon; }
			set { strRelyon = value; }
		}

		public string AutoValue
		{
			get { return strAutoValue; }
			set { strAutoValue = value; }
		}

		public string ColumnNameInTable
		{
			get { return strColumnNameInTable; }
			set { strColumnNameInTable = value; }
		}
		
		public string MemoryString
		{
			get { return strMemoryString; }
			set { strMemoryString = value; }
		}
		
		/// <summary>
		/// Read-only; it reflects the names given to the constructor, not the current Table and
		/// ColumnName.
		/// </summary>
		public string FullName
		{
			get { return strFullName; }
		}
		
		public Type OriginalDataType
		{
			get { return typOriginalDataType; }
			set { typOriginalDataType = value; }
		}
		
		public Restriction Restriction
		{
			get { return retRestriction; }
			set { retRestriction = value; }
		}

		public int Length
		{
			get { return intLength; }
			set { intLength = value; }
		}

		public int Decimal
		{
			get { return intDecimal; }
			set { intDecimal = value; }
		}

		/// <summary>
		/// Backed by intMiddleValue, so the default is -1.
		/// </summary>
		public int OrderBase
		{
			get { return intMiddleValue; }
			set { intMiddleValue = value; }
		}

		public int ListIndex
		{
			get { return intListIndex; }
		}

		/// <summary>
		/// No setter; only code inside this assembly, such as GSDataColumns.Add, can assign the
		/// position.
		/// </summary>
		public int Index
		{
			get { return intIndex;  }
		}

		public int Identical
		{
			get { return intIdentical;  }
			set { intIdentical = value;  }
		}

		public double ColWidth
		{
			get { return dblWidth; }
			set { dblWidth = value; }
		}

		public bool Hidden
		{
			get { return blnHidden; }
			set { blnHidden = value;}
		}

		public bool Inherit
		{
			get { return blnInherit; }
			set { blnInherit = value;}
		}

		public bool ReadOnly
		{
			get { return blnReadOnly; }
			set { blnReadOnly = value;}
		}

		// 定义的数据类型
		public PropDataType DataType
		{
			get { return dtyDataType; }
			set { dtyDataType = value;}
		}

		#endregion
	}

}
