/*
 * Wraps one information set or query as an editable grid source. Initialize loads the gs_structure
 * and gs_property metadata, builds SQL in three-slot arrays (slot 0 from the gsDS_ properties,
 * slot 1 built at initialization, slot 2 the copy actually run), fills dtbSchema and describes
 * each result column in gdsMain; SetDSDepProp must come after it to load the code dictionaries.
 * ModifyData, Insert and Delete leave loaded rows alone and record edits in sorted lists keyed by
 * GUID or key text, with parallel row-number lists. Save replays those pools as SQL in the order
 * modified, new, deleted, and when paging is on, p_show loads one page at a time.
 */
using System;
using System.Data;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using PELVARO.DataAccess;
using PELVARO.EditAlert;
using PELVARO.GSCommon;

using System.Data.SqlClient;

namespace PELVARO.GSInfoList
{
	public partial class DataSource
	{	
		#region 变量声明
		public DataTable InfoTable;													//当前子系统的数据子集中的信息集记录
		public DataTable InfoField;													//当前子系统的数据子集中的字段明细记录
	    public SortedList CodeDict;                                                 //代码值互找表
        public SortedList DictProperty;                                             //代码排序

        public DataTable mDictTable;                                                //当前DataSource对应的SortedList表
        public DataTable mDictItemTable;                                            //当前DataSource对应的SortedList表项

        public SortedList AB01Child_Parent;                                         //行政隶属关系

        public EditAlert.EditAlert EditAlerter;                                     //数据修改提醒

		/// <summary>
		/// Maps a GUID key to the 1-based list row number of an inserted row; msolAddData and
		/// msolAddInexistentRow use the same keys, and UpdateAddRows shifts these numbers when rows
		/// are inserted or removed before them.
		/// </summary>
		private SortedList msolAddRows;												//增加的修改集（包括增加的修改集合）
		private SortedList msolAddData;												//增加的修改集数据（不需要保存，只是一个无任何数据的数据记录）
		/// <summary>
		/// Holds 0 for rows added by Insert(int) and 1 for rows added by Insert(int, bool);
		/// RemoveNewRow blanks rather than removes a row flagged 1, and AddNewRows removes the row
		/// that follows a re-inserted flagged row.
		/// </summary>
		private SortedList msolAddInexistentRow;                                    //增加的修改集不存在的行（不需要保存，记录增加的行是否不存在）
		private DataExchange dexMain;	
		private ArrayList arlDSFields;												//数据源字段名和字段名称
		private DataTable dtbSchema;												//执行SQL返回结果表
		private DataRow drwObject;													//视图对象在gsstructure中的描述（如果不是视图对象则为空）
				
		/// <summary>
		/// Keyed by a fresh GUID per Delete call; solDeletedRows uses the same key and stores the
		/// row position plus one, so both lists stay index-aligned when SaveDeletedData removes
		/// entries with RemoveAt.
		/// </summary>
		private SortedList solDeletedData;											//标记为已删除的数据
		private SortedList solDeletedRows;											//标记为已删除的数据的行号
		/// <summary>
		/// Keyed by a GUID, or by the concatenated primary-key text while paging so the same record
		/// is found after a page reload; solModifedRows and hstModifedData share the same key.
		/// </summary>
		private SortedList solModifedData;											//标记为已修改的数据
		private SortedList solModifedRows;											//标记为已修改并含有列序号的数据
		private SortedList solAddition; 											//附加集合数据，需要前台来赋值

		/// <summary>
		/// Each value is a SortedList from a zero-based column index to the pending value; the
		/// loaded DataRow keeps its original value until Save.
		/// </summary>
		private Hashtable hstModifedData;											//标记为已修改的数据的列序号和值
		private Hashtable hstPropertyFlag;											//显示属性
		/// <summary>
		/// Maps a hidden PER_KEY column name to the visible key column it copies; Initialize_Field
		/// turns this into GSDataColumn.Identical.
		/// </summary>
		private SortedList hstIdenticalColumn;										//相同字段对应表

		private DataSourceType dstMain; 											//数据源类型，默认为Query类型
		private GSDataColumns gdsMain;												//Columns结果集（包括第一个虚拟）；

		private string[] strConnInfo;												//连接数据库的信息
		private string[] strPrimaryKey; 											//对象的主键
		private string[] strGroupFields;											//对象的分组字段【区域隶属关系】
		private string[] strAssociateFields;										//对象的dropdown字段
		private string[] strProperties;												//属性
		private string[] strObjects;												//参与对象

		private bool isGroupRight=true;                                             //按用户组处理权限数据

		private string strDataSourceName;											//自定义集的名称

		private string strDSSQLString;												//组件需要执行的SQL
		private string strDSSQL;													//历史需要执行的SQL

		private string strPropertyFlag;												//属性集中的基本显示属性信息
		private string strAssocFields;												//动态字段[区域隶属关系]

        public bool DisplayParentOrg = false;                                       //只按栏目显示数据（用于行政区划集和单位集）
		
		private string strMainObject; 												//主要对象infoid
		private string strObjectAssociate;											//对象链
		private string strAssociateField;											//ObjectList中的辅助字段
		private string strInheritField;												//表间继承字段
		private string strInheritTable;												//表间继承表

		/// <summary>
		/// Each SQL array has three slots: 0 is set through the gsDS_ properties, 1 is built by the
		/// Initialize_Table_* methods or ReSetSQLItem, and 2 is the copy InitSQLArray makes, which
		/// every query, count and bulk delete uses. Within this code ClearAll is what allocates
		/// them.
		/// </summary>
		private string[] strSelect; 												//SQL中的字段设置
		private string[] strFrom;  													//SQL中的表设置
		private string[] strWhere; 													//SQL中的where设置
		private string[] strHaving;	 												//SQL中的having设置
		private string[] strOrderby; 												//SQL中的orderby设置
		private string[] strGroupby; 												//SQL中的groupby设置
		private string strWhereConst; 												//SQL中的常量where设置，任何时候都用（主要用来处理用户的filter直接基于该字符串）
		
		private string strUser;														//用户名
        private string strUserCode;                                                 //用户编码
        private string  strUserGroup;                                               //用户所属的用户组名

        private string strModuleCode;                                               //模块编号
			
		private string strFunction;													//功能资源库中的编码

		private int intColumnCount; 												//出返回集合的列数
	
		/// <summary>
		/// -1 means no top clause; any other value adds "top N" in GetDataSourceSQL and triggers a
		/// separate count query in OpenDataSource.
		/// </summary>
		public int mTopCount = -1;                                                  //返回记录数

		private bool blnZC9993Delete;												//数据删除时，就标志隐藏岗位信息集和兼职信息集中：状态为0

		private bool blnCurrectRecord;												//是否只处理当前记录集（当信息集有记录集时，处理的是当前记录集）

		private GSDataColumn gdcName;												//当前列为名称填充列

		public SortedList mUserGroupFieldRight;                                     //根据用户组设置的字段权限
        #endregion


        /// <summary>
        /// Initialize keeps a database view source only when it is KA01 or KB01; otherwise this
        /// equals the main object. Inserts and blob updates in the save methods target this name.
        /// </summary>
        public string strViewSource;												//计算需要保存的表，该表必须是视图表



        /// <summary>
        /// Returns 0 on success, the error number of a failing metadata query or table setup, or -1
        /// from field setup or after an exception, with the message in GSC.gsSysErrMessage.
        /// ConnInfo, SourceType and MainObject must be set first, and the SQL slot arrays must
        /// exist, since the table builders read slot 0 of each.
        /// </summary>
        public int Initialize()
		{					
			int intError = 0;			
			try
			{ 
					hstPropertyFlag = new Hashtable();
					hstIdenticalColumn = new SortedList();
					hstModifedData = new Hashtable();
					
					solModifedData = new SortedList();
					solModifedRows = new SortedList();
					solDeletedData = new SortedList();
					solDeletedRows = new SortedList();
					msolAddRows = new SortedList();
					msolAddData = new SortedList();
					msolAddInexistentRow = new SortedList();

					arlDSFields = new ArrayList();
					gdsMain = new GSDataColumns();
					// Every later query goes through this DataExchange, so new connection info
					// only takes effect after another Initialize.
					dexMain = new DataExchange(strConnInfo);
                    mNewImageValueList = new SortedList();

					// The three query-style types read the full metadata tables, since their
					// fields may come from any information set.
					if(dstMain == DataSourceType.GSQuery)
					{
						InfoTable = ReturnDataTable("select * from gs_structure",out intError);
						if(intError != 0)return intError;
						
						InfoField = ReturnDataTable("select * from gs_property",out intError);
						if(intError != 0)return intError;	
					}		
					else if(dstMain == DataSourceType.Query)
					{
						InfoTable = ReturnDataTable("select * from gs_structure", out intError);
						if(intError != 0)return intError;
						
						InfoField = ReturnDataTable("select * from gs_property",out intError);
						if(intError != 0)return intError;	
					}		
					else if(dstMain == DataSourceType.GSCustomQuery)
					{
						InfoTable = ReturnDataTable("select * from gs_structure",out intError);
						if(intError != 0)return intError;
						
						InfoField = ReturnDataTable("select * from gs_property",out intError);
						if(intError != 0)return intError;
					}
                    else
                    {
                        // Other types read only the main object's structure and field rows plus
                        // those of the set named by its first two characters followed by 01; for
                        // main object XY05 that is XY05 and XY01. MainObject needs at least two
                        // characters, or Substring throws and Initialize returns -1.
                        InfoTable = ReturnDataTable("select infoid,shortdesc,ParentId,ParentId1,Condition,PKey,Layer from gs_structure where type not in('2','5') and state='1' and infoid='" + SqlText(MainObject) + "' or InfoId='" + SqlText(MainObject.Substring(0,2)) + "01'", out intError);
                        if(intError != 0)return intError;

                        InfoField = ReturnDataTable("select InfoId,InfoField,Description,DataType,Length,Decimal,DefaultValue,Restriction,RestrictionExplain,DictId,Condition,PropertySet from gs_property where State='1' and infoid='" + SqlText(MainObject) + "' or InfoId='"+SqlText(MainObject.Substring(0,2))+"01'", out intError);
                        if(intError != 0)return intError;
                    }

                    // The view source starts as the main object and keeps the database value only
                    // when it is non-blank and equals KA01 or KB01 without regard to case; for any
                    // other value the inserts and blob updates use the main object itself.
                    strViewSource = strMainObject;
                    DataTable tb = ReturnDataTable("select viewsource from gs_structure where infoid='" + SqlText(strMainObject) + "'", out intError);
                    if (tb != null && tb.Rows.Count > 0)
                        strViewSource = tb.Rows[0]["viewsource"].ToString();
                    if (strViewSource.Trim() == "")
                        strViewSource = strMainObject;
                    if (strViewSource.ToUpper() != "KA01" && strViewSource.ToUpper() != "KB01")
                        strViewSource = strMainObject;

					// Initialize_Table runs the first query, which Initialize_Field needs so it
					// can pair the collected field names with dtbSchema's columns by position.
					intError = Initialize_Table();	
					if(intError != 0)return intError;
				
					return Initialize_Field();
			}
			catch (Exception e)
			{
				GSC.gsSysErrMessage = e.Message;
				return -1;
			}
		}
		//数据源的清除
		public void ClearAll()
		{					
			// Resets the configuration and sets every edit pool, the column list and the
			// DataExchange to null, so Initialize must run again before any query or edit call;
			// the two image lists are cleared instead of dropped.
			strDataSourceName = "";
			
			strDSSQLString = "";
			strDSSQL = "";
			strPropertyFlag = "";
			strAssocFields = "";
			
			strMainObject = "";
			strObjectAssociate = "";
			strAssociateField = "";
			strInheritField = "";
			strInheritTable = "";

			intColumnCount = 0;		

			// The SQL arrays are recreated with three empty slots rather than nulled, because the
			// gsDS_ property setters and the Initialize_Table_* builders index them directly.
			strSelect = new string[]{"","",""};
			strFrom = new string[]{"","",""};
			strWhere = new string[]{"","",""};
			strHaving = new string[]{"","",""};
			strOrderby = new string[]{"","",""};
			strGroupby = new string[]{"","",""};
			strWhereConst = "";

			blnZC9993Delete = false;

			arlDSFields = null;
			hstPropertyFlag = null;
			hstIdenticalColumn = null;
			hstModifedData = null;
			solDeletedData = null;
			solDeletedRows =null;
			solModifedData = null;
			solModifedRows = null;
			msolAddRows = null;
			msolAddData = null;
			msolAddInexistentRow = null;
			gdsMain = null;
			dexMain = null;
			dtbSchema = null;
			drwObject = null;
			// The source type falls back to Query, so a caller reusing the object must set
			// SourceType again.
			dstMain = DataSourceType.Query;
			strPrimaryKey = null;
			strGroupFields = null;
			strAssociateFields = null;
			strProperties = null;

            mNewImageValueList.Clear();
            mNewImageRowList.Clear();
        }
	   

        #region 获取次子系统中使用的代码列表

        /// <summary>
        /// Fills CodeDict with one lookup per distinct DictRef and DictProperty with each plain
        /// dictionary's Orderby value. Columns come from gdsMain, so Initialize must have run.
        /// Returns the error number of the last BothCodeAndDefDictString lookup, 0 otherwise, or -1
        /// after any exception, which can leave CodeDict half filled.
        /// </summary>
        public int SetDSDepProp()
        {
            //获取本信息集中所有的代码码值表关联数组 | 记录并缓存    			
            CodeDict = new SortedList();
            DictProperty = new SortedList();
            try
            {
                string strDictIdList = GetCodeDictList();
                string strSql;
                // With XML data on, ReCreateXml first rewrites the cached files when the stored
                // dictionary change stamp differs; then the whole gs_dict and gs_dictitem tables
                // are read from disk instead of only the needed dictionaries.
                if (m_UseXmlData)
                {
                    ReCreateXml();
                    mDictTable = ReadXml("gs_dict");
                    mDictItemTable = ReadXml("gs_dictitem");
                }
                else
                {
                    // strDictIdList is a quoted, comma-separated id list, or '' when no column
                    // uses a plain dictionary, which keeps in(...) valid and matches only an empty
                    // dictid.
                    strSql = "select * from gs_dict where dictid in(" + strDictIdList + ")";
                    mDictTable = dexMain.ResultDataTable(strSql);
                    strSql = "select * from gs_DictItem where dictid in(" + strDictIdList + ")";
                    mDictItemTable = dexMain.ResultDataTable(strSql);
                }
                int iError = 0;
                for (int i = 0, j = gdsMain.gsCount; i < j; i++)
                {
                    switch (gdsMain[i].DataType)
                    {
                        case PropDataType.Dictionary:
                        case PropDataType.OrgDictCode:
                        case PropDataType.MutilDict:
                            string dictRef = gdsMain[i].DictRef;
                            // Several columns can share a DictRef; the first loads it and later
                            // ones reuse the same list.
                            bool containDict = CodeDict.ContainsKey(dictRef);
                            if (!containDict)
                            {
                                SortedList sortedList = new SortedList();
                                // Each item maps dictvalue to description; a duplicate dictvalue
                                // makes SortedList.Add throw, which sends the whole call to the -1
                                // path.
                                DataRow[] drs = mDictItemTable.Select("dictid = '" + dictRef + "'");
                                for (int k = 0; k < drs.Length; k++)
                                    sortedList.Add(drs[k]["dictvalue"], drs[k]["description"]);
                                CodeDict.Add(dictRef, sortedList);
                                DataRow[] dict = mDictTable.Select("dictid = '" + dictRef + "'");
                                if (dict.Length > 0)
                                {
                                    // Remove comes before Add because SortedList.Add throws on an
                                    // existing key.
                                    DictProperty.Remove(dictRef);
                                    DictProperty.Add(dictRef, dict[0]["Orderby"]);
                                }
                            }
                            break;
                        case PropDataType.OrgDict:
                        case PropDataType.UpdownDictString:
                            string dictRef1 = gdsMain[i].DictRef;
                            if (dictRef1 == "")
                                break;
                            if (!CodeDict.ContainsKey(dictRef1))
                            {
                                SortedList sorlist = new SortedList();
                                // These types carry a DictRef of the form table.field; an empty
                                // DictRef is skipped above and one without a dot throws on
                                // tmpStrs[1]. The first result column is the code and the second
                                // its text.
                                string[] tmpStrs = dictRef1.Split('.');
                                DataTable table1 = dexMain.ResultDataTable("gsp_get_info @flag = 10,@infoid = " + tmpStrs[0] + ",@showfield = " + tmpStrs[1] + "");
                                // A failed lookup leaves this DictRef out of CodeDict, so
                                // DataSourceToArray shows raw codes for those columns.
                                if (table1 == null)
                                    break;
                                for (int m = 0; m < table1.Rows.Count; m++)
                                    sorlist.Add(table1.Rows[m][0], table1.Rows[m][1]);
                                CodeDict.Add(dictRef1, sorlist);
                            }
                            break;
                        case PropDataType.BothCodeAndDefDictString:
                            string dictRef2 = gdsMain[i].DictRef;
                            if (!CodeDict.ContainsKey(dictRef2))
                            {
                                // This type stores a Hashtable, not a SortedList;
                                // DataSourceToArray casts it back to Hashtable, so the two places
                                // must change together.
                                Hashtable htb = new Hashtable();
                                string[] tmpStrs = dictRef2.Split('.');
                                DataTable table2 = dexMain.ResultDataTable("gsp_get_info @flag = 10,@infoid = " + tmpStrs[0] + ",@showfield = " + tmpStrs[1] + "", ref iError);
                                for (int m = 0; m < table2.Rows.Count; m++)
                                    htb.Add(table2.Rows[m][0], table2.Rows[m][1]);
                                CodeDict.Add(dictRef2, htb);
                            }
                            break;
                        default:
                            break;
                    }
                }
                return iError;
            }
            catch (Exception e)
            {
                GSC.gsSysErrMessage = e.Message;
                return -1;
            }

        }
        #endregion
        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <returns></returns>
        public int Refresh()
		{
			// Slot 2 is recomputed from slot 1 before querying, so AppendFilter or AppendSource
			// calls made before Refresh are discarded; to filter, call InitSQLArray, append, then
			// OpenDataSource.
			InitSQLArray();

			return OpenDataSource();
		}
        /// <summary>
        /// 查询数据
        /// </summary>
        /// <returns></returns>
        private string strCountSql;
		/// <summary>
		/// Runs the slot-2 SQL into dtbSchema and sets intActualRowCount. Returns the query error
		/// number; when paging is requested the page load reports only through GSC messages and the
		/// result stays 0.
		/// </summary>
		public int OpenDataSource()
		{	
			int intError = 0;
			GetDataSourceSQL();

            if (m_EnablePage)
            {
                DataTable dt = null;
                // A blank filter makes GetPageData replace dtbSchema with the current page and set
                // intRowCount from p_show's @Count output.
                GetPageData(m_CurrentPage, "",out dt );
            }
            else
                dtbSchema = ReturnDataTable(strDSSQLString,out intError);
			if (intError != 0) return intError;

			intActualRowCount = dtbSchema.Rows.Count;

            // Paging mode proper starts at 10000 total rows: with 25000 rows m_EnablePaging
            // becomes true and the actual count is 25000; with 8500 it stays false and row numbers
            // are used as direct table positions.
            if (m_EnablePage)
            {
                m_EnablePaging = true;
                intActualRowCount = intRowCount;
                if (intRowCount < 10000)
                    m_EnablePaging = false;
            }
            else
            {
                // Under a top limit the loaded table is truncated, so a count(*) over the same
                // FROM and WHERE gives the real total: for mTopCount 100 and 4200 matching rows,
                // dtbSchema holds 100 rows while intActualRowCount is 4200. Query sources have no
                // FROM slot filled and skip this.
                if (mTopCount != -1 && dstMain != DataSourceType.Query)
                {
                    strCountSql = "select count(*) from   " + strFrom[2];
                    strCountSql = GSC.JoinString(strCountSql, strWhere[2], " where ");
                    intActualRowCount = int.Parse(dexMain.GetSingleValue(strCountSql).ToString());
                }
            }
			return intError;
		}
        /// <summary>
        /// 对查询附加条件语句
        /// </summary>
        /// <param name="strFilter"></param>
		public void AppendFilter(string strFilter)
		{
			// Adds to the effective WHERE in slot 2, joined with and; it lasts until the next
			// InitSQLArray, which Refresh calls first.
			strWhere[2] = GSC.JoinString(strWhere[2], strFilter, " and ");
        }
        /// <summary>
        /// 对from附加条件
        /// </summary>
        /// <param name="strFilter"></param>
        public void AppendSource(string strFilter)
        {
            // Adds to the effective FROM in slot 2 with and as the separator; the same reset rule
            // as AppendFilter applies.
            strFrom[2] = GSC.JoinString(strFrom[2], strFilter, " and ");
        }
        /// <summary>
        /// 对数据的几个组成部分重新构造
        /// </summary>
        /// <param name="strRFrom"></param>
        /// <param name="strRWhere"></param>
        /// <param name="strROrderBy"></param>
        public void ReSetSQLItem(string strRFrom, string strRWhere, string strROrderBy)
		{
			// Null leaves a part unchanged while an empty or blank string clears it; the new
			// slot-1 values take effect at the next Refresh.
			if (strRFrom != null)
				strFrom[1] = strRFrom.Trim();

			if (strRWhere != null)
				strWhere[1] = strRWhere.Trim();

			if (strROrderBy != null)
				strOrderby[1] = strROrderBy.Trim();
		}
        /// <summary>
        /// 对from来构造新的where条件语句
        /// </summary>
		public void InitSQLArray()
		{	
			// Slot 2 is rebuilt from slot 1 on every call, so appended filters do not accumulate
			// across refreshes.
			strSelect[2] = strSelect[1];	
			
			
			// For the parent join the current-record test is joined onto the FROM text after the
			// left join's on condition, so parent rows without a current child record still
			// appear; for a single object it goes into WHERE and filters rows out.
			if (blnCurrectRecord && dstMain==DataSourceType.GSObjectWithParent)
				strFrom[2] = GSC.JoinString(strFrom[1], strMainObject + ".ZC9993 = '1'", " and ");
			else
				strFrom[2] = strFrom[1];

			if (blnCurrectRecord && dstMain==DataSourceType.GSObject)			
				strWhere[2] = GSC.JoinString(strWhere[1], strMainObject + ".ZC9993 = '1'", " and ");
			else
				strWhere[2] = strWhere[1];			
			strHaving[2] = strHaving[1];			
			strOrderby[2] = strOrderby[1];
			strGroupby[2] = strGroupby[1];			
		}
        /// <summary>
        /// 获取代码排序值
        /// </summary>
        /// <param name="DictRef"></param>
        /// <returns></returns>
        public string DictOrderby(string DictRef)
        {
            // Returns the dictionary's Orderby value as text, or "0" when SetDSDepProp found no
            // gs_dict row for that DictRef.
            string orderby;
            if (DictProperty.ContainsKey(DictRef))
                orderby = DictProperty[DictRef].ToString();
            else
                orderby = "0";
            return orderby;
        }
        /// <summary>
        /// 信息保存，带有参数
        /// </summary>
        /// <param name="blnZC9993Delete"></param>
        /// <returns></returns>
        public int Save(bool blnZC9993Delete)
        {
            // Uses "1" as the ZC9993 value for both new and modified rows.
            return this.Save(blnZC9993Delete, "1", "1");
        }
        /// <summary>
        /// 信息保存
        /// </summary>
        /// <returns></returns>
        public int Save(bool blnZC9993Delete, string strZC9993New, string strZC9993Modify)
		{
			int intError=0;
			// Clearing the message first means GSC.gsErrorMessage afterwards holds only this
			// save's messages, one per line.
			GSC.gsErrorMessage = "";
			// Modified rows go first, then inserts, then deletes. The first two steps skip rows
			// also marked deleted and leave skipped new rows in Added state, which lets
			// SaveDeletedData recognise never-saved rows by RowState and drop them without a
			// delete statement. The result is the sum of the three error totals.
			intError+= this.SaveModifiedData(strZC9993Modify);
			intError+= this.SaveNewData(strZC9993New);
			intError+= this.SaveDeletedData(blnZC9993Delete);

			// Alerts queued by SetEditAlert during the three steps are sent here; a failure is
			// added to the messages but not to the returned total.
			if (EditAlerter != null)
			{
				try
				{
					EditAlerter.gsUpdate();
				}
				catch (Exception e)
				{
					SetErrMessage(e.Message);
				}
			}
			
			return intError;
		}
        /// <summary>
        /// 插入一行新记录
        /// </summary>
        /// <param name="intNewRow"></param>
        /// <returns></returns>
        public DataRow Insert(int intNewRow)
		{
			// intNewRow is the 1-based list row number, counting inserted rows. UpdateAddRows
			// shifts tracked numbers at or after it before the new entry is recorded, so the new
			// row keeps its own number: with inserted rows at 3 and 7, inserting at 5 moves 7 to 8
			// and records 5; modified and deleted row numbers shift the same way.
			int intNewRowIndex = intNewRow;
                if (m_EnablePaging && m_CurrentPage != 1)
                    intNewRowIndex = GetCurrentPageRow(intNewRow);
            // The row takes dtbSchema's schema and enters in Added state with no values until
            // ModifyData writes them.
            DataRow drwNew = dtbSchema.NewRow();
            dtbSchema.Rows.InsertAt(drwNew, intNewRowIndex - 1);
			UpdateAddRows(intNewRow ,1);
            string strKey = System.Guid.NewGuid().ToString();
			msolAddRows.Add(strKey,intNewRow);
			msolAddData.Add(strKey,drwNew);
			msolAddInexistentRow.Add(strKey,0);
			return  drwNew;
		}
        /// <summary>
        /// 重载插入一行新记录，带有参数
        /// </summary>
        /// <param name="intNewRow"></param>
        /// <param name="blnDown"></param>
        /// <returns></returns>
		public DataRow Insert(int intNewRow, bool blnDown)
		{
			// With blnDown true the row goes at intNewRow, otherwise one below it: for intNewRow 4
			// and blnDown false the row lands at table index 4, the fifth row, and is recorded as
			// row number 4 with flag 1.
			int intNewRowIndex=intNewRow;
			intNewRow = blnDown ? intNewRow : intNewRow + 1;
            if (m_EnablePaging && m_CurrentPage != 1)
                intNewRowIndex = GetCurrentPageRow(intNewRow);
            else
                intNewRowIndex = intNewRow;

            DataRow drwNew = dtbSchema.NewRow();
            dtbSchema.Rows.InsertAt(drwNew, intNewRowIndex - 1);
            string strKey = System.Guid.NewGuid().ToString();
            msolAddRows.Add(strKey, (intNewRow - 1));
            msolAddData.Add(strKey, drwNew);
			msolAddInexistentRow.Add(strKey,1);
			return  drwNew;
		}
        /// <summary>
        /// 数据修改后记录下来
        /// </summary>
        /// <param name="intRow"></param>
        /// <param name="intCol"></param>
        /// <param name="objData"></param>
		public void ModifyData(int intRow, int intCol, object objData)
		{
			// intRow and intCol are 1-based. Rows in Added state get the value written into the
			// DataRow; existing rows keep their loaded values and the change is recorded per
			// column in hstModifedData for LocalModifiedDataSource to overlay and SaveModifiedData
			// to write. Any exception is added to GSC.gsErrorMessage and the edit is lost.
			try
			{
				int intColumn = intCol - 1;
				
				// Null and the empty string are both stored as DBNull, so a cleared cell saves as
				// SQL null.
				if (objData == null || objData is string && (string) objData == "")
					objData = DBNull.Value;

				string strColumnName = gdsMain[intColumn].ColumnName;
				DataRow drwModify=null;
				if (m_EnablePaging && m_CurrentPage != 1)
				{
					int intRowIndex = GetCurrentPageRow(intRow - 1);
					 drwModify = dtbSchema.Rows[intRowIndex];
				}
				else
					 drwModify = dtbSchema.Rows[intRow - 1];
		
				// A new row is written directly; SetAddRows then stores the row against the
				// tracked entry whose number equals intRow, and throws into the catch below when
				// no inserted row has that number.
				if (drwModify.RowState == DataRowState.Added)
				{
                    // When images are not loaded, an image edit on a new row is held in
                    // mNewImageValueList by row number, and the row's own ID column is set to that
                    // number; SaveNewData reads the ID back as the key to find the image.
                    if (strColumnName.IndexOf("ZA9998") >= 0)
                    {
                        if (m_LoadImage)
                            drwModify[intColumn] = objData;
                        else
                        {
                            if (mNewImageValueList.ContainsKey(intRow))
                                mNewImageValueList[intRow] = objData;
                            else
                            {
                                mNewImageValueList.Add(intRow, objData);
                                drwModify[gdsMain[strMainObject + strMainObject + "ID"].ListIndex - 1] = intRow;
                            }
                        }
                    }
                    else
                        drwModify[intColumn] = objData;
                    SetAddRows(intRow, drwModify);
                    
				}
				else if (m_EnablePaging)
				{
					string strKey = PrimaryKeyDataStr(drwModify);
					if (solModifedData.ContainsKey(strKey))
					{
						SortedList solKeyValue = (SortedList)hstModifedData[strKey];
						if (solKeyValue.ContainsKey(intColumn))
							solKeyValue[intColumn] = objData;
						else
							solKeyValue.Add(intColumn, objData);
					}
					else
					{
						SortedList solKeyValue = new SortedList();
						solKeyValue.Add(intColumn, objData);
						hstModifedData.Add(strKey, solKeyValue);
						solModifedData.Add(strKey, drwModify);
						solModifedRows.Add(strKey, intRow);
					}
				}
				else if (solModifedData.ContainsValue(drwModify))
				{
					int intIndex = solModifedData.IndexOfValue(drwModify);
					string strKey = solModifedData.GetKey(intIndex).ToString();
					SortedList solKeyValue = (SortedList)hstModifedData[strKey];
					if (solKeyValue.ContainsKey(intColumn))
						solKeyValue[intColumn] = objData;
					else
						solKeyValue.Add(intColumn, objData);
				}
				else
				{
					// First edit of this row: a new GUID key ties together the row, its row number
					// and its column values.
					string strKey = System.Guid.NewGuid().ToString();
					SortedList solKeyValue = new SortedList();
					solKeyValue.Add(intColumn, objData);
					hstModifedData.Add(strKey, solKeyValue);
					solModifedData.Add(strKey, drwModify);
					solModifedRows.Add(strKey, intRow);
				}
			}
			catch(Exception e)
			{
				SetErrMessage(e.Message);
			}
		}
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="intRow"></param>
		public void Delete(int intRow)
		{
			// intRow is a zero-based table position, and solDeletedRows stores intRow + 1 so
			// deleted numbers share the 1-based numbering of solModifedRows. The row stays in
			// dtbSchema; it is only marked, and a repeated call for the same row adds nothing.
			int intRowIndex = intRow;
            if (m_EnablePaging && m_CurrentPage != 1)
                intRowIndex = GetCurrentPageRow(intRow);
            DataRow drwDelete = dtbSchema.Rows[intRowIndex];
            string strKey = System.Guid.NewGuid().ToString();
            if (m_EnablePaging)
            {
                // While paging, duplicates are detected by row number because the DataRow may have
                // been reloaded.
                if (!ContainsDeleted(intRow + 1))
                {
                    solDeletedData.Add(strKey, drwDelete);
                    solDeletedRows.Add(strKey, intRow + 1);
                }
            }
            else
            {
                if (!solDeletedData.ContainsValue(drwDelete))
                {
                    solDeletedData.Add(strKey, drwDelete);
                    solDeletedRows.Add(strKey, intRow + 1);
                }
            }
        }
        /// <summary>
        /// 删除新插入的行
        /// </summary>
        /// <param name="intRow"></param>
		public void RemoveNewRow(int intRow)
		{
			// Undoes an unsaved insert: removes or blanks the row and drops its entries from the
			// three msolAdd lists, shifting later tracked row numbers down by one.
			int IntNo = intRow;
			if(m_EnablePaging)
			{
				try
				{
					// In paging mode intRow is a zero-based position among inserted rows in
					// row-number order: with inserted rows 4, 9 and 12, intRow 1 means row 9. Any
					// exception is swallowed, leaving whatever steps had run.
					SortedList solAddRows = GetSortedNewAddRows();
					int iCurrentRow = (int)solAddRows.GetKey(IntNo);
					int iFirstRow = GetRowByPageNo(m_CurrentPage);
					//前台实际行对应的行号				
					int iLastRow = m_CurrentPage == 1 ? 
						m_PageSize + m_PageNum - 1: 
						iFirstRow	+ m_PageSize + m_PageNum + m_PageNum;
					string strKey = solAddRows.GetByIndex(intRow).ToString();
					//是否在当前页中。因为在其他页面删除后，原页面上的行号将被影响		
					if(iCurrentRow >=iFirstRow && iCurrentRow <= iLastRow) 
					{				
						//和新增行被连接后的行号，在当前页中不显示被连接后的行号			
						IntNo = GetCurrentPageRow(iCurrentRow);
						int IntInexistentRow = (int)msolAddInexistentRow[strKey];
						// A row flagged 1 is blanked instead of removed: main-object columns
						// become DBNull, the counter column 0, and AcceptChanges makes it
						// Unchanged so it no longer counts as new.
						if(IntInexistentRow !=0)
						{
							DataRow drwNewData = dtbSchema.Rows[IntNo-1];
							string strColName = "";
							for(int i=0;i<drwNewData.Table.Columns.Count;i++)
							{
								strColName = gdsMain[i].FullName;
								if(strColName.StartsWith(strMainObject))
									drwNewData[i] = System.DBNull.Value;	
								else if (strColName.StartsWith(InnerCounter))
									drwNewData[i] = 0;
							}
							dtbSchema.Rows[IntNo-1].AcceptChanges();
						}
						else
							dtbSchema.Rows.RemoveAt(IntNo-1);
					}
					//删除在hash中保存的属于新增行的数据
					msolAddData.Remove(strKey);
					msolAddRows.Remove(strKey);  
					msolAddInexistentRow.Remove(strKey);

                    UpdateAddRows(iCurrentRow, -1);
				}
				catch
				{
				}
			}
			else
			{
				// Without paging intRow is a table position, and the tracked insert is the one
				// numbered intRow + 1; the indexer returns null when the removed row was not a
				// tracked insert, and then nothing else changes.
				dtbSchema.Rows.RemoveAt(IntNo);
				//新增行的行号从1开始，删除其在hash中保存的数据并恢复后面各行的行号
				object objKey = GetSortedNewAddRows()[IntNo + 1];
				if (objKey != null)
				{
					msolAddData.Remove(objKey);
					msolAddRows.Remove(objKey);
					msolAddInexistentRow.Remove(objKey);
					UpdateAddRows(IntNo + 1, -1);
				}
			}
		}
        /// <summary>
        /// 删除新插入的行
        /// </summary>
        /// <param name="intRow"></param>
        public void RemoveRow(int intRow)
		{
			// Removes the row from the loaded table only; edit pools are untouched, so it suits
			// rows that were never tracked. intRow is zero-based and translated to a page position
			// on later pages.
			int intRowIndex = intRow;
			if(m_EnablePaging && m_CurrentPage !=1)
			{
				intRowIndex = GetCurrentPageRow(intRow);
				dtbSchema.Rows.RemoveAt(intRowIndex);
			}
			else
				dtbSchema.Rows.RemoveAt(intRowIndex);
		}

        /// <summary>
        /// Removes by reference from the loaded table without touching the edit pools.
        /// </summary>
        public void RemoveRow(DataRow drwNew) => dtbSchema.Rows.Remove(drwNew);


        /// <summary>
        /// 清除内存中的所有缓冲
        /// </summary>
        public void ClearEditPool()
        {
            // Discards all unsaved work: the pools are emptied, and RejectChanges removes rows
            // still in Added state from dtbSchema and returns other changed rows to their original
            // values. Null pools are skipped, so it also runs after ClearAll, and any exception is
            // ignored.
            try
            {
                if (solModifedData != null)
                    solModifedData.Clear();
                if (solDeletedData != null)
                    solDeletedData.Clear();
                if (hstModifedData != null)
                    hstModifedData.Clear();
                if (msolAddData != null)
                    msolAddData.Clear();
                if (msolAddRows != null)
                    msolAddRows.Clear();
                if (msolAddInexistentRow != null)
                    msolAddInexistentRow.Clear();
                if (solDeletedRows != null)
                    solDeletedRows.Clear();
                if (solModifedRows != null)
                    solModifedRows.Clear();
                if (dtbSchema != null)
                    dtbSchema.RejectChanges();
            }
            catch
            {
            }
        }
        #region 特殊方法

        /// <summary>
        /// 该方法主要用来删除对象（用于用户直接写自由sql的查询）
        /// </summary>
        /// <param name="strTable"></param>
        /// <returns></returns>
        public int gsDeleteTableData(string strTable)
		{
			// Deletes every database row matching the current slot-2 FROM and WHERE, not just the
			// loaded rows, using the delete-with-join form; returns the error number, with the
			// message copied to GSC.gsSysErrMessage.
			string strDeleteSQL="delete "+strTable+" from "+ strFrom[2];
			strDeleteSQL = GSC.JoinString(strDeleteSQL,strWhere[2]," where ");
			return ExecuteCommand(strDeleteSQL);
		}
		
		/// <summary>
		/// 该方法主要用来删除数据域的内容（用于用户直接写自由sql的查询）
		/// </summary>
		/// <param name="strColumn"></param>
		/// <returns></returns>
		public int gsDeleteColData(string strColumn)
		{
			// Sets one column of the main object to null for every row the current FROM and WHERE
			// match.
			string strDeleteSQL = "update "+strMainObject+" set "+strColumn+" = null "+" from "+ strFrom[2];
			strDeleteSQL = GSC.JoinString(strDeleteSQL,strWhere[2]," where ");
			return ExecuteCommand(strDeleteSQL);
		}
		/// <summary>
		/// 该方法主要用来删除保存时的临时数据
		/// </summary>
		/// <param name="strWhere"></param>
		/// <returns></returns>
		public int gsDeleteNewRow(string strWhere)
		{
			// The where text is used as given, and the result comes straight from DataExchange
			// without the message copy ExecuteCommand makes.
			string strDeleteSQL = "delete "+strMainObject+" where "+ strWhere;
			return dexMain.ExecuteSql(strDeleteSQL);
		}
        /// <summary>
        /// 返回集合中的数据（用于用户直接写自由sql的查询），是否发生更新
        /// </summary>
        /// <param name="intRow"></param>
        /// <param name="intCol"></param>
        /// <param name="objValue"></param>
        /// <returns></returns>
        public bool gsIsChange(int intRow, int intCol, out object objValue)
        {
            // intRow and intCol are 1-based; returns true with the pending value when the cell has
            // an unsaved edit. A row in Added state always reports true, with whatever
            // mNewImageValueList holds for that row number, or null. Any exception reports false.
            objValue = null;
            try
            {
                DataRow drwModify = dtbSchema.Rows[intRow-1];
                int intColumn = intCol - 1;
                if (drwModify.RowState == DataRowState.Added)
                {
                    objValue = mNewImageValueList[intRow];
                    return true;
                }
                else if (m_EnablePaging)
                {
                    // While paging the row number finds the edit, since the DataRow at that
                    // position may be a reloaded copy.
                    if (ContainsModifyed(intRow))
                    {
                        int iIndex = solModifedRows.IndexOfValue(intRow);
                        string strKey = solModifedRows.GetKey(iIndex).ToString();
                        SortedList solKeyValue = (SortedList)hstModifedData[strKey];
                        if (solKeyValue.ContainsKey(intColumn))
                        {
                            objValue = solKeyValue[intColumn];
                            return true;
                        }
                        else
                            return false;

                    }
                    else
                        return false;
                }
                else if (solModifedData.ContainsValue(drwModify))
                {
                    int intIndex = solModifedData.IndexOfValue(drwModify);
                    string strKey = solModifedData.GetKey(intIndex).ToString();
                    SortedList solKeyValue = (SortedList)hstModifedData[strKey];
                    if (solKeyValue.ContainsKey(intColumn))
                    {
                        objValue = solKeyValue[intColumn];
                        return true;
                    }
                    else
                        return false; //对象中不包含
                }
                else
                    return false; //根本没有修改的数据
            }

            catch
            {
                return false;
            }
        }
        #endregion
        #region 数据传输（服务器端数据格式到组件端数据格式）

        /// <summary>
        /// 返回二维数组
        /// </summary>
        /// <param name="intStart"></param>
        /// <param name="intMaxRows"></param>
        /// <param name="objResultRows"></param>
        /// <returns></returns>
        public object[,] DataArray(int intStart, int intMaxRows, out object[][] objResultRows)
        {
            // Returns the display matrix and, through objResultRows, the raw values of the same
            // rows, both with unsaved edits applied; intStart is 1-based and fewer rows come back
            // near the end. With paging on this may load another page. Errors are rethrown as a
            // plain Exception whose message starts with DataArray.
            object[,] objResult;
            try
            {
                objResultRows = LocalModifiedDataSource(intStart, intMaxRows);
                objResult = DataSourceToArray(objResultRows);
                return objResult;
            }
            catch (Exception e)
            {
                throw new Exception("DataArray" + e.Message);
            }
        }
        /// <summary>
        /// 数据导出
        /// </summary>
        /// <param name="objResultRows"></param>
        /// <returns></returns>
        public object[,] ExportDataArray(out object[][] objResultRows)
        {
            // Runs strDSSQLString afresh, so it covers all matching rows regardless of paging and
            // ignores unsaved edits. A query error makes ExportDataSource return null, which
            // surfaces as the rethrown exception.
            object[,] objResult;
            try
            {
                objResultRows = ExportDataSource();
                objResult = DataSourceToArray(objResultRows);

                return objResult;
            }
            catch (Exception e)
            {
                throw new Exception("DataArray" + e.Message);
            }
        }

        #endregion
        #region 数据获取方法
        /// <summary> 
        /// 获取有效单元格的数据，包括修改后的值
        /// </summary>
        /// <param name="intCol"></param>
        /// <param name="intRow"></param>
        /// <returns></returns>
        public object GetModifiedData(int intCol, int intRow)
        {
            // intCol and intRow are 1-based and the value includes any unsaved edit; in paging
            // mode the read can load a different page into dtbSchema.
            object[][] objData = LocalModifiedDataSource(intRow, 1);
            return objData[0][intCol - 1];
        }
        /// <summary> 
        /// 获取有效单元格的数据，包括修改后的值
        /// </summary>
        /// <param name="intRow"></param>
        /// <returns></returns>
        public object[] GetModifiedData(int intRow)
        {
            // Returns a whole row with edits applied, as a copy of its item array.
            object[][] objData = LocalModifiedDataSource(intRow, 1);
            return objData[0];
        }
        /// <summary>
        /// 获取一行数据，包括修改后的数据
        /// </summary>
        /// <param name="intCol"></param>
        /// <param name="intRow"></param>
        /// <param name="intRowCount"></param>
        /// <returns></returns>
        public object[][] GetModifiedData(int[] intCol, int intRow, int intRowCount)
        {
            // intCol holds 1-based column numbers. The ID column can hold a negative value before
            // saving, which SaveNewData reads as take-this-position, so its absolute value is
            // returned; the int unboxing throws if that cell is null. When fewer rows exist than
            // intRowCount, trailing entries stay null.
            object[][] objSelect = new object[intRowCount][];
            object[][] objData = LocalModifiedDataSource(intRow, intRowCount);

            for (int i = 0; i < objData.Length; i++)
            {
                objSelect[i] = new object[intCol.Length];
                for (int j = 0; j < intCol.Length; j++)
                {
                    GSDataColumn gsColumn = gdsMain[strMainObject + strMainObject + "ID"];
                    if (gsColumn != null)
                    {
                        if (intCol[j] == gsColumn.ListIndex)
                            objSelect[i][j] = Math.Abs((int)objData[i][intCol[j] - 1]);
                        else
                            objSelect[i][j] = objData[i][intCol[j] - 1];
                    }
                    else
                        objSelect[i][j] = objData[i][intCol[j] - 1];

                }
            }
            return objSelect;
        }
        /// <summary>
        /// 获取一个有效单元格的值的数据源数据，数据中不包含修改后的值
        /// </summary>
        /// <param name="intCol"></param>
        /// <param name="intRow"></param>
        /// <returns></returns>    
        public object GetOriginData(int intCol, int intRow)
        {
            // Reads the loaded value, ignoring unsaved edits; the ID column is again returned as
            // an absolute value.
            DataRow[] drwData = LocalDataSource(intRow, 1);
            GSDataColumn gsColumn = gdsMain[strMainObject + strMainObject + "ID"];
            if (gsColumn != null)
            {
                if (intCol == gsColumn.ListIndex)
                    return Math.Abs((int)drwData[0][intCol - 1]);
                else
                    return drwData[0][intCol - 1];
            }
            else
                return drwData[0][intCol - 1];
        }
        /// <summary>
        ///  获取一行数据，数据中不包含修改后的值
        /// </summary>
        /// <param name="intCol"></param>
        /// <param name="intRow"></param>
        /// <param name="intRowCount"></param>
        /// <returns></returns>      
        public object[][] GetOriginData(int[] intCol, int intRow, int intRowCount)
        {
            // Like the modified form but without edits and without the ID column's absolute value;
            // intRowCount is cut to the rows actually available, and trailing result entries stay
            // null.
            object[][] objSelect = new object[intRowCount][];

            DataRow[] drwData = LocalDataSource(intRow, intRowCount);

            intRowCount = drwData.Length;
            for (int i = 0; i < intRowCount; i++)
            {
                objSelect[i] = new object[intCol.Length];
                for (int j = 0; j < intCol.Length; j++)
                    objSelect[i][j] = drwData[i][intCol[j] - 1];
            }
            return objSelect;
        }

        /// <summary>
        /// 获取数据项集合中的主键数值
        /// </summary>
        /// <param name="intRowStart"></param>
        /// <param name="intRowCount"></param>
        /// <returns></returns>
        public string[][] GetRowsKeys(int intRowStart, int intRowCount)
        {
            // Key values come from the hidden PER_KEY copies added to the select list, so they are
            // the values as loaded even if a key column has an unsaved edit. For PrimaryKey {K1,
            // K2} each result row holds the text of the PER_KEY+K1 and PER_KEY+K2 columns.
            int intPrimaryKeyLen = strPrimaryKey.Length;
            int[] intPrimaryKeyIndexs = new int[intPrimaryKeyLen];
            for (int i = 0; i < intPrimaryKeyLen; i++)
                intPrimaryKeyIndexs[i] = gdsMain[Common.PER_KEY + strPrimaryKey[i]].ListIndex - 1;

            string[][] objKeysMatrix = new string[intRowCount][];

            DataRow[] drwData = LocalDataSource(intRowStart, intRowCount);

            intRowCount = drwData.Length;
            for (int i = 0; i < intRowCount; i++)
            {
                string[] objKeys = new string[intPrimaryKeyLen];

                for (int j = 0; j < intPrimaryKeyLen; j++)
                    objKeys[j] = drwData[i][intPrimaryKeyIndexs[j]].ToString();

                objKeysMatrix[i] = objKeys;
            }
            return objKeysMatrix;
        }
        /// <summary>
        ///获取新数据项集合中的主键数值
        /// </summary>
        /// <param name="intRowStart"></param>
        /// <param name="intRowCount"></param>
        /// <returns></returns>
        public string[][] GetRowsNewKeys(int intRowStart, int intRowCount)
        {
            // Reads the main object's own key columns instead; rows created by Insert have values
            // there only for columns the caller wrote, while the PER_KEY copies are filled only by
            // the query.
            int intPrimaryKeyLen = strPrimaryKey.Length;

            int[] intPrimaryKeyIndexs = new int[intPrimaryKeyLen];
            for (int i = 0; i < intPrimaryKeyLen; i++)
                intPrimaryKeyIndexs[i] = gdsMain[strMainObject + strPrimaryKey[i]].ListIndex - 1;

            string[][] objKeysMatrix = new string[intRowCount][];

            DataRow[] drwData = LocalDataSource(intRowStart, intRowCount);

            intRowCount = drwData.Length;
            for (int i = 0; i < intRowCount; i++)
            {
                string[] objKeys = new string[intPrimaryKeyLen];
                for (int j = 0; j < intPrimaryKeyLen; j++)
                    objKeys[j] = drwData[i][intPrimaryKeyIndexs[j]].ToString();

                objKeysMatrix[i] = objKeys;
            }
            return objKeysMatrix;
        }
        /// <summary>
        ///获取某行数据的主键值（该行不属于该数据项集合）
        /// </summary>
        /// <param name="drwData"></param>
        /// <returns></returns>
        public string[] GetRowsKeys(DataRow drwData)
        {
            // The index kept for each key is the main object's own column, assigned last, so
            // values match GetRowsNewKeys(DataRow); the PER_KEY column is still looked up first.
            // SaveModifiedData and SaveDeletedData pass the first value to the edit alert.
            int intPrimaryKeyLen = strPrimaryKey.Length;
            int[] intPrimaryKeyIndexs = new int[intPrimaryKeyLen];

            for (int i = 0; i < intPrimaryKeyLen; i++)
            {
                intPrimaryKeyIndexs[i] = gdsMain[Common.PER_KEY + strPrimaryKey[i]].ListIndex - 1;
                intPrimaryKeyIndexs[i] = gdsMain[strMainObject + strPrimaryKey[i]].ListIndex - 1;
            }

            string[] objKeys = new string[intPrimaryKeyLen];

            for (int i = 0; i < intPrimaryKeyLen; i++)
                objKeys[i] = drwData[intPrimaryKeyIndexs[i]].ToString();

            return objKeys;
        }
        /// <summary>
        /// 获取某行数据的主键值（该行属于该数据项集合）
        /// </summary>
        /// <param name="drwData"></param>
        /// <returns></returns>
        public string[] GetRowsNewKeys(DataRow drwData)
        {
            // Returns the main object's key values as text, e.g. {"A01", "3"}; SaveNewData passes
            // the first one to the edit alert.
            int intPrimaryKeyLen = strPrimaryKey.Length;

            int[] intPrimaryKeyIndexs = new int[intPrimaryKeyLen];

            for (int i = 0; i < intPrimaryKeyLen; i++)
            {
                intPrimaryKeyIndexs[i] = gdsMain[strMainObject + strPrimaryKey[i]].ListIndex - 1;
            }
            string[] objKeys = new string[intPrimaryKeyLen];

            for (int i = 0; i < intPrimaryKeyLen; i++)
                objKeys[i] = drwData[intPrimaryKeyIndexs[i]].ToString();

            return objKeys;
        }

        #endregion 
       	/// <summary>
		/// 按条件查找数据集合
		/// </summary>
		/// <returns></returns>
		public DataRow[] FindRows(string strFilter)
		{	
			// Filters loaded rows in new, modified and unchanged state; pending edits live in
			// hstModifedData, not in the rows, so for existing rows the filter sees loaded values.
			return dtbSchema.Select(strFilter, null, DataViewRowState.Added | DataViewRowState.ModifiedCurrent | DataViewRowState.Unchanged);
		}
		/// <summary>
		/// 返回新添加的数据集合
		/// </summary>
		/// <returns></returns>
		public DataRow[] GetNewRows()
		{
			// While paging only one page is loaded, so new rows are rebuilt from msolAddData into
			// a clone of the table ordered by tracked row number; these are copies, and changing
			// them leaves the tracked rows alone. Otherwise the Added rows of dtbSchema come back
			// in table order. SaveNewData pairs result index i with the i-th smallest tracked row
			// number, which relies on both orders matching.
			if (m_EnablePaging)
			{
				DataTable table = dtbSchema.Clone();
                SortedList solAddRows = GetSortedNewAddRows();

                
                string strKey = "";

                for (int i = 0; i < solAddRows.Count; i++)
				{
					DataRow dtrNew = table.NewRow();
					strKey = solAddRows.GetByIndex(i).ToString();
					dtrNew.ItemArray = ((DataRow)msolAddData[strKey]).ItemArray;
					table.Rows.Add(dtrNew);
				}
				return table.Select();
			}
			else
				return dtbSchema.Select(null, null, DataViewRowState.Added);
		}
		/// <summary>
		/// 通过下标值返回这行数据
		/// </summary>
		/// <param name="intRow"></param>
		/// <returns></returns>
		public DataRow GetRow(int intRow)
		{
			// intRow is 1-based; a number past the end returns null, while zero or a negative page
			// position throws.
			int intRowIndex = intRow;
			if (m_EnablePaging && m_CurrentPage != 1)
				intRowIndex = GetCurrentPageRow(intRow);

			if (intRowIndex > dtbSchema.Rows.Count)
				return null;
			else
				return dtbSchema.Rows[intRowIndex-1];
		}
        /// <summary>
        /// 获取修改记录
        /// </summary>
        /// <param name="Filter"></param>
        /// <returns></returns>
        public DataTable GetHistory(string Filter)
        {
            // Filter is a raw WHERE clause over the history rows written by the SaveXxxforHistory
            // methods.
            DataTable dbtHistory = dexMain.ResultDataTable("select * from gs_ModifyRecord where "+Filter);
            return dbtHistory;
        }
        /// <summary>
        /// 获取查找到的数据
        /// </summary>
        /// <param name="Filter"></param>
        /// <returns></returns>
        public DataTable GetFindRows(string Filter)
        {
            // A non-blank filter makes GetPageData return a separate table and leaves dtbSchema
            // and intRowCount alone; a blank filter reloads dtbSchema instead and returns null.
            // Page 0 is passed to p_show unchanged.
            DataTable dbtRows;
            GetPageData(0, Filter, out dbtRows);
            return dbtRows;
        }
        
        /// <summary>
		/// 该行是否已经被删除
		/// </summary>
		/// <param name="intRow"></param>
		/// <returns></returns>
		public bool IsDeleted(int intRow)
		{
			// intRow is a zero-based table position, as in Delete: paging compares intRow + 1 with
			// the stored row numbers, otherwise the DataRow at that position is looked up.
			int intRowIndex = intRow;
			bool blnDeleted;
			if (m_EnablePaging)
				blnDeleted = solDeletedRows.ContainsValue(intRow + 1);
			else
				blnDeleted = solDeletedData.ContainsValue(dtbSchema.Rows[intRowIndex]);
			return blnDeleted;
		}
        /// <summary>
        /// 返回总的行数，带字段属性控制
        /// </summary>
        /// <returns></returns>
        public int GetRowsCount() => dtbSchema.Rows.Count;

        
		/// <summary>
		/// 返回总的行数，带字段属性控制
		/// </summary> 
		/// <returns></returns>
		public int GetActualRowCount() => intActualRowCount + msolAddRows.Count;
	   /// <summary>
	   /// 获取where条件
	   /// </summary>
	   /// <returns></returns>
		public string gsGetWhereString()=>strWhere[2];

        /// <summary>
		/// 获取from条件
		/// </summary>
		/// <returns></returns>
		public string gsGetFromString()=>strFrom[2];
        /// <summary>
		/// 获取order by条件
		/// </summary>
		/// <returns></returns>
        public string gsGetOrderbyString()=>strOrderby[2];
		
        /// <summary>
		/// 设置名称列
		/// </summary>
		/// <param name="intIndex"></param>
		public void SetNameColmun(int intIndex) => gdcName = gdsMain[intIndex];

		/// <summary>
		/// 名称列设定
		/// </summary>
		/// <param name="strFullName"></param>
		public void SetNameColmun(string strFullName) => gdcName = gdsMain[strFullName];

		/// <summary>
		/// 获取名称字符串
		/// </summary>
		/// <param name="drwRow"></param>
		/// <returns></returns>
		public string GetNameString(DataRow drwRow)
		{
			// Returns the text of the name column chosen by SetNameColmun, or by Initialize_Field
			// when a ZA0101 column exists; empty text when none is set or the value is null.
			if (gdcName == null)
				return "";
			else
			{
				object objName = drwRow[gdcName.ListIndex - 1];
				if (objName == null || objName == DBNull.Value)
					return "";
				else return objName.ToString();
			}
		}


        /// <summary>
        /// Used for history rows. Without a name column the name is read from the ZA0101 of the set
        /// named by the main object's first two characters plus 01, matched on the row's ZA0100;
        /// for XY05 that is XY01. Any failure, including no match, gives empty text.
        /// </summary>
        public string GetNameForHis(DataRow drwRow)
        {
            try
            {
                if (gdcName == null)
                {
                    DataTable dbtVal = dexMain.ResultDataTable("Select ZA0101 from "+MainObject.Substring(0,2)+"01 where ZA0100='"+SqlText(drwRow[gdsMain[strMainObject+"ZA0100"].ListIndex -1])+"'");
                    return dbtVal.Rows[0]["ZA0101"].ToString();
                }
                object objName = drwRow[gdcName.ListIndex - 1];
                if (objName == null || objName == DBNull.Value)
                    return "";
                return objName.ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 保存属性
        /// </summary>
        /// <param name="strObject"></param>
        /// <param name="strFlag"></param>
        /// <returns></returns>
        public int SaveObjectPropFlag(string strObject, string strFlag) => SaveObjectPropFlag(strObject, strFlag, false);
		
		
		/// <summary>
		/// 保存属性
		/// </summary>
		/// <param name="strObject"></param>
		/// <param name="strFlag"></param>
		/// <param name="blnDelete">是否删除原有属性</param>
		/// <returns></returns>
		public int SaveObjectPropFlag(string strObject, string strFlag, bool blnDelete)
		{
			//对象或视图									0	
			//如果是视图查询对象							1

			string strDSType = "";
			// The data source type code written is "0" for GSObject, "1" for GSObjectWithParent
			// and empty for any other type; GetPropertyFlag reads the same codes back.
			switch (dstMain)
			{
				case DataSourceType.GSObject :
					strDSType = "0";
					break;

				case DataSourceType.GSObjectWithParent :
					strDSType = "1";
					break;
			} 

			strObject = SqlText(strObject);
			strFlag = SqlText(strFlag);
			string strGroupId = SqlText(strUserGroup);
			string strUserId = SqlText(strUser);
			string strFunctionId = SqlText(strFunction);

			string strSQL;
			// The userid column holds the group name in group-rights mode and the user name
			// otherwise. Without blnDelete the row is inserted if missing, with customname set to
			// the object id, or else its flag is updated; the change shows at the next Initialize.
			// Returns the DataExchange error number.
			if (blnDelete)
                if(isGroupRight)
				    strSQL = "delete gs_propertyflag where infoid = '" + strObject + "' and userid = '" + strGroupId + "' and funcid = '" + strFunctionId + "' and datasourcetype = '" + strDSType + "'";
                else
                    strSQL = "delete gs_propertyflag where infoid = '" + strObject + "' and userid = '" + strUserId + "' and funcid = '" + strFunctionId + "' and datasourcetype = '" + strDSType + "'";
			else
                if(isGroupRight)
				    strSQL = "if not exists(select * from gs_propertyflag where infoid = '"+strObject+ "' and userid = '"+strGroupId+"' and funcid = '"+strFunctionId+"' and datasourcetype = '"+strDSType+"') insert gs_propertyflag(customname,datasourcetype,userid,funcid,infoid,flag) values('"+strObject+ "','"+strDSType+"','"+strGroupId+"','"+strFunctionId+"','"+strObject+ "','"+strFlag+"') else update gs_propertyflag set flag = '"+strFlag+"' where infoid = '"+strObject+ "' and userid = '"+strGroupId+"' and funcid = '"+strFunctionId+"' and datasourcetype = '"+strDSType+"'";
                else
                  strSQL = "if not exists(select * from gs_propertyflag where infoid = '"+strObject+ "' and userid = '"+strUserId+"' and funcid = '"+strFunctionId+"' and datasourcetype = '"+strDSType+"') insert gs_propertyflag(customname,datasourcetype,userid,funcid,infoid,flag) values('"+strObject+ "','"+strDSType+"','"+strUserId+"','"+strFunctionId+"','"+strObject+ "','"+strFlag+"') else update gs_propertyflag set flag = '"+strFlag+"' where infoid = '"+strObject+ "' and userid = '"+strUserId+"' and funcid = '"+strFunctionId+"' and datasourcetype = '"+strDSType+"'";
            return dexMain.ExecuteSql(strSQL);
		}
		/// <summary>
		///  获取对象属性
		/// </summary>
		/// <param name="strObject"></param>
		/// <returns></returns>
		public DataTable gsGetObjectProperty(string strObject)
		{
            // Active field rows of one information set; the error number is dropped, so a failure
            // shows only through GSC.gsSysErrMessage.
            int iErr = 0;
			return ReturnDataTable("select * from gs_property where infoid = '" + SqlText(strObject) + "' and state = 1",out iErr);		
		}
        /// <summary>
        /// 判断该行是否被修改过
        /// </summary>
        /// <param name="dr"></param>
        /// <returns></returns>
        public bool ContainsModifyed(DataRow dr)
        {
            // Uses the same key as ModifyData: the primary-key text while paging, the DataRow
            // reference otherwise.
            bool blnTemp=false;
            if (m_EnablePaging)
            {
                string strKey = PrimaryKeyDataStr(dr);
                blnTemp = solModifedData.ContainsKey(strKey);
            }
            else
                blnTemp = solModifedData.ContainsValue(dr);
            return blnTemp;
        }
        /// <summary>
        /// 判断该行是否被修改过，行号是对应界面的实际行号
        /// </summary>
        /// <param name="intRow"></param>
        /// <returns></returns>
        public bool ContainsModifyed(int intRow) => solModifedRows.ContainsValue(intRow);

 
		/// <summary>
		/// 判断该行是否被删除过
		/// </summary>
		/// <param name="dr"></param>
		/// <returns></returns>
		public bool ContainsDeleted(DataRow dr)
		{
			// Without paging the row is found by reference in the deleted pool.
			bool blnTemp=false;
			if (m_EnablePaging)
			{
				string strKey = PrimaryKeyDataStr(dr);
				blnTemp = solDeletedData.ContainsKey(strKey);
			}
			else
				blnTemp = solDeletedData.ContainsValue(dr);
			return blnTemp;
		}
		/// <summary>
        /// 判断该行是否被删除过，行号是对应界面的实际行号
		/// </summary>
		/// <param name="intRow"></param>
		/// <returns></returns>
        public bool ContainsDeleted(int intRow) => solDeletedRows.ContainsValue(intRow);

		/// <summary>
		/// 拖放行
		/// </summary>
		/// <param name="strDragKeys"></param>
		/// <param name="strDropKeys"></param>

        public void gsDragDropRow(string[] strDragKeys, string[] strDropKeys)
        {
            // Moves one record, found by strDragKeys in PrimaryKey order, by giving its ID column
            // a fixed value; Substring(4) cuts the first " and", so the condition starts with a
            // space. dtbSchema is not reloaded.
            int intDropIndexValue = 100 * 2 + 22;
            string strPrimaryKeyString = "";
            if (strDragKeys != null)
            {
                for (int i = 0, j = strPrimaryKey.Length; i < j; i++)
                {
                    strPrimaryKeyString = strPrimaryKeyString + " and " + strPrimaryKey[i] + " = '" + SqlText(strDragKeys[i]) + "'";
                }
                strPrimaryKeyString = strPrimaryKeyString.Substring(4);
            }
            string strUpdate = "update " + strMainObject + " set " + strMainObject + "ID = " + intDropIndexValue + " where " + strPrimaryKeyString;
            dexMain.ExecuteSql(strUpdate);
        }
        /// <summary>
        /// 拖拽时的行处理
        /// </summary>
        /// <param name="intDragRow"></param>
        /// <param name="intDropRow"></param>
        public void DragDropRow(int intDragRow, int intDropRow)
		{

            // Moves the row at 1-based position intDragRow to the place of intDropRow in the
            // database: rows in the drop row's key scope with an ID at or above the drop ID shift
            // up 100, then the dragged row takes the drop ID. With drag 300 and drop 500, rows
            // from 500 move to 600 and up and the dragged row becomes 500. Nothing is reloaded and
            // the result is not checked.
            DataRow drDragRow = GetRow(intDragRow);
            DataRow drDropRow = GetRow(intDropRow);
			int intIDUserColumnIndex= gdsMain[strMainObject+strMainObject+"ID"].ListIndex - 1; 
			int intDropIndexValue = ObjectToInt(drDropRow[intIDUserColumnIndex],0);
			int intDragIndexValue = ObjectToInt(drDragRow[intIDUserColumnIndex],0);

            // Moving up, e.g. drag 500 onto drop 300, the shift also moves the dragged row to 600
            // in the database; raising its in-memory ID by 100 keeps its WHERE key in step
            // whenever the ID is one of the key columns, so the second statement still finds it.
            if (intDropIndexValue < intDragIndexValue)
                drDragRow[intIDUserColumnIndex] = intDragIndexValue + 100;

            string strDragCondition = RowWhereString(drDragRow);
			string strDropUpdate = UpdataIDSting(-intDropIndexValue,drDropRow);

			string strReSetDrag="update "+strMainObject+" set "+strMainObject+"ID = "+intDropIndexValue.ToString()+" where "+strDragCondition+";";

			// On layer 2 sets UpdataCurrentRecordset then marks the highest ID for the drop row's
			// ZA0100 as the ZC9993 current record again.
			if(GetMainObjectLayer() == 2)
				strReSetDrag+=UpdataCurrentRecordset(drDropRow); 

			// The shift and the move are sent as one batch, shift first.
			dexMain.ExecuteSql(strDropUpdate+strReSetDrag);
		}
		/// <summary>
		/// 拖拽时的行处理
		/// </summary>
		/// <param name="drDragRow"></param>
		/// <param name="intDropRow"></param>
		public void DragDropRow(DataRow drDragRow, int intDropRow)
		{

			// Same as the index form, but the dragged row is passed in directly, so it may come
			// from outside dtbSchema; its in-memory ID is still raised when moving up.
			DataRow drDropRow = GetRow(intDropRow);
			int intIDUserColumnIndex= gdsMain[strMainObject+strMainObject+"ID"].ListIndex - 1; 
			int intDropIndexValue = ObjectToInt(drDropRow[intIDUserColumnIndex],0);
			int intDragIndexValue = ObjectToInt(drDragRow[intIDUserColumnIndex],0);

			if (intDropIndexValue < intDragIndexValue)
				drDragRow[intIDUserColumnIndex] = intDragIndexValue + 100;

			string strDragCondition = RowWhereString(drDragRow);
			string strDropUpdate = UpdataIDSting(-intDropIndexValue,drDropRow);

			string strReSetDrag="update "+strMainObject+" set "+strMainObject+"ID = "+intDropIndexValue.ToString()+" where "+strDragCondition+";";

			if(GetMainObjectLayer() == 2)
				strReSetDrag+=UpdataCurrentRecordset(drDropRow); 

			dexMain.ExecuteSql(strDropUpdate+strReSetDrag);
		}

		/// <summary>
		/// 判断该信息项是否为必选项
		/// </summary>
		/// <param name="strInfoId"></param>
		/// <param name="strInfoField"></param>
		/// <returns></returns>
		public bool gsMustSelectField(string strInfoId,string strInfoField)
		{
            // The cast to bool throws if the database function returns null.
            int iError=0;
            string strSql="select dbo.must_select_field('"+SqlText(strInfoId)+"','"+SqlText(strInfoField)+"','')";
            return (bool) dexMain.GetSingleValue(strSql, ref iError);
		}

        /// <summary>
        /// Reads the inherited field list from the inherit table found by InitInheritInfo, for the
        /// record whose ZA0100 equals strKey; no row or any error gives null.
        /// </summary>
        public DataRow GetInheritRow(string strKey)
        {
            try
            {
                return dexMain.ResultDataTable("select " + strInheritField + " from " + strInheritTable + " where ZA0100 = '" + SqlText(strKey) + "'").Rows[0];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Disposes only the loaded table; pools, connection info and the DataExchange remain.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (dtbSchema != null)
                    dtbSchema.Dispose();
            }
            catch
            {
            }
        }
        public DataTable gsGetTable(string sql)=>dexMain.ResultDataTable(sql);
        public void gsExecuteSql(string sql) => dexMain.ExecuteSql(sql);
        #region 属性声明

        /// <summary>
        /// 连接数据库信息
        /// </summary>
        public string[] ConnInfo { get => strConnInfo; set => strConnInfo = value; }
        /// <summary>
        /// 数据源类型
        /// </summary>
        public DataSourceType SourceType { get => dstMain; set => dstMain = value; }
        /// <summary>
        /// 主对象
        /// </summary>
        public string MainObject { get => strMainObject; set => strMainObject = value; }
        /// <summary>
        /// 对象链
        /// </summary>
        public string ObjectAssociate { get => strObjectAssociate; set => strObjectAssociate = value; }
        /// <summary>
        /// 主键
        /// </summary>
        public string[] PrimaryKey { get => strPrimaryKey;set => strPrimaryKey = value; }        
        /// <summary>
        /// 组名
        /// </summary>
        public string[] GroupFields { get => strGroupFields; set => strGroupFields = value; }
        /// <summary>
        /// 主要集合列表
        /// </summary>
        public string[] GSObjects { get => strObjects; }
        /// <summary>
        /// 查询sql
        /// </summary>
        public string gsDSSQL
        {
            get => strDSSQL;
            // Null or blank values are ignored, so the stored SQL can be replaced but never
            // cleared here; GetDataSourceSQL uses it only for Query sources.
            set
            {
                if (value != null && value.Trim() != "")
                    strDSSQL = value.Trim();
            }
        }

        /// <summary>
        /// 是否只处理当前记录集
        /// </summary>
        public bool CurrectRecord { get => blnCurrectRecord; set => blnCurrectRecord = value; }

        public string gsDS_Select
        {
            get
            {
                // A blank select reads back as *, which Initialize_Table_GSTable takes as a
                // request for the set's full field list.
                if (strSelect[0].Trim() == "")
                    return "*";
                else
                    return strSelect[0];
            }
            set
            {
                // These setters write slot 0, which only the Initialize_Table_* builders read, so
                // they affect queries after the next Initialize.
                strSelect[0] = value;
            }
        }

        public string gsDS_From
        {
            get => strFrom[0].Trim();
            set
            {
                strFrom[0] = value;
            }
        }

        public string gsDS_Where
        {
            get => strWhere[0].Trim();
            set
            {
                strWhere[0] = value;
            }
        }

        public string gsDS_Having
        {
            get => strHaving[0].Trim();
            set
            {
                strHaving[0] = value;
            }
        }

        public string gsDS_Orderby
        {
            get => strOrderby[0].Trim();
            set
            {
                strOrderby[0] = value;
            }
        }

        public string gsDS_Groupby
        {
            get => strGroupby[0].Trim();
            set
            {
                strGroupby[0] = value;
            }
        }

        /// <summary>
        ///自定义集的名称
        /// </summary>
        public string gsDataSourceName { get => strDataSourceName; set => strDataSourceName = value; }

        public string ModuleCode { get => strModuleCode; set => strModuleCode = value; }

        /// <summary>
        /// 按用户组进行数据权限控制
        /// </summary>
        public bool gsIsGroupRight { get => isGroupRight; set => isGroupRight = value; }

        /// <summary>
        /// 基本信息集
        /// </summary>
        public DataTable TableInfo { get => InfoTable; set => InfoTable = value; }

        /// <summary>
        /// 基本字段集
        /// </summary>
        public DataTable FieldInfo { get => InfoField; set => InfoField = value; }

        public SortedList Codes { get => CodeDict; set => CodeDict = value; }

        /// <summary>
        /// 返回该数据源的原始结果集（只读，不能修改，修改结果集是无效的）
        /// </summary>
        public GSDataColumns ListColumns { get => gdsMain; }


        /// <summary>
        /// 是否需要保存，只有主从方式下，进行界面退出时确认时需要
        /// </summary>
        public bool RequireSave
        {
            get
            {
                // True when any modified, deleted or inserted row is pending; while paging,
                // inserts are counted through GetNewRows because dtbSchema holds only one page.
                bool blnSmartCheck = false;
				if(solModifedData!=null && solModifedData.Count !=0)
					return true;
				else if (solDeletedData != null	&& solDeletedData.Count !=0)
					return true;
				else if (m_EnablePaging)
				{
					if (dtbSchema != null && GetNewRows().Length != 0)
						return true;
                }
                else if (dtbSchema != null && dtbSchema.Select(null, null, DataViewRowState.Added).Length > 0)
                    return true;
                return blnSmartCheck;
			}
		}

		
		/// <summary>
		/// 是否实时返回代码值数据
		/// </summary>
		public bool OriginalCode { get => blnOriginalCode;set => blnOriginalCode=value; }


        public static Assembly gsAssembly => Assembly.GetExecutingAssembly();

        public static Assembly gsDataAccessAssembly => DataExchange.gsAssembly;
        /// <summary>
        /// 用户名
        /// </summary>
        public string gsUser { get => strUser; set => strUser = value; }

        public string gsUserCode { get => strUserCode; set => strUserCode = value; }

        
        public string gsUserGroup { get => strUserGroup; set => strUserGroup = value; }

        /// <summary>
        /// 功能group
        /// </summary>
        public string gsFunction { get => strFunction; set => strFunction = value; }

        public string gsDataSourceString =>strDSSQLString;

        public bool gsZC9993Delete{ get => blnZC9993Delete; set => blnZC9993Delete = value; }

        public string gsZC9993Modify { get => strZC9993Modify; set => strZC9993Modify = value; }
        public string gsZC9993New { get => strZC9993New; set => strZC9993New = value; }
        public SortedList gsDeletedRecord =>solDeletedData;
        public SortedList gsDeletedRows =>solDeletedRows;
        public SortedList gsModifedDataS =>solModifedData;
        public Hashtable gsModifedDataH => hstModifedData;

        /// <summary>
        /// 获取新添加的数据集合
        /// </summary>
        public DataRow[] gsNewDataRows
        {
            // Rebuilt on each read while paging, so each call returns fresh copies.
            get
            {
                DataRow[] drwNewdata = this.GetNewRows();
                return drwNewdata;
            }
        }


        /// <summary>
        /// 返回直接名称列
        /// </summary>
        public GSDataColumn gsNameColumn =>gdcName;


        public string InnerPerKey => Common.PER_KEY;

        public string InnerPer => Common.INNER_PREFIX;

        public string InnerCounter => Common.COUNTER;

        public SortedList Addition { get => solAddition; set => solAddition = value; }

        public string AssociateField => strAssocFields;

        public string InheritField => strInheritField;

        public bool gsLoadImage { get => m_LoadImage; set => m_LoadImage = value; }

        /// <summary>
        /// 保存数据修改记录（修改、添加、删除）时是否将修改记录存入数据库
        /// </summary>
        public bool gsSaveModifyRecord { get => m_SaveModifyRecord; set => m_SaveModifyRecord = value; }
        
        /// <summary>
        /// 使用初始化xml中数据作为数据源
        /// </summary>
        public bool gsUseXmlData { get => m_UseXmlData; set => m_UseXmlData = value; }

        /// <summary>
        /// 程序路径
        /// </summary>
        public string gsApplicationPath { get => m_ApplicationPath; set => m_ApplicationPath = value; }
        /// <summary>
        /// 是否需要分页查询
        /// </summary>
        public bool gsEnablePaging { get => m_EnablePaging; set => m_EnablePage = value; }
        /// <summary>
        /// 每页的记录数
        /// </summary>
        public int gsPageSize { get => m_PageSize; set => m_PageSize = value; }
        /// <summary>
        /// These expose the live insert-tracking lists, keyed by GUID; a caller that changes them
        /// must keep all three msolAdd lists consistent.
        /// </summary>
        public SortedList gsNewAddData=> msolAddData;
        public SortedList gsNewAddRows => msolAddRows;

        public SortedList gsModifedRows => solModifedRows;

        #endregion

        #region 私有方法

        /// <summary>
        /// 获取所有的代码量
        /// </summary>
        /// <returns></returns>
        private string GetCodeDictList()
        {
            // Builds the id list for SetDSDepProp's in(...) from columns of the three plain
            // dictionary types: refs D1 and D2 give ",'D1','D2'", then 'D1','D2' once the leading
            // comma is cut. A ref shared by several columns appears several times, which in(...)
            // accepts.
            ArrayList arrDicList = new ArrayList();
            string strDictIdList = "";
            for (int i = 0, j = gdsMain.gsCount; i < j; i++)
            {
                switch (gdsMain[i].DataType)
                {
                    case PropDataType.Dictionary:
                    case PropDataType.OrgDictCode:
                    case PropDataType.MutilDict:
                        arrDicList.Add(gdsMain[i].DictRef);
                        strDictIdList = strDictIdList + ",'" + gdsMain[i].DictRef + "'";
                        break;
                    default:
                        continue;
                }
            }
            if (strDictIdList.Trim() != "")
                strDictIdList = strDictIdList.Substring(1);
            else
                strDictIdList = "''";
            return strDictIdList;
        }
        /// <summary>
        /// 如果是分页，那么返回默认当前页的记录
        /// </summary>
        /// <param name="intStart"></param>
        /// <param name="intMaxRows"></param>
        /// <returns></returns>
        private DataRow[] LocalDataSource(int intStart, int intMaxRows)
        {
            // intStart is 1-based. While paging, GetCurrentPage may first load the page holding
            // these rows and intStart becomes a page position. The count is clamped: with 50 rows,
            // start 45 and 10 requested, rows 45 to 50 come back; a start past the end makes the
            // array size negative and throws.
            DataRow[] drwNewData;
            int intLimitRow = intMaxRows;
            if (m_EnablePaging)
            {
                GetCurrentPage(intStart, intMaxRows);
                if (m_CurrentPage != 1)
                    intStart = GetCurrentPageRow(intStart);
            }

            if (intStart + intMaxRows > dtbSchema.Rows.Count)
                intLimitRow = dtbSchema.Rows.Count - intStart + 1;

            drwNewData = new DataRow[intLimitRow];

            for (int i = 0; i < intLimitRow; i++)
            {
                DataRow drwData = dtbSchema.Rows[i + intStart - 1];
                drwNewData[i] = drwData;
            }
            return drwNewData;
        }

        /// <summary>
        /// ItemArray returns a new array per row, so overlaying pending edits here leaves dtbSchema
        /// unchanged; a null pending value shows as DBNull.
        /// </summary>
        private object[][] LocalModifiedDataSource(int intStart, int intMaxRows)
        {
            DataRow[] drwModifiedData = LocalDataSource(intStart, intMaxRows); //获取修改后的数据。
            int iRowCount = drwModifiedData.Length;
            object[][] objModifiedRowData = new object[iRowCount][];

            for (int i = 0; i < iRowCount; i++)
                objModifiedRowData[i] = drwModifiedData[i].ItemArray;

            int intColumn;
            for (int i = drwModifiedData.Length - 1; i >= 0; i--)
            {
                if (m_EnablePaging)
                {
                    string strKey = PrimaryKeyDataStr(drwModifiedData[i]);
                    if (solModifedData.ContainsKey(strKey))
                    {
                        SortedList solKeyValue = (SortedList)hstModifedData[strKey];
                        for (int j = 0, k = solKeyValue.Count; j < k; j++)
                        {
                            intColumn = (int)solKeyValue.GetKey(j);
                            if (solKeyValue[intColumn] == null)
                                objModifiedRowData[i][intColumn] = DBNull.Value;
                            else
                                objModifiedRowData[i][intColumn] = solKeyValue[intColumn];
                        }
                    }
                }
                else
                {
                    if (solModifedData.ContainsValue(drwModifiedData[i]))
                    {
                        int intIndex = solModifedData.IndexOfValue(drwModifiedData[i]);
                        string strKey = solModifedData.GetKey(intIndex).ToString();
                        SortedList solKeyValue = (SortedList)hstModifedData[strKey];
                        for (int j = 0, k = solKeyValue.Count; j < k; j++)
                        {
                            intColumn = (int)solKeyValue.GetKey(j);
                            if (solKeyValue[intColumn] == null)
                                objModifiedRowData[i][intColumn] = DBNull.Value;
                            else
                                objModifiedRowData[i][intColumn] = solKeyValue[intColumn];
                        }
                    }
                }
            }
            return objModifiedRowData;
        }
        /// <summary>
        /// 主键值是一个数组
        /// </summary>
        /// <param name="dtwRow"></param>
        /// <returns></returns>
        private string[] PrimaryKeyData(DataRow dtwRow)
		{	
			// Reads the hidden PER_KEY copies by column name; with no primary key the result is a
			// single empty string.
			if (strPrimaryKey == null)
				return new string[] {""};
			
			int intLen = strPrimaryKey.Length;
			string[] strPKL = new string[intLen];
			for (int i = 0; i < intLen; i++)
				strPKL[i]=dtwRow[Common.PER_KEY+strPrimaryKey[i]].ToString();
			return strPKL;
		}
		/// <summary>
		/// 主键值是一个字符串（用于提高hash的速度）
		/// </summary>
		/// <param name="dtwRow"></param>
		/// <returns></returns>
		private string PrimaryKeyDataStr(DataRow dtwRow)
		{ 
			// Concatenates key values without a separator, e.g. {"A01", "7"} becomes "A017"; this
			// string keys the modified pool while paging.
			string[] strPKL = PrimaryKeyData(dtwRow);
			string strPKD = "";
			for (int i=0;i < strPKL.Length;i++)
				strPKD+= strPKL[i];
			return strPKD;
		}
        /// <summary>
        /// 分页显示时每页的数据获取
        /// </summary>
        /// <param name="page"></param>
        /// <param name="Filter"></param>
        /// <param name="dt"></param>
        /// <returns></returns>
        private int GetPageData(int page, string Filter, out DataTable dt)
		{
			// Calls p_show for one page. Object sources pass their select, from, where and order
			// slots with @Type 0, or @Type 1 plus the parent table for the parent join; other
			// sources pass the whole SQL with @Type 2. A blank Filter reloads dtbSchema and
			// intRowCount and returns dt as null; otherwise the filtered result goes to dt.
			int intErr = 0;		
			
			SqlCommand cmd = new SqlCommand("p_show");	

			if (this.dstMain == DataSourceType.GSObject)			
			{	
				SqlParameter tmpParameter = cmd.Parameters.Add("@QueryStr", SqlDbType.VarChar,4000); 
				tmpParameter.Value = strMainObject; 		

				SqlParameter tmpParameter1 = cmd.Parameters.Add("@PageSize", SqlDbType.Int);
				tmpParameter1.Value = m_PageSize;


				
				SqlParameter tmpParameter2 = cmd.Parameters.Add("@PageCurrent", SqlDbType.Int);
				tmpParameter2.Value = page;

				SqlParameter tmpParameter3 = cmd.Parameters.Add("@FdShow", SqlDbType.VarChar,4000);
				tmpParameter3.Value = strSelect[2];				

				SqlParameter tmpParameter4 = cmd.Parameters.Add("@FdFrom", SqlDbType.VarChar,4000);
                    tmpParameter4.Value = strFrom[2];
					
				SqlParameter tmpParameter5 = cmd.Parameters.Add("@FdWhere", SqlDbType.VarChar,4000);
				tmpParameter5.Value = strWhere[2];

				SqlParameter tmpParameter6 = cmd.Parameters.Add("@FdOrder", SqlDbType.VarChar,4000); 
				tmpParameter6.Value = strOrderby[2];

				SqlParameter tmpParameter8 = cmd.Parameters.Add("@Type", SqlDbType.Int);
				tmpParameter8.Value = 0;

				SqlParameter tmpParameter9 = cmd.Parameters.Add("@ParentTable", SqlDbType.VarChar,100);
				tmpParameter9.Value = "";

				SqlParameter tmpParameter10 = cmd.Parameters.Add("@Rows", SqlDbType.Int);
				tmpParameter10.Value = m_PageNum;

			}
			else  if (this.dstMain == DataSourceType.GSObjectWithParent)
			{
				SqlParameter tmpParameter = cmd.Parameters.Add("@QueryStr", SqlDbType.VarChar,4000); 
				tmpParameter.Value = strMainObject; 		

				SqlParameter tmpParameter1 = cmd.Parameters.Add("@PageSize", SqlDbType.Int);
				tmpParameter1.Value = m_PageSize;


				
				SqlParameter tmpParameter2 = cmd.Parameters.Add("@PageCurrent", SqlDbType.Int);
				tmpParameter2.Value = page;

				SqlParameter tmpParameter3 = cmd.Parameters.Add("@FdShow", SqlDbType.VarChar,4000);
				tmpParameter3.Value = strSelect[2];				
								
				SqlParameter tmpParameter4 = cmd.Parameters.Add("@FdFrom", SqlDbType.VarChar,4000);
					tmpParameter4.Value = strFrom[2];
				
				SqlParameter tmpParameter5 = cmd.Parameters.Add("@FdWhere", SqlDbType.VarChar,4000);
				tmpParameter5.Value = strWhere[2];

				SqlParameter tmpParameter6 = cmd.Parameters.Add("@FdOrder", SqlDbType.VarChar,4000); 
				tmpParameter6.Value = strOrderby[2];

				SqlParameter tmpParameter8 = cmd.Parameters.Add("@Type", SqlDbType.Int);
				tmpParameter8.Value = 1;

				SqlParameter tmpParameter9 = cmd.Parameters.Add("@ParentTable", SqlDbType.VarChar,100);
				tmpParameter9.Value = drwObject["ParentId1"].ToString();

				SqlParameter tmpParameter10 = cmd.Parameters.Add("@Rows", SqlDbType.Int);
				tmpParameter10.Value = m_PageNum;

			} 
			else
			{	
				SqlParameter tmpParameter = cmd.Parameters.Add("@QueryStr", SqlDbType.VarChar,4000);
				tmpParameter.Value = strDSSQLString;	

				
				
				SqlParameter tmpParameter1 = cmd.Parameters.Add("@PageSize", SqlDbType.Int);
				tmpParameter1.Value = m_PageSize;


				SqlParameter tmpParameter2 = cmd.Parameters.Add("@PageCurrent", SqlDbType.Int);
				tmpParameter2.Value = page;

				SqlParameter tmpParameter3 = cmd.Parameters.Add("@FdShow", SqlDbType.VarChar,4000);
				tmpParameter3.Value = "*";				

				SqlParameter tmpParameter4 = cmd.Parameters.Add("@FdFrom", SqlDbType.VarChar,4000);
				tmpParameter4.Value = "";//Query不存在FROM
					
				SqlParameter tmpParameter5 = cmd.Parameters.Add("@FdWhere", SqlDbType.VarChar,4000);
				tmpParameter5.Value = "";//Query不存在WHERE
               
                SqlParameter tmpParameter6 = cmd.Parameters.Add("@FdOrder", SqlDbType.VarChar,4000); 
				tmpParameter6.Value = "";//Query不存在ORDER

				SqlParameter tmpParameter8 = cmd.Parameters.Add("@Type", SqlDbType.Int);
				tmpParameter8.Value = 2;

				SqlParameter tmpParameter9 = cmd.Parameters.Add("@ParentTable", SqlDbType.VarChar,100);
				tmpParameter9.Value = "";

				SqlParameter tmpParameter10 = cmd.Parameters.Add("@Rows", SqlDbType.Int);
				tmpParameter10.Value = m_PageNum;
			} 
			SqlParameter tmpParameter11 = cmd.Parameters.Add("@Filter", SqlDbType.VarChar,1000);
			tmpParameter11.Value = Filter; 

			SqlParameter tmpParameter13 = cmd.Parameters.Add("@Count", SqlDbType.Int);

			tmpParameter13.Direction=ParameterDirection.Output;

			if(Filter == "")
			{
				dtbSchema  = GetDataTableFromProcedure(ref cmd, out intErr);
                dt = null;
				// The int cast of @Count throws when it comes back as DBNull.
				intRowCount=(int)tmpParameter13.Value;				
			}				
			else
				dt = GetDataTableFromProcedure(ref cmd, out intErr);	

			return intErr;	
		}
        /// <summary>
        /// 数据导出
        /// </summary>
        /// <returns></returns>
        private object[][] ExportDataSource()
        {
            // Runs the full current SQL and returns each row's item array; null on a query error.
            int intError = 0;
            DataTable dtbData = ReturnDataTable(strDSSQLString, out intError);


            if (intError != 0)
                return null;

            int intDataCount = dtbData.Rows.Count;
            object[][] objResultRows = new object[intDataCount][];
            for (int i = 0; i < intDataCount; i++)
                objResultRows[i] = dtbData.Rows[i].ItemArray;
            return objResultRows;
        }
        /// <summary>
        /// 数据源到结果集的转换
        /// </summary>
        /// <param name="objResultRows"></param>
        /// <returns></returns>
        private object[,] DataSourceToArray(object[][] objResultRows)
        {
            // Builds the display matrix with intColumnCount columns, converting column by column
            // by type; Int columns turn decimals into doubles. For the code types each value
            // becomes text, DBNull gives empty text, unknown codes are fetched by AddOtherCode
            // into the cached list, and the description replaces the code unless OriginalCode is
            // set or no dictionary is loaded.
            try
            {
                int intLength = objResultRows.Length;
                object[,] objResult = new object[intLength, intColumnCount];

                object objTemp = null;

                for (int i = 0; i < intColumnCount; i++)
                {
                    switch (gdsMain[i].DataType)
                    {
                        case PropDataType.Int:
                            for (int j = 0; j < intLength; j++)
                            {
                                objTemp = objResultRows[j][i];
                                if (objTemp is decimal)
                                    objResult[j, i] = Convert.ToDouble(objTemp);
                                else
                                    objResult[j, i] = objTemp;
                            }
                            break;

                        case PropDataType.Dictionary:
                        case PropDataType.OrgDict:
                        case PropDataType.UpdownDictString:
                            SortedList solCode = (SortedList)CodeDict[gdsMain[i].DictRef];
                            for (int j = 0; j < intLength; j++)
                            {
                                objTemp = objResultRows[j][i];
                                if (objTemp != null)
                                    objTemp = objTemp.ToString();
                                // A null value stays null in the matrix; a code without
                                // description shows as the code itself.
                                if (objTemp is string)
                                {
                                    if (solCode != null && !solCode.ContainsKey(objTemp) && objTemp.ToString().Trim() != "")
                                        AddOtherCode(solCode, objTemp, gdsMain[i].DictRef);
                                    if (blnOriginalCode || solCode == null)
                                        objResult[j, i] = objTemp;
                                    else
                                        if (solCode[objTemp] == null)
                                        objResult[j, i] = objTemp;
                                    else
                                        objResult[j, i] = solCode[objTemp].ToString();
                                }
                                else
                                    continue;
                            }
                            break;
                        // This type fills only cells whose code has a description; the others stay
                        // null rather than showing the code.
                        case PropDataType.BothCodeAndDefDictString:
                            Hashtable hstbCode = (Hashtable)CodeDict[gdsMain[i].DictRef];
                            for (int j = 0; j < intLength; j++)
                            {
                                objTemp = objResultRows[j][i];
                                if (objTemp is string && hstbCode[objTemp] != null)
                                    objResult[j, i] = hstbCode[objTemp];
                                else
                                    continue;
                            }
                            break;
                        // Multi-code values are split on commas and translated one by one: "01,
                        // 03" with 01 known as A and 03 unknown gives "A,03". A null value throws
                        // here and is rethrown.
                        case PropDataType.MutilDict:
                            solCode = (SortedList)CodeDict[gdsMain[i].DictRef];
                            for (int j = 0; j < intLength; j++)
                            {
                                objTemp = objResultRows[j][i];

                                if (blnOriginalCode || solCode == null)
                                    objResult[j, i] = objTemp;
                                else
                                {
                                    string[] strData = objTemp.ToString().Split(',');
                                    string strTemp = "";
                                    for (int k = 0; k < strData.Length; k++)
                                    {
                                        string strtemp1 = strData[k].Trim();
                                        if (solCode[strtemp1] == null)
                                            strTemp = strTemp + "," + strtemp1;
                                        else
                                            strTemp = strTemp + "," + solCode[strtemp1].ToString();
                                    }
                                    strTemp = strTemp.Substring(1);
                                    objResult[j, i] = strTemp;
                                }
                            }
                            break;

                        default:

                            for (int j = 0; j < intLength; j++)
                                objResult[j, i] = objResultRows[j][i];
                            break;
                    }
                }
                return objResult;
            }
            catch (Exception e)
            {
                throw new Exception("DataArray" + e.Message);
            }
        }

        /// <summary>
        /// 生成数据源的查询语句
        /// </summary>
        private void GetDataSourceSQL()
        {
            // Query sources run strDSSQL as given; other types assemble select, from, where and
            // order by from slot 2. Paged requests without a top limit get top 100 percent; with
            // mTopCount 50 the text starts "select  top 50 " followed by the fields.
            if (dstMain == DataSourceType.Query)
                strDSSQLString = strDSSQL;
            else
            {
                string strTop = "";
                if (mTopCount != -1)
                    strTop = " top " + mTopCount + " ";
                if (m_EnablePage && mTopCount == -1)
                    strDSSQLString = "select top 100 percent " + strSelect[2] + " from " + strFrom[2];
                else
                    strDSSQLString = "select " + strTop + strSelect[2] + " from " + strFrom[2];
                strDSSQLString = GSC.JoinString(strDSSQLString, strWhere[2], " where ");
                strDSSQLString = GSC.JoinString(strDSSQLString, strOrderby[2], " order by ");
            }
        }

        /// <summary>
        /// Adds each Addition key missing from the flag string as a hidden "main.key,1" entry
        /// joined with a semicolon, the format SetSelectFromPropertyFlag reads; presence is a plain
        /// substring test.
        /// </summary>
        private string AppendAdditionField(string strFields)
        {
            if (solAddition == null)
                return strFields;

            string strTemp;

            for (int i = 0, j = solAddition.Count; i < j; i++)
            {
                strTemp = solAddition.GetKey(i).ToString();
                if (strFields.IndexOf(strTemp) == -1)
                    strFields = GSC.JoinString(strFields, strMainObject + "." + strTemp + ",1", ";");
            }
            return strFields;
        }

        /// <summary>
        /// 获取该信息集中的数据
        /// </summary>
        /// <returns></returns>
        private int Initialize_Table()
        {
            // Dispatches to the builder for the source type; Query has none and relies on
            // strDSSQL. Only positive error numbers return early.
            int intErr = 0;

            switch (dstMain)
            {
                case DataSourceType.GSObject:
                    intErr = Initialize_Table_GSObject();
                    break;
                case DataSourceType.GSObjectWithParent:
                    intErr = Initialize_Table_GSObjectWithParent();
                    break;
                case DataSourceType.GSTable:
                    intErr = Initialize_Table_GSTable();
                    break;
                case DataSourceType.GSQuery:
                    intErr = Initialize_Table_GSQuery();
                    break;
                case DataSourceType.GSCustomQuery:
                    intErr = Initialize_Table_GSCustomQuery();
                    break;
                default:
                    break;
            }
            if (intErr > 0)					//提前的返回数据
                return intErr;

            // The excluded types add their PER_KEY columns in their own builders, so this avoids
            // adding them twice. Each key K of main object XY05 adds ",<PER_KEY>K = XY05.K", a
            // hidden copy of the key that PrimaryKeyData and GetRowsKeys read.
            if (dstMain != DataSourceType.GSObjectWithParent && dstMain != DataSourceType.GSQuery && dstMain != DataSourceType.GSCustomQuery && strPrimaryKey != null)
            {
                for (int i = 0; i < strPrimaryKey.Length; i++)
                {
                    strSelect[1] = strSelect[1] + "," + Common.PER_KEY + strPrimaryKey[i] + " = " + strMainObject + "." + strPrimaryKey[i];
                }
            }
            // The "" + prefix turns a null result into empty text.
            strAssociateField = "" + dexMain.GetSingleValue("select dbo.associate_propertyset('" + SqlText(strMainObject) + "','" + SqlText(strObjectAssociate) + "',1)", ref intErr);
            InitInheritInfo();
            // Refresh runs the first query; its column count and names drive the field setup
            // below.
            intErr = Refresh();
            if (intErr > 0)											//提前的返回数据
                return intErr;

            intColumnCount = dtbSchema.Columns.Count;

            if (dstMain != DataSourceType.GSObjectWithParent && dstMain != DataSourceType.GSQuery && dstMain != DataSourceType.GSCustomQuery)
            {
                string strColumnName = null;

                // Field names for these types come from the result columns in result order, with
                // an empty table name for the PER_KEY copies; Initialize_Field relies on this
                // order.
                for (int i = 0; i < intColumnCount; i++)
                {
                    strColumnName = dtbSchema.Columns[i].ColumnName;
                    arlDSFields.Add(new string[] { (strColumnName.StartsWith(Common.PER_KEY) ? "" : strMainObject), strColumnName });
                }
            }
            return intErr;
        }
        /// <summary>
        /// 根据信息集生成原始的SQL查询语句
        /// </summary>
        /// <returns></returns>
        private int Initialize_Table_GSObject()
        {
            int intErr = GetMainObject();
            if (intErr != 0)
                return intErr;

            // PKey holds comma-separated key column names, e.g. "K1,K2".
            strPrimaryKey = drwObject["PKey"].ToString().Split(new char[] { ',' });

            strObjects = new string[] { (strMainObject + "." + drwObject["shortdesc"].ToString()) };

            // A caller-supplied select in slot 0 is read as a property flag string, entries like
            // XY05.A,0 separated by semicolons, not as plain SQL.
            strPropertyFlag = (strSelect[0] == "") ? GetPropertyFlag("0", ref intErr) : strSelect[0];
            SetSelectFromPropertyFlag();

			strFrom[1] = (strFrom[0] == "") ? strMainObject : strFrom[0];

			// Layer 1 sets may carry associate fields from gsp_get_associate; a null or empty
			// result leaves strAssocFields null.
			if (drwObject["Layer"].ToString() == "1")
			{
				object objFields = dexMain.GetSingleValue("gsp_get_associate @infoid = '" + strMainObject + "',@infoidb = '" + strObjectAssociate + "'", ref intErr);		

				if (objFields == DBNull.Value || objFields.ToString() == "")
					strAssocFields = null;
				else
				{
					strAssocFields = (string) objFields;
					strAssociateFields = strAssocFields.Split(new char[] { ',' });
				}
			}
			strGroupFields = strAssociateFields; //对象的查询字符串
			
			string strPerToInclude = "";

			if (strGroupFields != null)
			{
				string[] strPerToIncludeArray = (string[]) strGroupFields.Clone();
				for (int i = 0; i < strPerToIncludeArray.Length; i++)
					strPerToIncludeArray[i] = strMainObject + "." + strPerToIncludeArray[i];
				strPerToInclude = String.Join(",", strPerToIncludeArray);
			}
			// Default order is the associate fields then the set's own ID column, all qualified:
			// for fields {A, B} and main object XY05, XY05.A, XY05.B and XY05.XY05ID in that
			// order.
			strOrderby[1] = (strOrderby[0] == "") ? GSC.JoinString(strPerToInclude, strMainObject + "." + strMainObject + "ID", ",") : strOrderby[0];
			// For root sets with ZC9993 deletion only rows with ZC9993 = '1' are read; the
			// condition is written into slot 0 itself.
			if (blnZC9993Delete && IsRootObject())
				strWhere[0] = GSC.JoinString(strMainObject + ".ZC9993 = '1'", strWhere[0], " and ");
			strWhere[1] = strWhere[0];				

			return intErr;
		}		

		/// <summary>
		/// 根据信息集及其父信息集生成原始的SQL查询语句（父信息集左连接本信息集）
		/// </summary>
		/// <returns></returns>
		private int Initialize_Table_GSObjectWithParent()
		{
			int intErr = GetMainObject();
			if (intErr != 0)
				return intErr;

			strPrimaryKey = drwObject["PKey"].ToString().Split(new char[] { ',' });
			strObjects = new string[] { (strMainObject + "." + drwObject["shortdesc"].ToString()) };
			string strParent = drwObject["ParentId1"].ToString();

			strPropertyFlag = (strSelect[0] == "") ? GetPropertyFlag("1", ref intErr) : strSelect[0];
			SetSelectFromPropertyFlag();

			// Field names come from the already reordered property entries, each "XY05.A,0" split
			// into {"XY05", "A"}, so their order matches the select list.
			for (int i = 0, j = strProperties.Length; i < j; i++)
				arlDSFields.Add(strProperties[i].Split(new char[] { ',' })[0].Split(new char[] { '.' }));

			// Each key adds a hidden PER_KEY copy at the end, and hstIdenticalColumn links it to
			// the visible key column of the main object.
			for (int i = 0; i < strPrimaryKey.Length; i++)
			{
				strSelect[1] = strSelect[1] + "," + Common.PER_KEY + strPrimaryKey[i] + " = " + strMainObject + "." + strPrimaryKey[i];
				arlDSFields.Add(new string[] { "", Common.PER_KEY + strPrimaryKey[i] });
				hstIdenticalColumn.Add(Common.PER_KEY + strPrimaryKey[i], strMainObject + strPrimaryKey[i]);
			}

			// The default FROM keeps every parent row and joins the child on ZA0100; the default
			// order is the parent's ID then the child's ID.
			strFrom[1] = (strFrom[0] == "") ? strParent + " left join " + strMainObject + " on " + strParent + ".ZA0100 = " + strMainObject + ".ZA0100" : strFrom[0];
			strOrderby[1] = (strOrderby[0] == "") ? strParent + "." + strParent + "ID," + strMainObject + "." + strMainObject + "ID" : strOrderby[0];
			strWhere[1] = strWhere[0];

			return intErr;
		}

		/// <summary>
		/// 按用户组（或用户，没有时用admin）读取属性显示标志，strDSType为gs_propertyflag中的数据源类型
		/// </summary>
		/// <returns></returns>
		private string GetPropertyFlag(string strDSType, ref int intErr)
		{
            // Returns the flag string from gsp_get_propertyflag for this set and data source type.
            // Group mode passes the group name; user mode passes the user name only when that user
            // has a saved row, and admin otherwise.
            string strFlag = "";
            if (isGroupRight)
            {
                strFlag = "gsp_get_propertyflag '" + SqlText(strMainObject) + "','" + strDSType + "','" + SqlText(strUserGroup) + "','" + SqlText(strFunction) + "','" + SqlText(strObjectAssociate) + "'";
            }
            else
            {
                DataTable dbtData = dexMain.ResultDataTable("select Flag from gs_propertyflag where DataSourceType='" + strDSType + "' and UserId='" + SqlText(strUser) + "' and FuncId='" + SqlText(strFunction) + "' and InfoId='" + SqlText(strMainObject) + "'");
                if (dbtData != null && dbtData.Rows.Count > 0)
                    strFlag = "gsp_get_propertyflag '" + SqlText(strMainObject) + "','" + strDSType + "','" + SqlText(strUser) + "','" + SqlText(strFunction) + "','" + SqlText(strObjectAssociate) + "'";
                else
                    strFlag = "gsp_get_propertyflag '" + SqlText(strMainObject) + "','" + strDSType + "','admin','" + SqlText(strFunction) + "','" + SqlText(strObjectAssociate) + "'";
            }
            return (string)dexMain.GetSingleValue(strFlag, ref intErr);
		}

		/// <summary>
		/// 把不显示的字段移动到字段列表的后面，生成strSelect[1]
		/// </summary>
		private void SetSelectFromPropertyFlag()
		{
            // Entries have the form object.field,flag separated by semicolons; the string must not
            // end with a semicolon, since an empty last entry fails at strFields[1] below.
            strProperties = strPropertyFlag.Split(new char[] { ';' });
			
			//先把不显示的字段移动到字段列表的后面
			ArrayList arlShowArr = new ArrayList();
			ArrayList arlHideArr = new ArrayList();
			for(int i =0; i<strProperties.Length;i++)
			{
                // Without image loading, ZA9998 is forced hidden here and selected as null below,
                // so image bytes are never read.
                if (!m_LoadImage && strProperties[i].IndexOf("ZA9998") >= 0)
                    strProperties[i] = strProperties[i].Replace(",0", ",1");
				// Entries flagged 1 move behind the others, each group keeping its order:
				// "X.A,0;X.B,1;X.C,0" becomes "X.A,0;X.C,0;X.B,1".
				if(strProperties[i].IndexOf(",1")>=0)
					arlHideArr.Add(strProperties[i]);
				else
					arlShowArr.Add(strProperties[i]);
			}
			int intArrLen = -1;

			for(int i=0; i<arlShowArr.Count; i++)
			{
				intArrLen++;
				strProperties[intArrLen] = (string)arlShowArr[i];
			}

			for(int i=0; i<arlHideArr.Count; i++)
			{
				intArrLen++;
				strProperties[intArrLen] = (string)arlHideArr[i];
			}
			strPropertyFlag = String.Join(";",strProperties);
			//生成完该字符串后，需要去掉数据中的显示标志
			
			strSelect[1] = strPropertyFlag.Replace(",0", ",");
			strSelect[1] = strSelect[1].Replace(",1", ",");
			strSelect[1] = strSelect[1].Replace(",2", ",");
			strSelect[1] = strSelect[1].Replace(";", "");
			strSelect[1] = strSelect[1].Remove(strSelect[1].Length - 1, 1);
            if (!m_LoadImage)
                strSelect[1] = strSelect[1].Replace(strMainObject + ".ZA9998", "null as ZA9998");
			
			for(int i = 0,j = strProperties.Length;i < j;i++)
			{
                // hstPropertyFlag maps object and field without the dot, e.g. "XA", to the flag;
                // Initialize_Field compares Table + ColumnName with it to set Hidden.
                string[] strFields = strProperties[i].Split(new char[] { ',' });
				//strFields[0]是对象名+对象属性， strFields[1]是标志					
				hstPropertyFlag.Add(strFields[0].Replace(".",""), strFields[1]);
			
			}
		}

		/// <summary>
		/// 对象查询（基于对象，不考虑ZC9993）
		/// </summary>
		/// <returns></returns>
		private int Initialize_Table_GSObjectQuery()
		{
            // Builds an object query from data source type "2" flags without moving hidden fields,
            // appends the PER_KEY copies, and orders by the key columns, cutting the leading comma
            // when no caller order exists.
            int intErr = 0;
			string strShortDscField = dexMain.GetSingleValue("select ShortDesc from gs_structure where infoid = '" + strMainObject + "'", ref intErr).ToString();

			strObjects = new string[] {strMainObject + "." + strShortDscField};			
            

            if (isGroupRight)
					strPropertyFlag = (string)dexMain.GetSingleValue("gsp_get_propertyflag '" + strMainObject + "','2','" + strUserGroup + "','" + strFunction + "'", ref intErr);
				else
                    strPropertyFlag = (string)dexMain.GetSingleValue("gsp_get_propertyflag '" + strMainObject + "','2','" + strUser + "','" + strFunction + "'", ref intErr);

            strProperties = strPropertyFlag.Split(new char[] { ';' });
			strSelect[1] = strPropertyFlag.Replace(",0", ",");
			strSelect[1] = strSelect[1].Replace(",1", ",");
			strSelect[1] = strSelect[1].Replace(",2", ",");
			strSelect[1] = strSelect[1].Replace(";", "");
			strSelect[1] = strSelect[1].Remove(strSelect[1].Length-1,1);

			for (int i = 0, j = strProperties.Length; i < j; i++)
			{
				string[] strFields = strProperties[i].Split(new char[] { ',' }); //NAME1,2 strFields[0] = NAME1	
				string[] strField = strFields[0].Split(new char[] { '.' }); //分隔props 对象与属性
				arlDSFields.Add(new string[2] {strField[0], strField[1]}); //通过循环将 该对象的各属性
				hstPropertyFlag.Add(strFields[0].Replace(".",""), strFields[1]);
			}			

            DataRow drwInfo = dexMain.ResultDataTable("gsp_get_info '" + strMainObject + "'", ref intErr).Rows[0];
            strPrimaryKey = drwInfo["PKey"].ToString().Split(new char[] { ',' });
            if (strPrimaryKey != null)
            {
                for (int i = 0; i < strPrimaryKey.Length; i++)
                {
                    strSelect[1] = strSelect[1] + "," + Common.PER_KEY + strPrimaryKey[i] + " = " + strMainObject + "." + strPrimaryKey[i];
                    arlDSFields.Add(new string[] { "", Common.PER_KEY + strPrimaryKey[i] });
                    hstIdenticalColumn.Add(Common.PER_KEY + strPrimaryKey[i],strMainObject+strPrimaryKey[i]);						
                    strOrderby[1] = strOrderby[1] + "," + strMainObject + "." + strPrimaryKey[i];
                }
            }
            strFrom[1] = (strFrom[0] == "") ? strMainObject : strFrom[0];
           
            if (strOrderby[0] == "")
            {
                if (strOrderby[1].StartsWith(","))
                    strOrderby[1] = strOrderby[1].Remove(0, 1);
            }
            else
                strOrderby[1] = strOrderby[0];
            strWhere[1] = strWhere[0];
			return intErr;
		}

        /// <summary>
		/// 对象表格的查询
		/// </summary>
		/// <returns></returns>
		private int Initialize_Table_GSTable()
		{
			// The FROM is the main object itself, and the select is rebuilt as associate fields,
			// then keys, then the remaining fields.
			int intErr = GetMainObject();	

			strFrom[1] = strMainObject;

			object objFields = dexMain.GetSingleValue("gsp_get_associate @infoid = '" + SqlText(strMainObject) + "',@infoidb = '" + SqlText(strObjectAssociate) + "'", ref intErr);

			if (objFields == DBNull.Value || objFields.ToString() == "")
				strAssocFields = null;
			else
				strAssocFields =(string) objFields;
			
			if (strAssocFields != null)
					strAssociateFields = strAssocFields.Split(new char[] { ','});
			
			strGroupFields = strAssociateFields;
	
			if (strOrderby[0] == "")
			{
				// Default order is the associate fields then the unqualified ID column, e.g.
				// "G1,G2,XY05ID", or just "XY05ID" without associate fields.
				strOrderby[1] = strAssocFields;
				if (strOrderby[1] == null)
					strOrderby[1] = strMainObject + "ID";
				else
					strOrderby[1] = strOrderby[1] + "," + strMainObject + "ID";
			}
			else
				strOrderby[1] = strOrderby[0];
			
			strPrimaryKey = drwObject["PKey"].ToString().Split(new char[] {','});
			
			// With select *, the full field list from gsp_get_infoitem is stripped of associate
			// and key fields because they are prepended next: list "A,K1,B" with key K1 becomes
			// "A,B".
			if (strSelect[0].Trim() == "*")
			{
				strSelect[1] = (string)dexMain.GetSingleValue("gsp_get_infoitem @infoid='" + strMainObject + "',@flag=31", ref intErr);
				if (strAssociateFields != null)
					for (int i = 0; i < strAssociateFields.Length; i++)
					{
						strSelect[1] = strSelect[1].Replace(strAssociateFields[i] + ",", "");
						strSelect[1] = strSelect[1].Replace(strAssociateFields[i],"");
					}
                if (strPrimaryKey != null)
                    for (int i = 0; i < strPrimaryKey.Length; i++)
                    {
                        strSelect[1] = strSelect[1].Replace(strPrimaryKey[i] + ",", "");
                        strSelect[1] = strSelect[1].Replace(strPrimaryKey[i], "");
                    }
            }
            else
                strSelect[1] = strSelect[0];
			// For associate fields "G1,G2", key {K1} and remaining "A,B" the select is
			// "G1,G2,K1,A,B"; without associate fields it starts with the keys.
			strSelect[1] = strAssocFields + (strAssocFields == null ? "" : ",") + string.Join(",", strPrimaryKey) + "," + strSelect[1];

            if (blnZC9993Delete && IsRootObject())
                strWhere[0] = GSC.JoinString(strMainObject + ".ZC9993 = '1'", strWhere[0], " and ");
            strWhere[1] = strWhere[0];

			return intErr;
		}
		///<summary>
		/// 查询，包括结果集中不包含对象主键的过渡性支持，以后过渡为基于对象查询
		/// </summary>
		/// <returns></returns>
		private int Initialize_Table_GSQuery()
		{
			// Slot 0 becomes slot 1 unchanged, and the select list is parsed only to name the
			// result columns in arlDSFields.
			int intPIndex = 0;
			
			int intErr=0;

			string[] strField;

			

			strWhere[1] = strWhere[0];
			strSelect[1] = strSelect[0];
			strFrom[1] = strFrom[0];
			strHaving[1] = strHaving[0];
			strGroupby[1] = strGroupby[0];
			strOrderby[1] = strOrderby[0];

			strProperties = strSelect[1].Split(new char[] {','});

			for (int i=0,j=strProperties.Length; i < j; i++)
			{
				// An alias wins: text after the last "AS " becomes the column, so "t.NAME AS N"
				// yields {"", "N"} after trimming, while "XY05.A" yields {"XY05", "A"}; text from
				// "=" on is dropped from the column part, and names are upper-cased.
				if(strProperties[i].ToUpper().IndexOf("AS ")>=0)
					strProperties[i] = strProperties[i].Substring(strProperties[i].ToUpper().LastIndexOf("AS ") + 2);
				strField = strProperties[i].Split(".".ToCharArray(),2);

				if (strField.Length==1)
					strField = new string[2]{"",strProperties[i]};
				
				strField[0] = strField[0].ToUpper();
				strField[0] = strField[0].Trim();
				strField[1] = strField[1].ToUpper();
				intPIndex = strField[1].IndexOf("=");
				if (intPIndex> -1)
					strField[1] = strField[1].Remove(intPIndex,strField[1].Length - intPIndex);
				strField[1] = strField[1].Trim();
				arlDSFields.Add(strField);
			}

            // Key columns here come only from the PrimaryKey property, since this builder does not
            // read gs_structure.
            if (strPrimaryKey != null)
                for (int i = 0; i < strPrimaryKey.Length; i++)
                {
                    strSelect[1] = strSelect[1] + "," + Common.PER_KEY + strPrimaryKey[i] + " = " + strMainObject + "." + strPrimaryKey[i];
                    arlDSFields.Add(new string[] { "", Common.PER_KEY + strPrimaryKey[i] });
                }
			return intErr;
		}
        /// <summary>
		/// 生成自定义集的SQL语句
		/// </summary>
		/// <returns></returns>
		private int Initialize_Table_GSCustomQuery()
		{
			// Loads a saved custom field set by name for the current user and function; the main
			// object and flag string come from that gs_propertyflag row. A missing name sets a
			// message and returns a fixed error code.
			int intErr = 0;
			string strCustomName = strDataSourceName;

			DataTable dtbCustom = ReturnDataTable("select * from gs_propertyflag where customname = '" + SqlText(strDataSourceName) + "' and datasourcetype = '3' and  userid = '" + SqlText(strUser) + "' and funcid = '" + SqlText(strFunction) + "'", out intErr);
			if (intErr != 0)
				return intErr;
			if (dtbCustom.Rows.Count == 0)
			{
				GSC.gsSysErrMessage = "自定义名“" + strDataSourceName + "”不存在！";
				return 77977825;
			}
			DataRow drwCustom = dtbCustom.Rows[0];

			strMainObject  = drwCustom["infoid"].ToString();
			strObjects = new string[] {strMainObject + "." + strCustomName};						

			strPropertyFlag = drwCustom["flag"].ToString();	
            intErr= GetMainObject();
            strPrimaryKey = drwObject["PKey"].ToString().Split(new char[] { ',' }); 
            // Keys absent from the saved flags are appended as hidden entries: flags "XY05.A,0"
            // with key K1 become "XY05.A,0;XY05.K1,1", selecting XY05.A and XY05.K1.
            for (int i = 0; i < strPrimaryKey.Length; i++)
                if (strPropertyFlag.IndexOf(strMainObject + "." + strPrimaryKey[i]) == -1)
                    strPropertyFlag = strPropertyFlag + ";" + strMainObject + "." + strPrimaryKey[i] + ",1";
			
			             

			strProperties = strPropertyFlag.Split(new char[] { ';' });
			strSelect[1] = strPropertyFlag.Replace(",0", ",");
			strSelect[1] = strSelect[1].Replace(",1", ",");
			strSelect[1] = strSelect[1].Replace(",2", ",");
			strSelect[1] = strSelect[1].Replace(";", "");
			strSelect[1] = strSelect[1].Remove(strSelect[1].Length - 1, 1);

		
			for (int i = 0,j = strProperties.Length; i < j; i++)
			{
				string[] strFields = strProperties[i].Split(new char[] { ',' }); //NAME1,2

				string[] strField = strFields[0].Split(new char[] { '.' });
				arlDSFields.Add(new string[2] {strField[0], strField[1]}); //通过循环将 该对象的各属性
				hstPropertyFlag.Add(strFields[0].Replace(".",""), strFields[1]);
			}

			// The hidden PER_KEY copies follow; the order is built as ",XY05.K1" and loses its
			// leading comma to give "XY05.K1" unless a caller order exists.
			if (strPrimaryKey != null)
			{
                for (int i = 0; i < strPrimaryKey.Length; i++)
				{
					strSelect[1] = strSelect[1] + "," + Common.PER_KEY + strPrimaryKey[i] + " = " + strMainObject + "." + strPrimaryKey[i];
					arlDSFields.Add(new string[] {"", Common.PER_KEY + strPrimaryKey[i]});
					hstIdenticalColumn.Add(Common.PER_KEY+strPrimaryKey[i],strMainObject+strPrimaryKey[i]);						
					strOrderby[1] = strOrderby[1] + "," + strMainObject + "." + strPrimaryKey[i];
			
				}
			}
			
			strFrom[1] = (strFrom[0] == "") ? strMainObject : strFrom[0];
			if (strOrderby[0] == "")
			{
				if(strOrderby[1].StartsWith(",")) 
					strOrderby[1] = strOrderby[1].Remove(0,1);
			}
			else
				strOrderby[1] = strOrderby[0];
			strWhere[1] = strWhere[0];			
			return intErr;		
		}

		/// <summary>
		/// 生成各种数据源类型的字段信息
		/// </summary>
		/// <returns></returns>
		private int Initialize_Field()
		{
			// Returns 0, or -1 after any exception without a message.
			int intErr;
			DataRow[] drwData;
			DataRow drwField;
		
			try  
			{ 
				intErr =0;				
				
				// arlDSFields entry i is paired with result column i for its data type, so each
				// builder must list fields in select order.
				for (int i = 0, j = arlDSFields.Count; i < j; i++)
				{
					string[] strFields = (string[])arlDSFields[i];
					gdsMain.Add( strFields[0], strFields[1], dtbSchema.Columns[i].DataType); 
				}
					
				string strInheritFieldAssociate = null;
				if (strAssociateFields != null)
					strInheritFieldAssociate = String.Join(",",strAssociateFields);
				ReadUserGroupFieldRight();
				int intColumn;
				for (int i = 0, j = gdsMain.gsCount;i < j; i++)
				{  
					// Metadata is looked up by the column's table and field name; the numeric
					// fields are parsed from string columns, so a null Length, Decimal or
					// Restriction throws and ends the method with -1.
					gdsMain[i].ColumnNameInTable=dtbSchema.Columns[i].ColumnName;
                    string strFilter = "infoid = '" + gdsMain[i].Table + "' and infofield='" + gdsMain[i].ColumnName + "'";
                    drwData = InfoField.Select(strFilter, null, DataViewRowState.CurrentRows);
                    if (drwData.Length > 0) 
					{ 
						drwField = drwData[0];

						gdsMain[i].Caption = drwField["Description"].ToString();
						gdsMain[i].DataType =(PropDataType)int.Parse(drwField["DataType"].ToString());
						gdsMain[i].Hidden = ((string)drwField["PropertySet"] == "1");
						gdsMain[i].DictRef = drwField["DictId"].ToString();
						gdsMain[i].Length = int.Parse((string)drwField["Length"]);
						gdsMain[i].Decimal =int.Parse((string)drwField["Decimal"]);
						gdsMain[i].Default = drwField["DefaultValue"].ToString();
						gdsMain[i].Restriction =(Restriction)int.Parse((string)drwField["Restriction"]);
						string strAutoValue = drwField["RestrictionExplain"].ToString();
						
						if (strAutoValue != "")
							gdsMain[i].AutoValue = strAutoValue;

						string strCondition = drwField["Condition"].ToString();
						// A Condition starting "1," sets the column's Condition and one starting
						// "2," its Switch, each without the prefix; PropertySet "1" hides the
						// column and "2" makes it read-only.
						if (strCondition.StartsWith("1,"))
						{
							gdsMain[i].Condition = strCondition.Substring(2);
						}
						else if (strCondition.StartsWith("2,"))
							gdsMain[i].Switch = strCondition.Substring(2);

						gdsMain[i].ReadOnly = ((string)drwField["PropertySet"] == "2");
					}
					else
					{
						// Columns without metadata: PER_KEY copies are hidden, the counter gets a
						// caption, and ID_NUM follows m_HiddenId.
						if (gdsMain[i].ColumnName.StartsWith(Common.PER_KEY))
							gdsMain[i].Hidden = true;
						if (gdsMain[i].ColumnName == Common.COUNTER)
							gdsMain[i].Caption = "序号";
						if (gdsMain[i].ColumnName == "ID_NUM")
                            gdsMain[i].Hidden = m_HiddenId;
					}					
				
					
					// The property flag string overrides gs_property's hidden setting.
					if ( hstPropertyFlag.ContainsKey(gdsMain[i].Table + gdsMain[i].ColumnName) )
						gdsMain[i].Hidden = ((string) hstPropertyFlag[gdsMain[i].Table+gdsMain[i].ColumnName] == "1");
					
					if (strInheritFieldAssociate != null && strInheritFieldAssociate.IndexOf(gdsMain[i].ColumnName) > -1 )
						gdsMain[i].RefFlag = gdsMain[i].ColumnName;

					// Columns from other tables are read-only; those with a table name also lose
					// default and auto value and are marked inherited.
					if (gdsMain[i].Table != strMainObject)
					{
						gdsMain[i].ReadOnly = true;
						if (gdsMain[i].Table!="")
						{
							gdsMain[i].Default = "";
							gdsMain[i].AutoValue = "";
							gdsMain[i].Inherit = true;
						}
					} 
					if (hstIdenticalColumn != null)
                    {
                        string strFullName = gdsMain[i].Table + gdsMain[i].ColumnName;
                        if (hstIdenticalColumn.ContainsKey(strFullName))
							gdsMain[i].Identical = gdsMain[(string)hstIdenticalColumn[strFullName]].ListIndex;
					}
					// User-group rights are applied last and can only hide or lock a column
					// further.
					SetFieldRightbyUserGroup(gdsMain[i]);
				}			

				// Associate fields form a chain: for {A, B, C}, A depends on B and B on C, B
				// relies on A and C on B, and all three are inherited.
				if (strAssociateFields != null)
				{
					for (int i = 1; i < strAssociateFields.Length; i++)
						gdsMain[strMainObject + strAssociateFields[i-1]].Dependent = strAssociateFields[i];
					for (int i = 0; i < strAssociateFields.Length - 1; i++)
						gdsMain[strMainObject + strAssociateFields[i+1]].RelyOn = strAssociateFields[i];
					for (int i = 0; i < strAssociateFields.Length; i++)
						gdsMain[strMainObject + strAssociateFields[i]].Inherit = true;
				}

				string strDependent = "";

				// Each main-object column gets as dependents the fields whose RestrictionExplain
				// mentions its name, found with a LIKE match and appended to any chain dependent.
				for (int i = 0, j = gdsMain.gsCount; i < j; i++)
				{
					strDependent="";
					if (gdsMain[i].Table == strMainObject)
					{
                        string strFilter = "infoid = '" + strMainObject + "' and restrictionexplain like '%"+ gdsMain[i].ColumnName + "%'";
                        drwData = InfoField.Select(strFilter, null, DataViewRowState.CurrentRows);
                        for (intColumn = 0; intColumn < drwData.Length; intColumn ++ )
							strDependent = GSC.JoinString(strDependent, drwData[intColumn]["infofield"].ToString(), ",");
						}

					gdsMain[i].Dependent=GSC.JoinString(gdsMain[i].Dependent,strDependent,",");
				}

				// When both ZA0101 and ZA9999 exist, ZA9999 becomes a dependent of ZA0101 and gets
				// a fixed auto value.
				if (gdsMain.Contains(strMainObject+"ZA0101") && gdsMain.Contains(strMainObject+"ZA9999"))
				{
					gdsMain[strMainObject+"ZA0101"].Dependent="ZA9999";
					gdsMain[strMainObject+"ZA9999"].AutoValue="ZMFZYCXM";
				}

				// Object types order by the ID column, whose OrderBase is set to
				// Common.MIDDLEVALUE.
				switch (dstMain)
				{
					case DataSourceType.GSObject :
					case DataSourceType.GSObjectWithParent :
                        gdsMain[strMainObject + strMainObject + "ID"].OrderBase = Common.MIDDLEVALUE;
                        break;
				} 


                if (gdsMain.Contains("ZA0101"))
					gdcName = gdsMain["ZA0101"];	
		
				return intErr;
			}
			catch
			{
				return -1;
			}
		}

        /// <summary>
        /// 将用户组对指定信息集的字段权限信息写入到内存
        /// </summary>
        private void ReadUserGroupFieldRight()
        {
            // 按用户组读取用户操作权限
            try
            {
                // Maps field name (XE0502) to right code (XE0503) for this set, module and user.
                // Errors are swallowed, leaving the list empty or partly filled, e.g. when a
                // duplicate field name makes Add throw.
                mUserGroupFieldRight = new SortedList();
                string strSql = "select XE0501,XE0502,XE0503 from XE05 a,XE01 b,XF01 c where a.za0100=b.za0100 and b.za0100=c.xf0101  and a.xe0501='" + SqlText(strMainObject) + "' and a.xe0504='" + SqlText(strModuleCode) + "' and c.za0101='" + SqlText(strUser) + "'";
                DataTable dbtTemp = dexMain.ResultDataTable(strSql);
                for (int i = 0; i < dbtTemp.Rows.Count; i++)
                    mUserGroupFieldRight.Add(dbtTemp.Rows[i]["XE0502"].ToString(), dbtTemp.Rows[i]["XE0503"].ToString());

            }
            catch
            {
            }
        }

        /// <summary>
        /// 通过mUserGroupFieldRight对每个字段的权限进行处理
        /// </summary>
        /// <param name="gsColumn"></param>
        private void SetFieldRightbyUserGroup(GSDataColumn gsColumn)
        {
            // Right "1" hides a column and right "2" makes an editable column read-only; hidden
            // columns are left alone, and any exception, such as a null rights list, is ignored.
            try
            {
                if (gsColumn.Hidden == true)
                    return;
                if (gsColumn.ReadOnly == true)
                {
                    if (mUserGroupFieldRight.ContainsKey(gsColumn.ColumnName))
                    {
                        string strRight = mUserGroupFieldRight[gsColumn.ColumnName].ToString();
                        if (strRight == "1")
                            gsColumn.Hidden = true;
                    }

                }
                else
                {
                    if (mUserGroupFieldRight.ContainsKey(gsColumn.ColumnName))
                    {
                        string strRight = mUserGroupFieldRight[gsColumn.ColumnName].ToString();
                        if (strRight == "1")
                            gsColumn.Hidden = true;
                        else if (strRight == "2")
                            gsColumn.ReadOnly = true;

                    }

                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// 获取表间继承关系，第一个为从表，第二个为主表
        /// </summary>
        private void InitInheritInfo()
        {
            // Takes the first gs_objectassociate row of type 0 for this set: column 0 is the
            // inherit table and column 1 the inherited field list; with no row the index throws
            // and both become empty.
            try
            {
                DataTable dtbInheritInfo = dexMain.ResultDataTable("select infoidb,propertyset from gs_objectassociate where infoida = '" + SqlText(strMainObject) + "' and associatetype = 0");
                strInheritField = dtbInheritInfo.Rows[0][1].ToString();
                strInheritTable = dtbInheritInfo.Rows[0][0].ToString();
            }
            catch
            {
                strInheritField = "";
                strInheritTable = "";
            }
        }

        private int SaveModifyData() => SaveModifiedData("1");

        /// <summary>
        /// Writes each pending edit as one batched, parameterized statement and returns the sum of
        /// the error numbers. Entries are visited from the end so removing a saved entry does not
        /// shift unvisited ones; failed entries stay for a later Save.
        /// </summary>
        private int SaveModifiedData(string strZC9993Modify)
        {
            bool blnModifySortKey = false;
            // On layer 2 sets the ZC9993 current-record marker is recomputed after ID changes;
            // other layers get ZC9993 stamped with strZC9993Modify on every saved row.
            bool blnRootObject = GetMainObjectLayer() == 2;
            int intErr = 0;
            int intErrCount = 0;
            string strObjectField = "";
            DataRow drwModify;
            string strKeyData;
            int intColumn;

            for (int i = solModifedData.Count - 1; i >= 0; i--)
            {
                intErr = 0;
                string strUpdate = "";
                string strBlob = "";
                string strColumnName = "";   //列名称

                string strColumns = "";


                strKeyData = solModifedData.GetKey(i).ToString();

                // A row both edited and deleted is not updated; its edit entries are dropped and
                // the delete step handles it.
                if (ContainsDeleted((int)solModifedRows[strKeyData]))	//判断修改的数据是否为被删除的数据
                {
                    solModifedData.Remove(strKeyData);
                    hstModifedData.Remove(strKeyData);
                    solModifedRows.Remove(strKeyData);
                    continue;
                }

                drwModify = (DataRow)solModifedData.GetByIndex(i);
                strObjectField = RowWhereString(drwModify);
                SortedList solRow = (SortedList)hstModifedData[strKeyData];
                ArrayList ImageValues = new ArrayList();
                // Values bind as @p0, @p1 and so on in ImageValues order: changing C3 to "X" and
                // C5 to null gives "C5 = null" and "C3 = @p0" with one parameter "X". Columns
                // starting with InnerPer are skipped, and null needs no parameter.
                for (int j = solRow.Count - 1; j >= 0; j--)
                {
                    intColumn = (int)solRow.GetKey(j);
                    strColumnName = gdsMain[intColumn].ColumnName;
                    strColumns = GSC.JoinString(strColumns, gdsMain[intColumn].ColumnName, ",");
                    if (strColumnName == (strMainObject + "ID"))
                        blnModifySortKey = true;
                    if (strColumnName.StartsWith(InnerPer))
                    {
                        continue;
                    }
                    else if (solRow[intColumn] == null || (solRow[intColumn].GetType() == typeof(System.DBNull)))
                        strUpdate = GSC.JoinString(strUpdate, strColumnName + " = null", ",");
                    else
                    {
                        // The type is looked up by main object plus column name; blob and image
                        // columns are written through textptr and updatetext against the view
                        // source name rather than a plain set.
                        switch (gdsMain[strMainObject + strColumnName].DataType)
                        {
                            //规则需要跟数据处理类的规则一致
                            case PropDataType.Blob:
                            case PropDataType.Image:
                                strBlob = "update " + strMainObject + " set " + strColumnName + " = null where " + strObjectField + ";";
                                strBlob += "declare @image" + strColumnName + " binary(16) select @image" + strColumnName + " = textptr(" + strColumnName + ") from " + strMainObject + " where " + strObjectField + ";";
                                strBlob += "updatetext " + strMainObject + "." + strColumnName + " @image" + strColumnName + " null null @p" + ImageValues.Count + ";";
                                strBlob = strBlob.Replace(strMainObject, strViewSource);
                                ImageValues.Add(solRow[intColumn]);
                                break;
                            default:
                                strUpdate = GSC.JoinString(strUpdate, strColumnName + " = @p" + ImageValues.Count, ",");
                                ImageValues.Add(solRow[intColumn]);
                                break;
                        }
                    }
                }

                if (strUpdate != "")
                    strUpdate = "update " + strMainObject + " set " + strUpdate + " where " + strObjectField + ";";
                strUpdate += strBlob;
                if (blnModifySortKey)
                {
                    if (blnRootObject)
                        strUpdate += UpdataCurrentRecordset(drwModify);
                }
                if (!blnRootObject)
                    strUpdate += "update " + strMainObject + " set ZC9993='" + strZC9993Modify + "' where " + strObjectField + ";";

                if (strUpdate == "")
                {
                    continue;
                }
                intErr = dexMain.ExecuteSql(strUpdate, ImageValues.ToArray());

                // On success history rows are written if enabled, an alert is queued with the
                // first key value and the changed column names, and the entry leaves all three
                // pools.
                if (intErr == 0)
                {
                    if (m_SaveModifyRecord)
                        SaveModefyDataforHistory(drwModify, solRow);
                    SetEditAlert(GetRowsKeys(drwModify)[0], strMainObject, strColumns, EditType.Modify);

                    solModifedData.Remove(strKeyData);
                    hstModifedData.Remove(strKeyData);
                    solModifedRows.Remove(strKeyData);
                }
                else
                {
                    SetErrMessage(intErr);
                    intErrCount += intErr;
                }
            }
            return intErrCount;
        }
		
        private int SaveNewData() => SaveNewData("1");

        /// <summary>
        /// Inserts each pending new row and returns the summed error numbers, or -1 after an
        /// exception. Rows are visited from the end, and index i is matched with the i-th smallest
        /// tracked row number.
        /// </summary>
        private int SaveNewData(string strZC9993New)
        {
            try
            {
                DataRow[] drwNewdata = GetNewRows();

                if (drwNewdata.Length == 0)
                    return 0;

                int intErr = 0;
                int intErrCount = 0;
                int intID;
                int intIndex = 0;
                string strUpdate = "", strFields = "", strAddData = "", strBlob = "", strColumnName = "";

                string strPrimaryKeyString = String.Join(",", strPrimaryKey);
                bool blnRootObject = GetMainObjectLayer() == 2;

                //Image类型的数据行号
                int imageKey = 0;

                SortedList solAddRows = GetSortedNewAddRows();

                for (int i = drwNewdata.Length - 1; i >= 0; i--)
                {
                    DataRow drwNew = drwNewdata[i];
                    // The ZC9993 value is set even on rows skipped as deleted just below.
                    if (!blnRootObject)
                        drwNew["ZC9993"] = strZC9993New;
                    if (ContainsDeleted((int)solAddRows.GetKey(i)))
                    {
                        continue;
                    }

                    strUpdate = "";
                    strFields = "";
                    strBlob = "";
                    strAddData = "";
                    strColumnName = "";
                    object imageValue = null;

                    ArrayList sqlValues = new ArrayList();

                    // For object types the ID column decides the position: UpdataIDSting shifts
                    // rows in the same key scope up 100, and the new row takes -ID when negative
                    // or ID + 100 otherwise. ID 300 shifts rows above 300 and gives the new row
                    // 400; ID -300 shifts rows from 300 and gives it 300.
                    if (dstMain == DataSourceType.GSObject || dstMain == DataSourceType.GSObjectWithParent)
                    {
                        intIndex = gdsMain[strMainObject + strMainObject + "ID"].ListIndex - 1;
                        intID = ObjectToInt(drwNew[intIndex], 0);
                        strUpdate = UpdataIDSting(intID, drwNew);
                        //如果不是装载，插入新的图片则不修改OrderBase了。			
                        if (!m_LoadImage)
                            imageKey = (int)drwNew[intIndex];
                        if (intID < 0)
                            drwNew[intIndex] = (-intID);
                        else
                            drwNew[intIndex] = intID + 100;
                    }

                    string strConditions = RowWhereString(drwNew);
                    // Only main-object columns with a value are inserted; PER_KEY copies, other
                    // tables' columns, ID_NUM and nulls are left out.
                    for (int k = gdsMain.gsCount - 1; k >= 0; k--)
                    {
                        strColumnName = gdsMain[k].ColumnName;
                        if (strColumnName.StartsWith(Common.PER_KEY) || gdsMain[k].Table != strMainObject || strColumnName.StartsWith("ID_NUM")) //相关字段对应列的名称new[index]
                            continue;
                        if (strColumnName.IndexOf("ZA9998") >= 0)
                        {
                            if (m_LoadImage)
                            {
                                if (drwNew[k] == null)
                                    continue;
                                else if (drwNew[k] == DBNull.Value)
                                    continue;
                            }
                            else
                            {
                                if (mNewImageValueList.ContainsKey(imageKey))
                                {
                                    imageValue = mNewImageValueList[imageKey];
                                    if (imageValue == null)
                                        continue;
                                    else if (imageValue == DBNull.Value)
                                        continue;
                                }
                                else
                                    continue;
                            }
                        }
                        else
                        {
                            if (drwNew[k] == null)
                                continue;
                            else if (drwNew[k] == DBNull.Value)
                                continue;
                        }


                        switch (gdsMain[k].DataType)
                        {
                            case PropDataType.Blob:
                            case PropDataType.Image:
                                strBlob = "update " + strMainObject + " set " + strColumnName + " = null where " + strConditions + ";";
                                strBlob += "declare @image" + strColumnName + " binary(16) select @image" + strColumnName + " = textptr(" + strColumnName + ") from " + strMainObject + " where " + strConditions + ";";
                                strBlob += "updatetext " + strMainObject + "." + strColumnName + " @image" + strColumnName + " null null @p" + sqlValues.Count + ";";
                                strBlob = strBlob.Replace(strMainObject, strViewSource);
                                if (strColumnName.IndexOf("ZA9998") >= 0)
                                {
                                    if (m_LoadImage)
                                        sqlValues.Add(drwNew[k]);
                                    else
                                        sqlValues.Add(imageValue);
                                }
                                else
                                    sqlValues.Add(drwNew[k]);
                                break;
                            default:
                                // Columns with Restriction.自动写入 are left out of the insert list.
                                if (gdsMain[k].Restriction != Restriction.自动写入)
                                {
                                    strAddData = GSC.JoinString(strAddData, "@p" + sqlValues.Count, ",");
                                    strFields = GSC.JoinString(strFields, strColumnName, ",");
                                    sqlValues.Add(drwNew[k]);
                                }
                                break;
                        }

                    }
                    // When inserting through a view source, the main object's ID column is renamed
                    // to the 01 set's ID, e.g. XY05ID to XY01ID for main object XY05.
                    if (strViewSource != strMainObject)
                        strFields = strFields.Replace(strMainObject + "ID", strMainObject.Substring(0, 2) + "01ID");
                    strUpdate = strUpdate + "insert into " + strViewSource + "(" + strFields + ") values(" + strAddData + ");";
                    strUpdate += strBlob;
                    if (blnRootObject)
                        strUpdate += UpdataCurrentRecordset(drwNew);

                    intErr = ExecuteCommand(strUpdate, sqlValues.ToArray());


                    if (intErr == 0)
                    {
                        // History records the ID plus 100 times the row's list index;
                        // AcceptChanges then makes the row Unchanged so later saves skip it.
                        int curId = System.Convert.ToInt32(drwNew[intIndex]) + 100 * i;
                        if (m_SaveModifyRecord)
                            SaveNewDataforHistory(drwNew, curId);
                        drwNew.AcceptChanges();

                        SetEditAlert(GetRowsNewKeys(drwNew)[0], strMainObject, "", EditType.Added);

                    }
                    else
                    {
                        SetErrMessage(intErr);
                        intErrCount += intErr;
                    }
                }
                return intErrCount;
            }
            catch (Exception e)
            {
                SetErrMessage(e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Deletes pending rows and returns the summed error numbers. solDeletedData and
        /// solDeletedRows share GUID keys and sort alike, so one index addresses both when
        /// removing.
        /// </summary>
        private int SaveDeletedData(bool blnZC9993Delete)
        {
            int intErr = 0;
            int intErrCount = 0;
            string strDelete;
            bool blnRootObject = IsRootObject();
            bool blnSortByOrderBase = GetMainObjectLayer() == 2;
            for (int i = solDeletedData.Count - 1; i >= 0; i--)
            {
                DataRow drwDelete = (DataRow)solDeletedData.GetByIndex(i);
                // Rows still in Added state were never saved, so their delete marks are dropped
                // without SQL.
                if (drwDelete.RowState == DataRowState.Added)
                {
                    solDeletedData.RemoveAt(i);
                    solDeletedRows.RemoveAt(i);
                    continue;
                }
                string strWhereCondition = RowWhereString(drwDelete);
                // Root (layer 1) sets with ZC9993 deletion only set ZC9993 to '0'; otherwise the
                // row is deleted and, on layer 2 sets, the current-record marker is recomputed.
                if (blnZC9993Delete && blnRootObject != false)
                    strDelete = "update " + strMainObject + " set ZC9993 = '0' where " + strWhereCondition;
                else
                {
                    strDelete = "delete " + strMainObject + " where " + strWhereCondition + ";";
                    if (blnSortByOrderBase)
                        strDelete = strDelete + UpdataCurrentRecordset(drwDelete);
                }
                intErr = dexMain.ExecuteSql(strDelete);
                if (intErr == 0)
                {
                    if (m_SaveModifyRecord)
                        SaveDeleteDataforHistory(drwDelete);
                    SetEditAlert(GetRowsKeys(drwDelete)[0], strMainObject, "", EditType.Deleted);
                    solDeletedData.RemoveAt(i);
                    solDeletedRows.RemoveAt(i);
                }
                else
                {
                    SetErrMessage(intErr);
                    intErrCount += intErr;
                }
            }
            return intErrCount;
        }
		
		/// <summary>
		/// Returns two statements for the row's ZA0100: clear ZC9993 on its current record, then
		/// set ZC9993 = 1 on the record with the highest ID; with IDs 100, 200 and 300 the row with
		/// 300 becomes current.
		/// </summary>
		private string UpdataCurrentRecordset(DataRow r)
		{
			string strZA0100=SqlText(r[gdsMain[strMainObject+"ZA0100"].Index]);
            string strUpdate = "update " + strMainObject + " set ZC9993 = 0 where ZA0100 = '" + strZA0100 + "' and ZC9993 = 1;";
            strUpdate = strUpdate + "update " + strMainObject + " set ZC9993 = 1 where ZA0100 = '" + strZA0100 + "' and " + strMainObject + "ID =(select max(" + strMainObject + "ID) from " + strMainObject + " where ZA0100 = '" + strZA0100 + "');";
			return strUpdate;
		}

		
		/// <summary>
		/// Writes one history row with Flag '1' and the local time as yyyy.MM.dd HH:mm:ss; any
		/// failure is ignored so the save itself is unaffected.
		/// </summary>
		private void SaveNewDataforHistory(DataRow dtrNew, int curId)
        {
            try
            {
                string strZA0100 = dtrNew[gdsMain[strMainObject + "ZA0100"].ListIndex - 1].ToString();
                string strZA0101 = GetNameForHis(dtrNew);
                string strXXID = curId.ToString();
                string strSql = "insert gs_modifyrecord(ZA0100,ZA0101,XXID,ModuleCode,InfoId,OperateUser,OperateDate,Flag,archieveflag) values('" + SqlText(strZA0100) + "','" + SqlText(strZA0101) + "'," + strXXID + ",'" + SqlText(strModuleCode) + "','" + strMainObject + "','" + SqlText(strUser) + "','" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + "','1',0)";
                dexMain.ExecuteSql(strSql);
            }
            catch
            {
            }
        }
        /// <summary>
        /// 保存删除数据更改记录
        /// </summary>
        /// <param name="dtrDelete"></param>
        private void SaveDeleteDataforHistory(DataRow dtrDelete)
        {
            // Flag '2'; sets whose third and fourth characters are 01 also record AB0110.
            try
            {
                string strZA0100 = dtrDelete[gdsMain[strMainObject + "ZA0100"].ListIndex - 1].ToString();

                string strZA0101 = GetNameForHis(dtrDelete);
                string strXXID = dtrDelete[gdsMain[strMainObject + "ID"].ListIndex - 1].ToString();
                string strAB0110 = "";
                if (strMainObject.Substring(2, 2) == "01")
                    strAB0110 = dtrDelete[gdsMain[strMainObject + "AB0110"].ListIndex - 1].ToString();
                string strSql;
                if (strMainObject.Substring(2, 2) == "01")
                    strSql = "insert gs_modifyrecord(ZA0100,ZA0101,XXID,ModuleCode,InfoId,OperateUser,OperateDate,Flag,archieveflag,AB0110) values('" + SqlText(strZA0100) + "','" + SqlText(strZA0101) + "'," + strXXID + ",'" + SqlText(strModuleCode) + "','" + strMainObject + "','" + SqlText(strUser) + "','" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + "','2',0,'" + SqlText(strAB0110) + "')";
                else
                    strSql = "insert gs_modifyrecord(ZA0100,ZA0101,XXID,ModuleCode,InfoId,OperateUser,OperateDate,Flag,archieveflag) values('" + SqlText(strZA0100) + "','" + SqlText(strZA0101) + "'," + strXXID + ",'" + SqlText(strModuleCode) + "','" + strMainObject + "','" + SqlText(strUser) + "','" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + "','2',0)";
                dexMain.ExecuteSql(strSql);
            }
            catch
            {
            }
        }
        /// <summary>
        /// 保存修改数据更改记录
        /// </summary>
        /// <param name="drwModify"></param>
        /// <param name="solRow"></param>
        private void SaveModefyDataforHistory(DataRow drwModify, SortedList solRow)
        {
            // Writes one Flag '3' history row per changed column in a single batch. The OldValue
            // columns receive the row's loaded value and the NewValue columns the pending value,
            // each with its text from GetTransData.
            try
            {
                string strModifyValue = "";
                string strZA0100 = drwModify[gdsMain[strMainObject + "ZA0100"].ListIndex - 1].ToString();
                string strZA0101 = GetNameForHis(drwModify);
                string strXXID = drwModify[gdsMain[strMainObject + "ID"].ListIndex - 1].ToString();

                for (int j = 0, k = solRow.Count; j < k; j++)
                {
                    int intColumn = (int)solRow.GetKey(j);
                    GSDataColumn gsdColumn = ListColumns[intColumn];
                    string strColumnInfoField = gsdColumn.ColumnName;
                    string strFieldDesc = gsdColumn.Caption;
                    object objNewValue = drwModify[intColumn];
                    string strColumnInNewValueCode = GetTransData(gsdColumn, objNewValue);
                    object objOldValue = solRow.GetByIndex(j);
                    string strColumnInOldValueCode = GetTransData(gsdColumn, objOldValue);
                    strModifyValue = strModifyValue + "\r\n" + "insert gs_modifyrecord(ZA0100,ZA0101,XXID,ModuleCode,InfoId,InfoField,FieldDesc,OldValueCode,OldValueDesc,NewValueCode,NewValueDesc,OperateUser,OperateDate,Flag,archieveflag) values('" + SqlText(strZA0100) + "','" + SqlText(strZA0101) + "'," + strXXID + ",'" + SqlText(strModuleCode) + "','" + strMainObject + "','" + SqlText(strColumnInfoField) + "','" + SqlText(strFieldDesc) + "','" + SqlText(objNewValue) + "','" + SqlText(strColumnInNewValueCode) + "','" + SqlText(objOldValue) + "','" + SqlText(strColumnInOldValueCode) + "','" + SqlText(strUser) + "','" + DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss") + "','3',0)";
                }
                dexMain.ExecuteSql(strModifyValue);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns a value into readable text for history: dictionary codes through GetCode,
        /// BothCodeAndDefDictString through the ZA0101 of the referenced table, binary types and
        /// null as empty text, anything else via ToString.
        /// </summary>
        private string GetTransData(GSDataColumn gdcModify, object objData)
        {
            if (objData == null || objData == DBNull.Value)
                return "";
            string strReturnData;
            switch (gdcModify.DataType)
            {
                case PropDataType.Dictionary:
                case PropDataType.OrgDict:
                case PropDataType.UpdownDictString:
                    strReturnData = objData.ToString();
                    strReturnData = GetCode(gdcModify.DictRef, strReturnData);
                    break;
                case PropDataType.Date:
                    strReturnData = objData.ToString();
                    break;
                case PropDataType.DateTime:
                    strReturnData = objData.ToString();
                    break;
                case PropDataType.Boolean:
                    strReturnData = objData.ToString();
                    break;
                case PropDataType.Blob:
                    strReturnData = "";
                    break;
                case PropDataType.BothCodeAndDefDictString:
                    strReturnData = "";
                    strReturnData = objData.ToString();
                    string strSql = "select ZA0101 from  " + gdcModify.DictRef.Split('.')[0] + " where ZA0100='" + SqlText(strReturnData) + "'";
                    DataTable dbtTemp = dexMain.ResultDataTable(strSql);
                    if (dbtTemp.Rows.Count > 0)
                        strReturnData = dbtTemp.Rows[0]["ZA0101"].ToString();
                    break;
                case PropDataType.Image:
                    strReturnData = "";
                    break;
                case PropDataType.Attachment:
                    strReturnData = "";
                    break;
                case PropDataType.Multimedia:
                    strReturnData = "";
                    break;
                case PropDataType.Int:
                    strReturnData = objData.ToString();
                    break;
                default:
                    strReturnData = objData.ToString();
                    break;
            }
            return strReturnData;
        }

        /// <summary>
        /// Returns the description cached in CodeDict, or the code itself when unknown; a DictRef
        /// missing from CodeDict throws, which the history writers catch.
        /// </summary>
        private string GetCode(string strCodeId, string strValue)
        {
            SortedList solTemp = (SortedList)Codes[strCodeId];
            if (solTemp[strValue] == null)
                return strValue;
            else
                return solTemp[strValue].ToString();
        }

        /// <summary>
        /// 判断信息集是否为根对象
        /// </summary>
        /// <returns></returns>
        private bool IsRootObject()=> IsRootObject(strMainObject);

        /// <summary>
        /// Reads the layer from the database on each call; layer "1" means root, and a missing row
        /// gives false.
        /// </summary>
        private bool IsRootObject(string strInfoId)
        {
            int intErr = 0;
            bool blnIsRootObject = false;

            object objLayer = dexMain.GetSingleValue("select layer from gs_structure where infoid = '" + SqlText(strInfoId) + "'", ref intErr);

            if (objLayer != null)
                blnIsRootObject = (objLayer.ToString() == "1");
            return blnIsRootObject;
        }
        /// <summary>
        /// 获取范围主键（注意主键从1开始）
        /// </summary>
        /// <param name="drwData"></param>
        /// <returns></returns>
        private string RowScopeWhereString(DataRow drwData)
		{
			// Matches every key column except the last, so for keys {K1, ID} it covers all rows
			// sharing K1; UpdataIDSting renumbers within that scope. Int values go unquoted,
			// others quoted through SqlText.
			string strWhere = "";
			object objKey = null;
			for (int i = 0;i<strPrimaryKey.Length-1; i++)
			{
				objKey = drwData[gdsMain[strMainObject + strPrimaryKey[i]].ListIndex - 1];
				if (objKey is int)
					strWhere = GSC.JoinString(strWhere, strMainObject + "." + strPrimaryKey[i] + " = " + objKey.ToString(), " and ");
				else
					strWhere = GSC.JoinString(strWhere, strMainObject + "." + strPrimaryKey[i] + " = '" + SqlText(objKey) + "'", " and ");
			}
			return strWhere;
		}

		private string RowScopeWhereString(string[] strKeys)
		{
			// Same scope from key strings, all quoted.
			string strWhere = "";
			for (int i = 0; i < strPrimaryKey.Length - 1; i++)
				strWhere = GSC.JoinString(strWhere, strMainObject + "." + strPrimaryKey[i] + " = '" + SqlText(strKeys[i]) + "'", " and ");
			return strWhere;
		}

		private string RowWhereString(DataRow drwData)
		{
			// Matches all key columns, e.g. "XY05.K1 = 'A01' and XY05.ID = 3" when ID holds an
			// int; a key not found with the main object prefix is looked up by its bare name.
			string strWhere = null;
			object objKey = null;
			GSDataColumn gsColumn = null;
			for (int i = 0; i<strPrimaryKey.Length; i++)
			{
				gsColumn = gdsMain[strMainObject + strPrimaryKey[i]];
				if (gsColumn == null)
					gsColumn = gdsMain[strPrimaryKey[i]];
				objKey = drwData[gsColumn.ListIndex-1];
				if (objKey is int)
					strWhere = GSC.JoinString(strWhere, strMainObject + "." + strPrimaryKey[i] + " = " + objKey.ToString(), " and ");
				else
					strWhere = GSC.JoinString(strWhere, strMainObject + "." + strPrimaryKey[i] + " = '" + SqlText(objKey) + "'", " and ");
			}
			return strWhere;
		}

		private string RowWhereString(string[] strKeys)
		{
			string strWhere = "";
			for (int i = 0; i < strPrimaryKey.Length; i++)
				strWhere = GSC.JoinString(strWhere, strMainObject + "." + strPrimaryKey[i] + " = '" + SqlText(strKeys[i]) + "'", " and ");
			return strWhere;
		}
		
		private int ExecuteCommand(string strSQL) => ExecuteCommand(strSQL, null);
		
		/// <summary>
		/// Returns DataExchange's error number and copies its message into GSC.gsSysErrMessage on
		/// failure.
		/// </summary>
		private int ExecuteCommand(string strSQL, object[] objData)
		{
			int intErr = 0;
			if (objData == null)
				intErr = dexMain.ExecuteSql(strSQL);
			else
				intErr = dexMain.ExecuteSql(strSQL, objData);							

			if (intErr != 0)
				GSC.gsSysErrMessage = dexMain.ErrorMessage;
			return intErr;
		}

		/// <summary>
		/// Only positive error numbers copy the message; the table is returned as DataExchange
		/// gives it.
		/// </summary>
		private DataTable ReturnDataTable(string strSQL, out int intErr)
		{
			intErr = 0;
			DataTable dtbReturn = dexMain.ResultDataTable(strSQL, ref intErr);

			if (intErr > 0)
				GSC.gsSysErrMessage = dexMain.ErrorMessage;
			return dtbReturn;
		}

		/// <summary>
		/// Convert.ToInt32 gives 0 for null but throws for DBNull or non-numeric text, which return
		/// intDefault instead.
		/// </summary>
		private int ObjectToInt(object objInteger, int intDefault)
		{
			try { return Convert.ToInt32(objInteger); }
			catch { return intDefault; }
		}		

		/// <summary>
		/// 转换SQL字符串常量中的单引号
		/// </summary>
		/// <param name="objValue"></param>
		/// <returns></returns>
		private static string SqlText(object objValue)
		{
			// Doubles single quotes for use inside a quoted SQL literal: it's becomes it''s; null
			// becomes empty text.
			if (objValue == null)
				return "";
			return objValue.ToString().Replace("'", "''");
		}

		/// <summary>
		/// 实行“断点”
		/// </summary>
		/// <param name="intKeysIndex"></param>
		/// <param name="intCurrent"></param>
		/// <returns></returns>
		private int EndAt(int[] intKeysIndex, int intCurrent)
		{
			// Returns the smallest entry greater than the current one unless the current entry is
			// -1; when none is found, the current entry plus a fixed offset for slots 0 to 4, or
			// -1 beyond them. For {10, 30, -1}: slot 0 gives 30, slot 1 gives 35.
			int intEnd = int.MaxValue;
			for (int i = 0; i < intKeysIndex.Length; i++)
				if (intKeysIndex[intCurrent] < intKeysIndex[i] && intKeysIndex[i] < intEnd && intKeysIndex[intCurrent] != -1)
					intEnd = intKeysIndex[i];
			if (intEnd == int.MaxValue)
				switch (intCurrent)
				{
					case 0 :
						return intKeysIndex[intCurrent] + 4;
					case 1 :
						return intKeysIndex[intCurrent] + 5;
					case 2 :
						return intKeysIndex[intCurrent] + 6;
					case 3 :
						return intKeysIndex[intCurrent] + 8;
					case 4 :
						return intKeysIndex[intCurrent] + 8;
					default :
						return -1;
				}
			return intEnd;
		}
		/// <summary>
		/// 拖动的处理
		/// </summary>
		/// <param name="intID"></param>
		/// <param name="dtrNew"></param>
		/// <returns></returns>
        private string UpdataIDSting(int intID, DataRow dtrNew)
        {
            // Builds the statement that makes room at ID intID within the row's key scope. A
            // negative ID shifts rows at or above its magnitude and, for 01 sets with an AB0110
            // column, only rows with the same AB0110, or the same AB0111 when AB0110 is empty; a
            // positive ID shifts rows strictly above it.
            string strUpdate;
            string strMainSortKey = strMainObject + "ID";
            string strConditions = RowScopeWhereString(dtrNew);
            string strCondition = "";

            if (gdsMain.Contains("AB0110") && strMainObject.Substring(2, 2) == "01")
            {
                string strab0111 = SqlText(dtrNew["AB0111"]);
                string strab0110 = SqlText(dtrNew["AB0110"]);

                if (strab0110 == "")
                    strCondition = "AB0111='" + strab0111 + "'";
                else
                    strCondition = "AB0110='" + strab0110 + "'";

            }
            else
                strCondition = "1=1";

            if (intID < 0)
            {
                intID *= -1;//转换成正数

                strConditions = GSC.JoinString(strConditions, strMainSortKey + " >= " + intID, " and ");
                strUpdate = "update " + strMainObject + " set " + strMainSortKey + " = " + strMainSortKey + " + 100 where " + strConditions + " and " + strCondition + ";";
            }
            else
            {
                strConditions = GSC.JoinString(strConditions, strMainSortKey + " > " + intID, " and ");
                strUpdate = "update " + strMainObject + " set " + strMainSortKey + " = " + strMainSortKey + " + 100 where " + strConditions + ";";
                intID += 100;
            }
            return strUpdate;
        }
        /// <summary>
        /// 获取根对象
        /// </summary>
        /// <returns></returns>
        private int GetMainObject()
		{
			// Finds the main object's structure row in the cached InfoTable; when missing it
			// clears drwObject, sets a message and returns a fixed error code.
			DataRow[] drwObjectInfo = InfoTable.Select("infoid = '" + strMainObject + "'", null, DataViewRowState.CurrentRows);
			if (drwObjectInfo.Length == 0)
			{
				GSC.gsSysErrMessage = "数据库中没有信息集“" + strMainObject + "”";
				drwObject = null;
				return 77977825;			//id not correct
			}
			else
			{
				drwObject = drwObjectInfo[0];
				return 0;
			}
		}
        /// <summary>
        /// 判断该对象的类型：  主集、附集、从集等
        /// </summary>
        /// <returns></returns>
        private int GetMainObjectLayer()
		{
			// -1 before a structure row is found; otherwise the Layer value, where 2 makes the
			// save and drag code append UpdataCurrentRecordset.
			if (drwObject == null)
				return -1;
			return Convert.ToInt32(drwObject["Layer"]);
		}
		
		/// <summary>
		/// Creates the alerter on first use with the connection info, then queues the change; Save
		/// sends the queued alerts, and errors go to GSC.gsErrorMessage.
		/// </summary>
		private void SetEditAlert(string strKey, string strInfoId, string strInfoField, EditType editType)
		{
		
			try
			{
				if (EditAlerter == null)
					EditAlerter = new EditAlert.EditAlert(strConnInfo, "");					
                EditAlerter.gsAddAlert(strKey, strInfoId, strInfoField, editType);
            }
			catch (Exception e)
			{
				SetErrMessage(e.Message);
			}
		}
		
		private void SetErrMessage(string errMsg) => GSC.gsErrorMessage += "\n" + errMsg;
		
		/// <summary>
		/// Maps common SQL Server error numbers to messages: 515 null in a not-null column, 547
		/// constraint conflict, 8152 truncated data, 2601 duplicate in a unique index; others
		/// append DataExchange's message with SqlDateTime replaced.
		/// </summary>
		private void SetErrMessage(int intErr)
		{
			switch (intErr)
			{
                case 515 : 
					GSC.gsErrorMessage += "\n主键列必须输入数据！";
					break;
                case 547 : 
					GSC.gsErrorMessage += "\n主集中没有对应的数据！";
					break;
                case 8152: 
					GSC.gsErrorMessage += "\n您输入的数据已经超长！";
					break;
				case 2601 : 
					GSC.gsErrorMessage += "\n您不能在唯一信息项中输入重复的数据（包括空值）！";
					break;
                default : 
					GSC.gsErrorMessage = GSC.gsErrorMessage + "\n" + dexMain.ErrorMessage;
					GSC.gsErrorMessage = GSC.gsErrorMessage.Replace("SqlDateTime ", "日期型信息项");
					break;
			}
		}
		
		/// <summary>
		/// Fetches a code missing from a cached list and adds it, so later rows with the same code
		/// hit the cache: a DictRef "table.field" reads that field by ZA0100, otherwise gs_dictitem
		/// is queried. Failures are ignored.
		/// </summary>
		private void AddOtherCode(SortedList solCode, object objTemp, string DictRef)
        {
            try
            {
                if (DictRef.IndexOf(".") > 0)
                {
                    string strTemp = DictRef;
                    string strTable = strTemp.Split('.')[0];
                    string strSelect = strTemp.Split('.')[1];
                    DataTable dbt = dexMain.ResultDataTable("select ZA0100," + strSelect + " from " + strTable + " where ZA0100='" + SqlText(objTemp) + "'");
                    if (dbt.Rows.Count > 0)
                        solCode.Add(dbt.Rows[0]["ZA0100"].ToString(), dbt.Rows[0][strSelect].ToString());
                }
                else
                {
                    DataTable dbt = dexMain.ResultDataTable("select DictValue,Description from gs_dictitem where DictValue='" + SqlText(objTemp) + "' and DictId='" + SqlText(DictRef) + "'");
                    if (dbt.Rows.Count > 0)
                        solCode.Add(dbt.Rows[0]["DictValue"].ToString(), dbt.Rows[0]["Description"].ToString());
                }
            }
            catch
            {
            }
        }
		
		
		/// <summary>
		/// Returns the ZA0101 of the record named in the given record's ZA9996, or empty text on no
		/// match or error.
		/// </summary>
		private string GetParentDesc(string InfoId, string CodeValue)
        {
            try
            {
                DataTable dbtData = dexMain.ResultDataTable("select ZA0100,ZA0101 from " + InfoId + " where ZA0100  in(select  ZA9996 from " + InfoId + " where ZA0100='" + SqlText(CodeValue) + "')");
                string desc = "";
                if (dbtData.Rows.Count > 0)
                    desc = dbtData.Rows[0]["ZA0101"].ToString();
                return desc;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取隶属关系
        /// </summary>
        /// <param name="InfoId"></param>
        private void GetAB01Child_ParentRelat(string InfoId)
        {
            // Fills AB01Child_Parent with ZA0100 to ZA9996 for every row of the table; a duplicate
            // ZA0100 stops filling with the list partly built.
            try
            {
                DataTable dbtName = dexMain.ResultDataTable("select ZA0100,ZA9996 from " + InfoId);
                AB01Child_Parent = new SortedList();
                for (int i = 0; i < dbtName.Rows.Count; i++)
                    AB01Child_Parent.Add(dbtName.Rows[i]["ZA0100"].ToString(), dbtName.Rows[i]["ZA9996"].ToString());
            }
            catch
            {
            }
        }
		

        /// <summary>
        /// Saves the query result under &lt;app path&gt;/XmlData as two files, name_struc.xml with
        /// the schema and name_data.xml with rows only, so ReadXml must load both. Errors are
        /// ignored.
        /// </summary>
        private void WriteXml(string ObjectName, string Filter)
        {
            try
            {
                string strSql = "select * from " + ObjectName + " where " + Filter;
                DataTable dataInfo = dexMain.ResultDataTable(strSql);
                dataInfo.TableName = ObjectName;
                DataSet strucInfo = new DataSet();
                strucInfo.DataSetName = "主对象 " + ObjectName;
                strucInfo.Tables.Add(dataInfo);

                string dictXmlPath = m_ApplicationPath + "/XmlData";
                if (!System.IO.Directory.Exists(dictXmlPath))
                    System.IO.Directory.CreateDirectory(dictXmlPath);

                strucInfo.WriteXmlSchema(dictXmlPath + "/" + ObjectName + "_struc.xml");
                strucInfo.WriteXml(dictXmlPath + "/" + ObjectName + "_data.xml", XmlWriteMode.IgnoreSchema);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A missing data file is first written from the full table; the result is a copy of the
        /// loaded table, or null on any error.
        /// </summary>
        private DataTable ReadXml(string ObjectName)
        {
            string xmlPath = m_ApplicationPath + "/XmlData";
            try
            {
                if (!System.IO.File.Exists(xmlPath + "/" + ObjectName + "_data.xml"))
                    WriteXml(ObjectName, "1=1");
                DataSet strucInfo = new DataSet();
                strucInfo.ReadXmlSchema(xmlPath + "/" + ObjectName + "_struc.xml");
                strucInfo.ReadXml(xmlPath + "/" + ObjectName + "_data.xml");
                DataTable dataInfo = strucInfo.Tables[0].Copy();
                return dataInfo;
            }
            catch
            {
                return null;
            }
        }


        /// <summary>
        /// Overwrites create.txt with the stamp the XML files were built from.
        /// </summary>
        private void WriteToFile(string newTime)
        {
            try
            {
                System.IO.StreamWriter sw = new System.IO.StreamWriter(m_ApplicationPath + "/XmlData/create.txt", false);
                sw.WriteLine(newTime);
                sw.Close();
            }
            catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        /// <summary>
        /// Compares the DictModifyTime value in the database with the stamp in create.txt; when
        /// they differ both dictionary tables are exported again and the database value becomes the
        /// new stamp. A missing file counts as an empty stamp.
        /// </summary>
        private void ReCreateXml()
        {
            string oldTime = "";
            string newTime = "";
            DataTable dbtTime = dexMain.ResultDataTable("select paramvalue  from gs_areaparameter where paramname='DictModifyTime'");
            if (dbtTime.Rows.Count > 0)
                oldTime = dbtTime.Rows[0][0].ToString();
            if (System.IO.File.Exists(m_ApplicationPath + "/XmlData/create.txt"))
            {
                System.IO.StreamReader file = System.IO.File.OpenText(m_ApplicationPath + "/XmlData/create.txt");
                newTime = file.ReadLine();
                file.Close();
            }
            if (newTime != oldTime)
            {
                WriteXml("gs_dict", "1=1");
                WriteXml("gs_dictitem", "1=1");
                WriteToFile(oldTime);
            }
        }
        /// <summary>
        /// startRow counts inserted rows, so those before it are subtracted first. With page size
        /// 200, startRow 450, two inserted rows before it and rows 1: (448 + 1) / 200 + 1 = 3. A
        /// different page is loaded, made current, and its inserted rows are put back.
        /// </summary>
        private void GetCurrentPage(int startRow, int rows)
        {
            int pageFirstRow = 0;
            int addRows = GetAddRows(startRow);
            pageFirstRow = startRow - addRows;
            int page = (pageFirstRow + rows) / m_PageSize + 1;
            if (page != m_CurrentPage)
            {
                DataTable dt = null;
                GetPageData(page, "", out dt);
                m_CurrentPage = page;
                AddNewRows(page);
            }
        }
       
        /// <summary>
        /// Puts tracked inserted rows that fall in the page window back into the newly loaded page
        /// as copies, at their number minus the page's first row; for a row flagged 1 the row after
        /// the copy is removed, and numbers past the end are appended.
        /// </summary>
        private void AddNewRows(int page)
        {            
            if (msolAddRows == null || msolAddRows.Count <= 0)
                return;
            int iFirstRow = GetRowByPageNo(page);
            SortedList solAddRow = GetAddRowNo(iFirstRow);
            if (solAddRow == null || solAddRow.Count <= 0)
                return;
            for (int i = 0; i < solAddRow.Count; i++)
            {
                int iOldIndex = (int)solAddRow.GetKey(i);
                int iIndex = iOldIndex - iFirstRow;
                string strKey = solAddRow.GetByIndex(i).ToString();
                int iPos = msolAddData.IndexOfKey(strKey);
                int iInexistentRow = (int)msolAddInexistentRow.GetByIndex(iPos);
                DataRow drwData = (DataRow)msolAddData.GetByIndex(iPos);
                DataRow drwNewData = dtbSchema.NewRow();
                drwNewData.ItemArray = drwData.ItemArray;
                if (iIndex <= dtbSchema.Rows.Count)
                {
                    dtbSchema.Rows.InsertAt(drwNewData, iIndex);
                    if (iInexistentRow != 0)
                        dtbSchema.Rows.RemoveAt(iIndex + iInexistentRow);
                }
                else
                    dtbSchema.Rows.Add(drwNewData.ItemArray);
            }
        }
        /// <summary>
        /// 计算数据集合中实际返回的数据位置
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        private int GetRowByPageNo(int page)
        {
            // Row number of a page's first row: 1 for page 1, otherwise page size times (page - 1)
            // minus m_PageNum, plus inserted rows before it; page size 200, page 3, m_PageNum 30
            // and no inserts give 370.
            int iFirstRow = 1;
            if (page != 1)
            {
                iFirstRow = m_PageSize * (page - 1) - m_PageNum;
                int iTemp = GetAddRows(iFirstRow);
                iFirstRow = iFirstRow + iTemp;
            }
            return iFirstRow;
        }

        /// <summary>
        /// Collects inserted rows numbered from intRow to the page window end, as row number to
        /// GUID; the window is computed as in RemoveNewRow.
        /// </summary>
        private SortedList GetAddRowNo(int intRow)
        {
            int iLastRow = m_CurrentPage == 1 ? m_PageSize + m_PageNum - 1 : intRow + m_PageSize + m_PageNum + m_PageNum;
            int iRow = 0;
            SortedList Temp = new SortedList();
            for (int i = 0; i < msolAddRows.Count; i++)
            {
                iRow = int.Parse(msolAddRows.GetByIndex(i).ToString());
                if (iRow >= intRow && iRow <= iLastRow)
                    Temp.Add(msolAddRows.GetByIndex(i), msolAddRows.GetKey(i));
            }
            return Temp;
        }

        /// <summary>
        /// Adds intVal to every tracked inserted, modified and deleted row number at or after
        /// intRow, so numbers follow an insert (+1) or removal (-1): rows 4 and 9 with intRow 5 and
        /// +1 become 4 and 10.
        /// </summary>
        private void UpdateAddRows(int intRow, int intVal)
        {
            if (msolAddRows != null)
                for (int i = 0; i < msolAddRows.Count; i++)
                {
                    int iRow = int.Parse(msolAddRows.GetByIndex(i).ToString());
                    if (iRow >= intRow)
                        msolAddRows.SetByIndex(i, iRow + intVal);
                }
            if (solModifedRows != null)
                for (int i = 0; i < solModifedRows.Count; i++)
                {
                    int iRow = (int)solModifedRows.GetByIndex(i);
                    if (iRow >= intRow)
                        solModifedRows.SetByIndex(i, iRow + intVal);
                }
            if (solDeletedRows != null)
                for (int i = 0; i < solDeletedRows.Count; i++)
                {
                    int iRow = (int)solDeletedRows.GetByIndex(i);
                    if (iRow >= intRow)
                        solDeletedRows.SetByIndex(i, iRow + intVal);
                }
        }

        /// <summary>
        /// Counts inserted rows numbered below intRow; rows 3, 8 and 12 give 2 for intRow 10.
        /// </summary>
        private int GetAddRows(int intRow)
        {
            int iNewAddCount = 0;
            if (msolAddRows == null)
                return 0;
            else
            {
                for (int i = 0; i < msolAddRows.Count; i++)
                {
                    int iRow = int.Parse(msolAddRows.GetByIndex(i).ToString());
                    if (iRow < intRow)
                        iNewAddCount++;
                }
                return iNewAddCount;
            }
        }

        /// <summary>
        /// Converts a list row number to a 1-based page position, unchanged on page 1; with the
        /// page starting at 370, row 375 gives 6.
        /// </summary>
        private int GetCurrentPageRow(int startRow)
        {
            int iRow = 0;
            if (m_CurrentPage == 1)
                return startRow;
            else
            {
                int iFirstRow = GetRowByPageNo(m_CurrentPage);
                iRow = startRow - iFirstRow + 1;
                return iRow;
            }
        }

        /// <summary>
        /// Stores the row against the inserted entry numbered intRow; when no entry has that
        /// number, SetByIndex receives -1 and throws.
        /// </summary>
        private void SetAddRows(int intRow,DataRow drNew)
        {
            int iIndex = msolAddRows.IndexOfValue(intRow);
            msolAddData.SetByIndex(iIndex,drNew);
        }

        /// <summary>
        /// Inverts msolAddRows into row number to GUID sorted by number, which callers index by
        /// position; two inserted rows with the same number make Add throw.
        /// </summary>
        private SortedList GetSortedNewAddRows()
        {
            SortedList Temp = new SortedList();
            for (int i = 0; i < msolAddRows.Count; i++)
                Temp.Add(msolAddRows.GetByIndex(i), msolAddRows.GetKey(i));
            return Temp;
        }

        /// <summary>
        /// 执行存储过程并返回结果表
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="intErr"></param>
        /// <returns></returns>
        public DataTable GetDataTableFromProcedure(ref SqlCommand cmd, out int intErr)
		{
            // Connection info order is server, database, user, password. Runs cmd as a stored
            // procedure on a new connection; SQL errors return null with the SQL Server error
            // number, other errors null with a fixed code. Output parameters are readable after it
            // returns.
            string strConnect = "server=" + strConnInfo[0] + ";User ID=" + strConnInfo[2] + ";database=" + strConnInfo[1] + ";password=" + strConnInfo[3];

            SqlConnection SQLConnection = new SqlConnection(strConnect);
			cmd.Connection = SQLConnection; 
			cmd.CommandType = CommandType.StoredProcedure ;
			SQLConnection.Open();


			DataTable dtbReturn = new DataTable();
			SqlDataAdapter dba = new SqlDataAdapter(cmd);
			try
			{
				dba.Fill(dtbReturn);
				SQLConnection.Close() ;
				intErr=0;
				return dtbReturn;
			}
			catch(SqlException SQLex)
			{
				SQLConnection.Close() ;
				SetErrMessage(SQLex.Message);
				intErr =  SQLex.Number;
				return null;
			}
			catch(Exception	ex)
			{
				SQLConnection.Close() ;
				SetErrMessage(ex.Message);
				intErr = 77977825;       
				return null;
			}
			finally
			{
				SQLConnection.Close() ;				
			}			
		}

        #endregion

        #region 私有属性
        /// <summary>
        /// 存储主集
        /// </summary>
        private int intRowCount = 0;
        private int m_PageNum = 30;
        private int m_CurrentPage = 1;            //当前页码
        private bool m_HiddenId = false;
        /// <summary>
        /// 存储分页信息               
        /// </summary>
        private bool m_EnablePaging = false;      //记录集是否超过1万条，如果超过则是分页显示
        /// <summary>
        /// m_EnablePage is the request set through gsEnablePaging; m_EnablePaging is what
        /// OpenDataSource derives from the row count and what gsEnablePaging reads back, so setting
        /// true can still read false.
        /// </summary>
        private bool m_EnablePage = false;        //是否启用分页查询
        private int m_PageSize = 200;             //一页显示的记录数
       
		private bool blnOriginalCode = false;
		private string strZC9993Modify = "1";
		private string strZC9993New = "1";

        /// <summary>
        /// Image values for new rows when images are not loaded, keyed by the row number ModifyData
        /// also writes into the row's ID column.
        /// </summary>
        private SortedList mNewImageValueList = new SortedList();
        private SortedList mNewImageRowList = new SortedList();

		/// <summary>
		/// Total rows for the source: loaded rows, the p_show count when paging, or the count(*)
		/// result under a top limit.
		/// </summary>
		private int intActualRowCount = 0; 				//实际记录数
		private bool m_SaveModifyRecord = true;					//是否要将数据修改记录保存到数据库中
		private bool m_UseXmlData = false;						//是否使用共享Xml格式数据作为输入数据源
		/// <summary>
		/// When false, ZA9998 is selected as null and new-row images are held in
		/// mNewImageValueList.
		/// </summary>
		private bool m_LoadImage = true;								//是否装载图片

        private string m_ApplicationPath;                       //程序路径

        #endregion
	}
}
