/*
 * Queues edit alerts in memory and writes them to gs_editalert on demand. gsAddAlert stamps each
 * alert with the operating user and the current time; gsUpdate inserts them in order, one
 * statement each.
 */
using System;
using System.Collections;
using PELVARO.DataAccess;

namespace PELVARO.EditAlert
{
	/// <summary>
	/// 数据修改的类型
	/// </summary>
	public enum EditType
	{
		Modify = 0,
		Added = 1,
		Deleted = 2,
	}

	/// <summary>
	/// EditAlert 数据修改提醒：保存时逐行记下修改，gsUpdate 时写入 gs_editalert 表
	/// </summary>
	public class EditAlert
	{
		#region 变量声明
		private string[] strConnInfo;												//连接数据库的信息
		private string strOperateUser;												//操作用户
		private ArrayList arlAlerts;												//尚未写入的提醒
		#endregion

		#region 构造函数
		public EditAlert(string[] strConnInfo, string strOperateUser)
		{
			this.strConnInfo = strConnInfo;
			this.strOperateUser = strOperateUser;
			arlAlerts = new ArrayList();
		}
		#endregion

		#region for Programming
		/// <summary>
		/// 记下一条提醒：记录主键、信息集、修改的信息项（逗号分隔）和修改类型
		/// </summary>
		public void gsAddAlert(string strKey, string strInfoId, string strInfoField, EditType editType)
		{
			// The time is taken when the alert is recorded, not when it is written; the edit type
			// is stored as its number, for example Deleted as 2.
			arlAlerts.Add(new object[] { strKey, strInfoId, strInfoField, (int)editType, strOperateUser, DateTime.Now });
		}

		/// <summary>
		/// 把记下的提醒写入数据库，然后清空
		/// </summary>
		public void gsUpdate()
		{
			DataExchange dexAlert = new DataExchange(strConnInfo);
			while (arlAlerts.Count > 0)
			{
				// The array's six items bind @p0 to @p5 in column order. An alert is removed only
				// after its insert succeeds. On failure the exception leaves that alert and the
				// later ones queued for another gsUpdate, while the earlier ones stay written.
				int intErr = dexAlert.ExecuteSql("insert into gs_editalert(ZA0100,InfoId,InfoField,EditType,OperateUser,OperateDate) values(@p0,@p1,@p2,@p3,@p4,@p5)", (object[])arlAlerts[0]);
				if (intErr != 0)
					throw new Exception(dexAlert.ErrorMessage);
				arlAlerts.RemoveAt(0);
			}
		}
		#endregion
	}
}
