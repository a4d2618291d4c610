/*
 * Reads and writes seven HR_BPM_ tables that each hold rows keyed by a task code, with a
 * soft-delete flag IsDel where 0 marks a live row. Each table has three methods. A getter appends
 * a caller-supplied WHERE fragment. An upsert looks for a live row with the entity's TaskCode,
 * then builds either an UPDATE or an INSERT by walking the entity's public properties with
 * reflection. A status setter writes TaskStatus under a guard. In the upserts, property names are
 * mapped to column names by a per-table switch, string values pass through SafeSql before being
 * concatenated into the statement, and the finished SQL is logged through SystemEHRLog.addByBPM
 * before COSystemLib.DataSource.Execute runs it. CheckUserRunBPM reads four of the tables together
 * to list one user's tasks whose TaskStatus is -1 or 1.
 */
using System;
using System.Data;
using System.Collections;
using System.Reflection;
using HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo;
using HumanResourceLib.HumanInfo.BPM.Entity;

namespace HumanResourceLib.HumanInfo.BPM.DAL
{
	/// <summary>
	/// The class has no fields, so every method works only from its arguments and the database, and
	/// an instance carries nothing from one call to the next.
	/// </summary>
	public class BPMUserInfo
	{
		#region 新建员工
		/// <summary>
		/// 获取新建员工信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserAdd(string con)
		{
			DataTable ds = new DataTable();
			// Rows whose IsDel is not 0 are filtered out. The caller's fragment is appended right
			// after the trailing space, so it must begin with a connector such as And. Example:
			// con = "And TaskCode='T1'" gives Select * From HR_BPM_UserAdd(nolock) Where IsDel=0
			// And TaskCode='T1'. The nolock hint lets the read run without waiting on locks held
			// by other sessions.
			string sql = "Select * From HR_BPM_UserAdd(nolock) Where IsDel=0 ";

			// A null con also passes this test, but adding null to a string adds nothing, so null
			// and "" both return every live row.
			if (con != "")
			{
				sql += con;
			}
			// Query fills the DataTable created above, and that same instance is returned to the
			// caller.
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}
		/// <summary>
		///  添加员工入职信息
		/// </summary>
		/// <param name="UserID">操作人ID</param>
		/// <param name="JoinE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserAdd(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo.BPMUserJoinE JoinE)
		{
			// The upsert is keyed on TaskCode among live rows: one or more matches send control to
			// the UPDATE branch, none to the INSERT branch. The nolock read can count a row
			// another session has not yet committed. A null TaskCode stays null through SafeSql
			// and concatenates as nothing, so it is looked up as TaskCode = ''.
			string sql = "Select 1 From HR_BPM_UserAdd(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(JoinE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				// The UPDATE is built as a chain of col='value', pairs. The comma after the last
				// pair is absorbed because the UpdateUserID assignment is always appended after
				// them, even when no property contributes a pair.
				sql = "Update HR_BPM_UserAdd Set ";

				System.Type type = JoinE.GetType();
				// Type.GetProperties returns public properties in no guaranteed order. That order
				// only changes the order of the SET pairs, not the row that results.
				PropertyInfo[] pList = type.GetProperties();

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					// UserHashtable is left out of this loop with an empty branch. Its entries are
					// turned into separate columns after the loop.
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(JoinE, null);
						// Only properties with non-empty text are written, so a property left null
						// keeps the column's current value. Value-type properties are never null,
						// so an int holding 0 still writes '0'.
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // The switch maps entity property names onto this table's column
                            // names. Example: PostID = 12 becomes Post='12'. A continue inside a
                            // case leaves the switch and advances the foreach, so each name listed
                            // in those cases is never written.
                            switch (pName)
                            {
                                case "JoinDate":
                                    pName = "ForceDate";
                                    break;
                                case "PostID":
                                    pName = "Post";
                                    break;
                                case "BusinessID":
                                    pName = "Business";
                                    break;
                                case "GradeLevelID":
                                    pName = "GradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "SalaryLevel";
                                    break;
                                // ActionCode is among the skipped names, so an update never
                                // touches TaskStatus. Only the insert branch or
                                // UpdateBPMUserAddActionCode sets it.
                                case "JoinType":
                                case "UserStatus":
                                case "IsVerify":
                                case "ActionCode":
                                    continue;

                            }
                            // Every value is written quoted, numbers included, and the database
                            // must convert the text to the column type. Example: a value of it's
                            // reaches the statement as 'it''s'. The obj == null alternative is
                            // never taken here, because the check above already excluded null.
                            sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
						
						}
					}
				}
				// Hashtable entries become extra SET pairs. The key is used as the column name
				// exactly as given, and only the value passes through SafeSql.
				if (JoinE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in JoinE.UserHashtable)
					{
						string key = o.Key.ToString();
						// Key and value are both turned into text before the check below. An entry
						// whose key text or value text is empty is dropped.
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							sql += " " + key + "='" + SafeSql(val) + "',";
						}
					}
				}

				// UserID is appended unquoted as a number. DateTime.Now is turned into text in the
				// current culture's default format, which the database must be able to read as a
				// date.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				// The WHERE repeats the live-row and TaskCode filter of the existence check, so
				// every live row sharing that TaskCode is updated together.
				sql += " Where IsDel=0 And TaskCode='" + SafeSql(JoinE.TaskCode) + "'";
				
				// The statement is logged before it runs, so the log holds it whatever Execute
				// later returns. The logged id is the entity's UserID when it is positive,
				// otherwise JobSeekerID. Example: UserID 0 and JobSeekerID 55 log "55".
				new SystemEHRLog().addByBPM(sql, "10087001", (JoinE.UserID > 0 ? JoinE.UserID : JoinE.JobSeekerID).ToString(), "Sql", "");
				// The ReturnCode from Execute is handed back unchanged. No other outcome of the
				// write is reported.
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// The column list and the value list are built in the same loop, so the n-th
				// column always pairs with the n-th value whatever order the properties come in.
				sql = "Insert Into HR_BPM_UserAdd (";
				System.Type type = JoinE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(JoinE, null);
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // Unlike the update path, ActionCode is kept here and stored as
                            // TaskStatus, so a new row starts with the caller's action code.
                            // CreateUserID and CreateTime are skipped because the method appends
                            // its own values for them below.
                            switch (pName)
                            {
                                case "ActionCode":
                                    pName = "TaskStatus";
                                    break;
                                case "JoinDate":
                                    pName = "ForceDate";
                                    break;
                                case "PostID":
                                    pName = "Post";
                                    break;
                                case "BusinessID":
                                    pName = "Business";
                                    break;
                                case "GradeLevelID":
                                    pName = "GradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "SalaryLevel";
                                    break;
                                case "JoinType":
                                case "UserStatus":
                                case "IsVerify":
                                case "CreateUserID":
                                case "CreateTime":
                                    continue;
                            }
							// Both lists end each item with a comma, and the fixed
							// CreateUserID,CreateTime tail closes them.
							field += pName + ",";
							value += "'" + SafeSql(obj.ToString()) + "',";
						}
					}
				}
				// Each hashtable entry adds its key to the column list and its value to the value
				// list in the same step, which keeps the two lists paired.
				if (JoinE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in JoinE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							field += key.ToString() + ",";
							value += "'" + SafeSql(val.ToString()) + "',";
						}
					}
				}

				// Example: if only TaskCode = "T1" and PostID = 5 carry text and UserID is 7, the
				// statement becomes Insert Into HR_BPM_UserAdd
				// (TaskCode,Post,CreateUserID,CreateTime) Values('T1','5',7,'<current time
				// text>').
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// The log call uses the same code and the same UserID-or-JobSeekerID choice as the
				// update branch.
				new SystemEHRLog().addByBPM(sql, "10087001", (JoinE.UserID > 0 ? JoinE.UserID : JoinE.JobSeekerID).ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}


		/// <summary>
		/// 更新员工新建入职状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserAddActionCode(string TaskCode, int ActionCode)
		{
			// Sets TaskStatus on every live row with the given TaskCode. The WHERE below holds
			// back one particular change.
			string sql = "update HR_BPM_UserAdd Set ";
			// ActionCode is written as a quoted literal into TaskStatus, while the guard below
			// compares it as a bare number.
			sql += " TaskStatus = '" + ActionCode + "' ";
			// The NOT EXISTS guard blocks only one case: setting ActionCode 0 while a row with
			// this TaskCode has TaskStatus -1. The subquery does not filter on IsDel, so a deleted
			// row at -1 also counts. Example: ActionCode 0 with such a row gives a match, and
			// nothing is updated. With ActionCode 2, 0 = 2 is false, the subquery is empty and the
			// update runs.
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_UserAdd(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// The ReturnCode from Execute is discarded, so the caller cannot tell how many rows
			// changed, or whether any did.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 同意办理入职
		/// <summary>
		/// 获取员工办理入职信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserJoin(string con)
		{
			DataTable ds = new DataTable();
			// Reads HR_BPM_UserJoin in the same way GetBPMUserAdd reads its table, so con must
			// again start with a connector such as And, and null acts like "".
			string sql = "Select * From HR_BPM_UserJoin(nolock) Where IsDel=0 ";

			if (con != "")
			{
				sql += con;
			}
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}
		/// <summary>
		///  添加员工入职信息
		/// </summary>
		/// <param name="UserID">操作人ID</param>
		/// <param name="JoinE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserJoin(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo.BPMUserJoinE JoinE)
		{
			// Same TaskCode-keyed upsert as AddBPMUserAdd, but against HR_BPM_UserJoin. Both
			// methods take a BPMUserJoinE and log under the same code, so one entity can feed
			// either table.
			string sql = "Select 1 From HR_BPM_UserJoin(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(JoinE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				sql = "Update HR_BPM_UserJoin Set ";

				// Reflection reads every public property of the runtime type. A subclass passed in
				// would add its extra properties as columns too.
				System.Type type = JoinE.GetType();
				PropertyInfo[] pList = type.GetProperties();

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(JoinE, null);
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // The column renames match AddBPMUserAdd. This update's skip list also
                            // holds CreateUserID, so the creator stored at insert time is left as
                            // it was.
                            switch (pName)
                            {
                                case "JoinDate":
                                    pName = "ForceDate";
                                    break;
                                case "PostID":
                                    pName = "Post";
                                    break;
                                case "BusinessID":
                                    pName = "Business";
                                    break;
                                case "GradeLevelID":
                                    pName = "GradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "SalaryLevel";
                                    break;
                                case "JoinType":
                                case "UserStatus":
                                case "IsVerify":
                                case "CreateUserID":
                                case "ActionCode":
                                    continue;

                            }
							// Each surviving property adds one quoted col='value', pair, with the
							// comma closed later by the UpdateUserID assignment.
							sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
						
						}
					}
				}
				// Hashtable entries are appended as extra SET pairs, keys as given and values
				// escaped, after every reflected property.
				if (JoinE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in JoinE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							sql += " " + key + "='" + SafeSql(val) + "',";
						}
					}
				}

				// The updater's id and the current time are stamped on every update, even when no
				// property or hashtable entry contributed a pair.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				sql += " Where IsDel=0 And TaskCode='" + SafeSql(JoinE.TaskCode) + "'";
				
				// The SQL is logged before it runs, with UserID when positive and otherwise
				// JobSeekerID as the record id.
				new SystemEHRLog().addByBPM(sql, "10087001", (JoinE.UserID > 0 ? JoinE.UserID : JoinE.JobSeekerID).ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// When no live row has this TaskCode, a new row is inserted with the same
				// reflection walk.
				sql = "Insert Into HR_BPM_UserJoin (";
				System.Type type = JoinE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(JoinE, null);
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // ActionCode becomes the initial TaskStatus. The creator columns are
                            // skipped here because the method writes them from its own UserID and
                            // clock.
                            switch (pName)
                            {
                                case "ActionCode":
                                    pName = "TaskStatus";
                                    break;
                                case "JoinDate":
                                    pName = "ForceDate";
                                    break;
                                case "PostID":
                                    pName = "Post";
                                    break;
                                case "BusinessID":
                                    pName = "Business";
                                    break;
                                case "GradeLevelID":
                                    pName = "GradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "SalaryLevel";
                                    break;
                                case "JoinType":
                                case "UserStatus":
                                case "IsVerify":
                                case "CreateUserID":
                                case "CreateTime":
                                    continue;
                            }
							// The column and its value are added in the same step, so the two
							// lists stay the same length.
							field += pName + ",";
							value += "'" + SafeSql(obj.ToString()) + "',";
						}
					}
				}
				if (JoinE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in JoinE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							field += key.ToString() + ",";
							value += "'" + SafeSql(val.ToString()) + "',";
						}
					}
				}

				// The column list is closed with CreateUserID,CreateTime, and the value list with
				// UserID unquoted and the current time quoted.
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// Logged before Execute with the UserID-or-JobSeekerID id, matching the update
				// branch.
				new SystemEHRLog().addByBPM(sql, "10087001", (JoinE.UserID > 0 ? JoinE.UserID : JoinE.JobSeekerID).ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}


		/// <summary>
		/// 更新员工办理入职状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserJoinActionCode(string TaskCode, int ActionCode)
		{
			// Same guarded status write as UpdateBPMUserAddActionCode, on HR_BPM_UserJoin:
			// ActionCode 0 is refused while any row with this TaskCode has TaskStatus -1.
			string sql = "update HR_BPM_UserJoin Set ";
			sql += " TaskStatus = '" + ActionCode + "' ";
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_UserJoin(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// Execute's ReturnCode is not returned, so a blocked or missing row gives no signal.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 同意转正
		/// <summary>
		/// 获取转正信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserZhuanZheng(string con)
		{
			DataTable ds = new DataTable();
			// Reads live rows from HR_BPM_UserZhuanZheng, and the caller's fragment must start
			// with a connector such as And.
			string sql = "Select * From HR_BPM_UserZhuanZheng(nolock) Where IsDel=0 ";

			if (con != "")
			{
				sql += con;
			}
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}

		/// <summary>
		/// 添加转正信息
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="ZhuanZhengE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserZhuanZheng(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo.BPMUserZhuanZhengE ZhuanZhengE)
		{
			// Upsert keyed on ZhuanZhengE.TaskCode among live rows of HR_BPM_UserZhuanZheng. A
			// match updates that row, otherwise a new row is inserted.
			string sql = "Select 1 From HR_BPM_UserZhuanZheng(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(ZhuanZhengE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				sql = "Update HR_BPM_UserZhuanZheng Set ";

				System.Type type = ZhuanZhengE.GetType();
				// The public properties of the BPMUserZhuanZhengE instance drive the SET list,
				// except UserHashtable, which is handled after the loop.
				PropertyInfo[] pList = type.GetProperties();

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(ZhuanZhengE, null);
						// Null properties and properties whose text is empty are left out, so they
						// keep their stored values.
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // Department, post, business, grade and salary ids and names are
                            // written into the New-prefixed columns, and BeginWorkDate into
                            // ForceDate. Example: DepartmentID 3 becomes NewDep='3', and
                            // DepartmentName Sales becomes NewDepName='Sales'. Names not listed
                            // keep their own name as the column.
                            switch (pName)
                            {
                                case "BeginWorkDate":
                                    pName = "ForceDate";
                                    break;
                                case "DepartmentID":
                                    pName = "NewDep";
                                    break;
                                case "PostID":
                                    pName = "NewPost";
                                    break;
                                case "BusinessID":
                                    pName = "NewBusiness";
                                    break;
                                case "GradeLevelID":
                                    pName = "NewGradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "NewSalaryLevel";
                                    break;
                                case "DepartmentName":
                                    pName = "NewDepName";
                                    break;
                                case "PostName":
                                    pName = "NewPostName";
                                    break;
                                case "BusinessName":
                                    pName = "NewBusinessName";
                                    break;
                                case "GradeLevelName":
                                    pName = "NewGradeLevelName";
                                    break;
                                case "SalaryLevelName":
                                    pName = "NewSalaryLevelName";
                                    break;
                                // IsVerify and ActionCode are dropped from the update, so
                                // TaskStatus is not changed here.
                                case "IsVerify":
                                case "ActionCode":
                                    continue;
                            }
                            sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
						
						}
					}
				}
				// Hashtable entries add further SET pairs, with the key as the column name and the
				// value escaped.
				if (ZhuanZhengE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in ZhuanZhengE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							sql += " " + key + "='" + SafeSql(val) + "',";
						}
					}
				}

				// The UpdateUserID and UpdateTime pair ends the SET list and absorbs the last
				// trailing comma.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				sql += " Where IsDel=0 And TaskCode='" + SafeSql(ZhuanZhengE.TaskCode) + "'";
				
				// The logged id is ZhuanZhengE.UserID as it stands, with no JobSeekerID fallback.
				// The log code differs from the one the UserAdd and UserJoin upserts use.
				new SystemEHRLog().addByBPM(sql, "10087002", ZhuanZhengE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// Insert path for a TaskCode with no live row. The column and value lists grow
				// together in one loop.
				sql = "Insert Into HR_BPM_UserZhuanZheng (";
				System.Type type = ZhuanZhengE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else										
					{
						object obj = p.GetValue(ZhuanZhengE, null);
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // The same renames as the update branch, plus ActionCode stored as
                            // TaskStatus. CreateUserID, CreateTime and IsVerify are skipped.
                            switch (pName)
                            {
                                case "ActionCode":
                                    pName = "TaskStatus";
                                    break;
                                case "BeginWorkDate":
                                    pName = "ForceDate";
                                    break;
                                case "DepartmentID":
                                    pName = "NewDep";
                                    break;
                                case "PostID":
                                    pName = "NewPost";
                                    break;
                                case "BusinessID":
                                    pName = "NewBusiness";
                                    break;
                                case "GradeLevelID":
                                    pName = "NewGradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "NewSalaryLevel";
                                    break;
                                case "DepartmentName":
                                    pName = "NewDepName";
                                    break;
                                case "PostName":
                                    pName = "NewPostName";
                                    break;
                                case "BusinessName":
                                    pName = "NewBusinessName";
                                    break;
                                case "GradeLevelName":
                                    pName = "NewGradeLevelName";
                                    break;
                                case "SalaryLevelName":
                                    pName = "NewSalaryLevelName";
                                    break;
                                case "CreateUserID":
                                case "CreateTime":
                                case "IsVerify":
                                    continue;
                            }
							field += pName + ",";
							value += "'" + SafeSql(obj.ToString()) + "',";
						}
					}
				}
				// Hashtable keys and values are appended in step, so the column and value lists
				// stay aligned.
				if (ZhuanZhengE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in ZhuanZhengE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							field += key.ToString() + ",";
							value += "'" + SafeSql(val.ToString()) + "',";
						}
					}
				}

				// CreateUserID and CreateTime close both lists with the caller's UserID and the
				// current time.
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// Logged before Execute, under the same code and id as the update branch.
				new SystemEHRLog().addByBPM(sql, "10087002", ZhuanZhengE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}


		/// <summary>
		/// 更新办理转正状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserZhuanZhengActionCode(string TaskCode, int ActionCode)
		{
			// Guarded status write on HR_BPM_UserZhuanZheng. Setting 0 is refused while any row
			// with this TaskCode has TaskStatus -1.
			string sql = "update HR_BPM_UserZhuanZheng Set ";
			sql += " TaskStatus = '" + ActionCode + "' ";
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_UserZhuanZheng(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// The outcome of Execute is dropped.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 同意调动
		/// <summary>
		/// 获取调动信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserTransfer(string con)
		{
			DataTable ds = new DataTable();
			// Reads live rows from HR_BPM_UserTransfer. The appended fragment must begin with a
			// connector such as And.
			string sql = "Select * From HR_BPM_UserTransfer(nolock) Where IsDel=0 ";

			if (con != "")
			{
				sql += con;
			}
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}

		/// <summary>
		/// 添加调动信息
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="TransferE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserTransfer(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo.BPMUserTransferE TransferE)
		{
			// Upsert keyed on TransferE.TaskCode among live rows of HR_BPM_UserTransfer.
			string sql = "Select 1 From HR_BPM_UserTransfer(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(TransferE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				sql = "Update HR_BPM_UserTransfer Set ";

				System.Type type = TransferE.GetType();
				// The public properties of the BPMUserTransferE instance drive the SET list, with
				// UserHashtable handled separately after the loop.
				PropertyInfo[] pList = type.GetProperties();

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(TransferE, null);
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // Most fields go to New-prefixed columns and keep their ID or Name
                            // suffix. GradeLevelID instead becomes NewGradeLevel, ChangeDate
                            // becomes ForceDate, and ChangeReason is stored in Remark. Example:
                            // PostID 8 becomes NewPostID='8'.
                            switch (pName)
                            {
                                case "ChangeDate":
                                    pName = "ForceDate";
                                    break;
                                case "DepartmentID":
                                    pName = "NewDepartmentID";
                                    break;
                                case "PostID":
                                    pName = "NewPostID";
                                    break;
                                case "BusinessID":
                                    pName = "NewBusinessID";
                                    break;
                                case "BusinessLevelID":
                                    pName = "NewBusinessLevelID";
                                    break;
                                case "GradeLevelID":
                                    pName = "NewGradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "NewSalaryLevelID";
                                    break;
                                case "DepartmentName":
                                    pName = "NewDepartmentName";
                                    break;
                                case "PostName":
                                    pName = "NewPostName";
                                    break;
                                case "BusinessName":
                                    pName = "NewBusinessName";
                                    break;
                                case "BusinessLevelName":
                                    pName = "NewBusinessLevelName";
                                    break;
                                case "GradeLevelName":
                                    pName = "NewGradeLevelName";
                                    break;
                                case "SalaryLevelName":
                                    pName = "NewSalaryLevelName";
                                    break;
                                case "ChangeReason":
                                    pName = "Remark";
                                    break;
                                // IsVerify and ActionCode are skipped, so TaskStatus is left to
                                // the insert and the status setter.
                                case "IsVerify":
                                case "ActionCode":
                                    continue;
                            }
                            sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
						
						}
					}
				}
				// Extra columns come from the hashtable, keyed by entry name. Entries whose key
				// text or value text is empty are dropped.
				if (TransferE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in TransferE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							sql += " " + key + "='" + SafeSql(val) + "',";
						}
					}
				}

				// Stamps the updater and the time. This pair also ends the SET list without a
				// trailing comma.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				sql += " Where IsDel=0 And TaskCode='" + SafeSql(TransferE.TaskCode) + "'";
				
				// Logged before Execute with TransferE.UserID as the record id.
				new SystemEHRLog().addByBPM(sql, "10087003", TransferE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// Insert path. The renames below must match the update branch so that both paths
				// write the same columns.
				sql = "Insert Into HR_BPM_UserTransfer (";
				System.Type type = TransferE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					if (pName == "UserHashtable")
					{
					}
					else
					{
						object obj = p.GetValue(TransferE, null);
						if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
						{
							//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
							if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
							{
								continue;
							}
                            // ActionCode becomes the new row's TaskStatus, and the creator fields
                            // are skipped because the method appends them itself.
                            switch (pName)
                            {
                                case "ActionCode":
                                    pName = "TaskStatus";
                                    break;
                                case "ChangeDate":
                                    pName = "ForceDate";
                                    break;
                                case "DepartmentID":
                                    pName = "NewDepartmentID";
                                    break;
                                case "PostID":
                                    pName = "NewPostID";
                                    break;
                                case "BusinessID":
                                    pName = "NewBusinessID";
                                    break;
                                case "BusinessLevelID":
                                    pName = "NewBusinessLevelID";
                                    break;
                                case "GradeLevelID":
                                    pName = "NewGradeLevel";
                                    break;
                                case "SalaryLevelID":
                                    pName = "NewSalaryLevelID";
                                    break;
                                case "DepartmentName":
                                    pName = "NewDepartmentName";
                                    break;
                                case "PostName":
                                    pName = "NewPostName";
                                    break;
                                case "BusinessName":
                                    pName = "NewBusinessName";
                                    break;
                                case "BusinessLevelName":
                                    pName = "NewBusinessLevelName";
                                    break;
                                case "GradeLevelName":
                                    pName = "NewGradeLevelName";
                                    break;
                                case "SalaryLevelName":
                                    pName = "NewSalaryLevelName";
                                    break;
                                case "ChangeReason":
                                    pName = "Remark";
                                    break;
                                case "CreateUserID":
                                case "CreateTime":
                                case "IsVerify":
                                    continue;
                            }
							field += pName + ",";
							value += "'" + SafeSql(obj.ToString()) + "',";
						}
					}
				}
				// Each hashtable entry adds one column and one escaped value.
				if (TransferE.UserHashtable != null)
				{
					foreach (DictionaryEntry o in TransferE.UserHashtable)
					{
						string key = o.Key.ToString();
						string val = o.Value.ToString();
						if (string.IsNullOrEmpty(key) || string.IsNullOrEmpty(val))
						{
							continue;
						}
						else
						{
							field += key.ToString() + ",";
							value += "'" + SafeSql(val.ToString()) + "',";
						}
					}
				}

				// Closes both lists with the creator id and the creation time.
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// Logged before Execute with the same code and id as the update branch.
				new SystemEHRLog().addByBPM(sql, "10087003", TransferE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}


		/// <summary>
		/// 更新办理调动状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserTransferActionCode(string TaskCode, int ActionCode)
		{
			// Guarded status write on HR_BPM_UserTransfer, with the same rule: ActionCode 0 is
			// refused while any row with this TaskCode is at -1.
			string sql = "update HR_BPM_UserTransfer Set ";
			sql += " TaskStatus = '" + ActionCode + "' ";
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_UserTransfer(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// Execute's result is not checked or returned.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 同意离职
		/// <summary>
		/// 获取离职信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserFire(string con)
		{
			DataTable ds = new DataTable();
			// Reads HR_BPM_UserResign, even though the method name says Fire. The fragment is
			// appended after IsDel=0 and must start with And or a similar connector.
			string sql = "Select * From HR_BPM_UserResign(nolock) Where IsDel=0 ";

			if (con != "")
			{
				sql += con;
			}
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}

		/// <summary>
		/// 添加离职信息
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="ResignE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserFire(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo.BPMUserResignE ResignE)
		{
			// Upsert keyed on ResignE.TaskCode among live rows of HR_BPM_UserResign.
			string sql = "Select 1 From HR_BPM_UserResign(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(ResignE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				sql = "Update HR_BPM_UserResign Set ";

				System.Type type = ResignE.GetType();
				PropertyInfo[] pList = type.GetProperties();

				// This loop has no UserHashtable branch and no hashtable step after it. Every
				// public property with text goes through the same filter and switch.
				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					object obj = p.GetValue(ResignE, null);
					if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
					{
						//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
						if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
						{
							continue;
						}

                        // DimissionReason is stored in Summary, CancleCN in isCancleWorkNo, and
                        // FireDate in ForceDate. The insurance and salary properties, IsVerify and
                        // ActionCode are never written by this update.
                        switch (pName)
                        {
                            case "DimissionReason":
                                pName = "Summary";
                                break;
                            case "CancleCN":
                                pName = "isCancleWorkNo";
                                break;
                            case "FireDate":
                                pName = "ForceDate";
                                break;
                            case "IssuranceInfo":
                            case "SalaryMoney":
                            case "LastSalaryMoney":
                            case "IsVerify":
                            case "ActionCode":
                                continue;
                        }

                        // Each kept property adds one quoted pair, and its comma is closed by the
                        // UpdateUserID pair below.
                        sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
					
					}
				}

				// The SET list always ends with the updater id and the current time.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				sql += " Where IsDel=0 And TaskCode='" + SafeSql(ResignE.TaskCode) + "'";
				
				// Logged before Execute, with ResignE.UserID as the id.
				new SystemEHRLog().addByBPM(sql, "10087004", ResignE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// Insert path for a TaskCode with no live row in HR_BPM_UserResign.
				sql = "Insert Into HR_BPM_UserResign (";
				System.Type type = ResignE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					object obj = p.GetValue(ResignE, null);
					if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
					{
						//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
						if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
						{
							continue;
						}

                        // The insert applies the same renames, stores ActionCode as TaskStatus,
                        // and skips the insurance and salary fields, IsVerify and the creator
                        // fields.
                        switch (pName)
                        {
                            case "ActionCode":
                                pName = "TaskStatus";
                                break;
                            case "DimissionReason":
                                pName = "Summary";
                                break;
                            case "CancleCN":
                                pName = "isCancleWorkNo";
                                break;
                            case "FireDate":
                                pName = "ForceDate";
                                break;
                            case "IssuranceInfo":
                            case "SalaryMoney":
                            case "LastSalaryMoney":
                            case "IsVerify":
                            case "CreateUserID":
                            case "CreateTime":
                                continue;
                        }

						field += pName + ",";
						value += "'" + SafeSql(obj.ToString()) + "',";
					}
				}

				// Both lists are closed by the creator id and the creation time that the method
				// supplies.
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// Logged before Execute, under the same code as the update branch.
				new SystemEHRLog().addByBPM(sql, "10087004", ResignE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}


		/// <summary>
		/// 更新办理离职状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserFireActionCode(string TaskCode, int ActionCode)
		{
			// Guarded status write on HR_BPM_UserResign. ActionCode 0 is refused while any row
			// with this TaskCode has TaskStatus -1.
			string sql = "update HR_BPM_UserResign Set ";
			sql += " TaskStatus = '" + ActionCode + "' ";
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_UserResign(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// No result is returned to the caller.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 签合同
		/// <summary>
		/// 获取合同信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserContract(string con)
		{
			DataTable ds = new DataTable();
			// Reads live rows of HR_BPM_LaborContract. The fragment must start with a connector
			// such as And.
			string sql = "Select * From HR_BPM_LaborContract(nolock) Where IsDel=0 ";

			if (con != "")
			{
				sql += con;
			}
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}

		/// <summary>
		/// 添加合同信息
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="ContractE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserContract(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.LaborContractE ContractE)
		{
			// Upsert keyed on ContractE.TaskCode among live rows of HR_BPM_LaborContract. The
			// entity type here comes from the Entity namespace rather than HR.HumanInfo.
			string sql = "Select 1 From HR_BPM_LaborContract(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(ContractE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				sql = "Update HR_BPM_LaborContract Set ";

				System.Type type = ContractE.GetType();
				// This loop has no UserHashtable branch. Every public property with text goes
				// through the filter and the switch.
				PropertyInfo[] pList = type.GetProperties();

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					object obj = p.GetValue(ContractE, null);
					if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
					{
						//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
						if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
						{
							continue;
						}
                        // Contract fields are written into HR_-prefixed columns. Example: SignDate
                        // becomes HR_SignDate and Number becomes HR_Number. Properties not listed,
                        // such as TaskCode, keep their own name as the column.
                        switch (pName)
                        {
                            case "ContractCode":
                                pName = "HR_ContractCode";
                                break;
                            case "Number":
                                pName = "HR_Number";
                                break;
                            case "SignDate":
                                pName = "HR_SignDate";
                                break;
                            case "BeginDate":
                                pName = "HR_BeginDate";
                                break;
                            case "EndDate":
                                pName = "HR_EndDate";
                                break;
                            case "ContractTimeType":
                                pName = "HR_ContractTimeType";
                                break;
                            case "ContractType":
                                pName = "HR_ContractType";
                                break;
                            case "ProbationDate":
                                pName = "HR_ProbationDate";
                                break;
                            case "SignStatus":
                                pName = "HR_SignStatus";
                                break;
                            // Only ActionCode is skipped in this update, so TaskStatus stays as it
                            // was.
                            case "ActionCode":
                                continue;
                        }
                        sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
					
					}
				}

				// The updater id and the time close the SET list.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				sql += " Where IsDel=0 And TaskCode='" + SafeSql(ContractE.TaskCode) + "'";
				
				// Logged before Execute with ContractE.UserID. The log code is the same one the
				// ZhuanZheng upsert passes.
				new SystemEHRLog().addByBPM(sql, "10087002", ContractE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// Insert path. The columns and values are built in one pass so they stay paired.
				sql = "Insert Into HR_BPM_LaborContract (";
				System.Type type = ContractE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					object obj = p.GetValue(ContractE, null);
					if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
					{
						//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
						if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
						{
							continue;
						}
                        // The same HR_ renames apply. ActionCode becomes TaskStatus, and the
                        // creator fields are left for the fixed tail.
                        switch (pName)
                        {
                            case "ActionCode":
                                pName = "TaskStatus";
                                break;
                            case "ContractCode":
                                pName = "HR_ContractCode";
                                break;
                            case "Number":
                                pName = "HR_Number";
                                break;
                            case "SignDate":
                                pName = "HR_SignDate";
                                break;
                            case "BeginDate":
                                pName = "HR_BeginDate";
                                break;
                            case "EndDate":
                                pName = "HR_EndDate";
                                break;
                            case "ContractTimeType":
                                pName = "HR_ContractTimeType";
                                break;
                            case "ContractType":
                                pName = "HR_ContractType";
                                break;
                            case "ProbationDate":
                                pName = "HR_ProbationDate";
                                break;
                            case "SignStatus":
                                pName = "HR_SignStatus";
                                break;
                            case "CreateUserID":
                            case "CreateTime":
                                continue;
                        }
						field += pName + ",";
						value += "'" + SafeSql(obj.ToString()) + "',";
					}
				}

				// Closes both lists with the creator id and the current time.
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// Logged before Execute, under the same code as the update branch.
				new SystemEHRLog().addByBPM(sql, "10087002", ContractE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}


		/// <summary>
		/// 更新合同办理状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserContractActionCode(string TaskCode, int ActionCode)
		{
			// Guarded status write on HR_BPM_LaborContract, following the same rule for ActionCode
			// 0 against a row at -1.
			string sql = "update HR_BPM_LaborContract Set ";
			sql += " TaskStatus = '" + ActionCode + "' ";
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_LaborContract(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// Execute's ReturnCode is discarded.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 待岗
		/// <summary>
		/// 获取待岗信息
		/// </summary>
		/// <param name="con"></param>
		/// <returns></returns>
		public DataTable GetBPMUserSideline(string con)
		{
			DataTable ds = new DataTable();
			// Reads live rows of HR_BPM_UserSideline. The caller's fragment is appended after
			// IsDel=0.
			string sql = "Select * From HR_BPM_UserSideline(nolock) Where IsDel=0 ";

			if (con != "")
			{
				sql += con;
			}
			COSystemLib.DataSource.Query(sql, null, ds);
			return ds;
		}

		/// <summary>
		/// 添加待岗信息
		/// </summary>
		/// <param name="UserID"></param>
		/// <param name="SidelineE"></param>
		/// <returns></returns>
		public COSystemLib.Base.ReturnCode AddBPMUserSideline(long UserID, HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo.BPMUserSidelineE SidelineE)
		{
			// Upsert keyed on SidelineE.TaskCode among live rows of HR_BPM_UserSideline.
			string sql = "Select 1 From HR_BPM_UserSideline(nolock) Where IsDel=0 And TaskCode = '" + SafeSql(SidelineE.TaskCode) + "'";
			DataTable dt = new DataTable();

			COSystemLib.DataSource.Query(sql, null, dt);

			//修改
			if (dt != null && dt.Rows.Count > 0)
			{
				sql = "Update HR_BPM_UserSideline Set ";

				System.Type type = SidelineE.GetType();
				// No UserHashtable handling here. Every public property with non-empty text is a
				// candidate column.
				PropertyInfo[] pList = type.GetProperties();

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					object obj = p.GetValue(SidelineE, null);
					if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
					{
						//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
						if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
						{
							continue;
						}
                        // The same id-to-column renames as the UserAdd table: PostID 4 becomes
                        // Post='4'. IsVerify and ActionCode are not written by the update.
                        switch (pName)
                        {
                            case "PostID":
                                pName = "Post";
                                break;
                            case "BusinessID":
                                pName = "Business";
                                break;
                            case "GradeLevelID":
                                pName = "GradeLevel";
                                break;
                            case "SalaryLevelID":
                                pName = "SalaryLevel";
                                break;
                            case "IsVerify":
                            case "ActionCode":
                                continue;

                        }
                        sql += pName + "='" + (obj == null ? "" : SafeSql(obj.ToString())) + "',";
					}
				}

				// The updater id and the time end the SET list.
				sql += " UpdateUserID = " + UserID + ",UpdateTime='" + DateTime.Now + "'";

				sql += " Where IsDel=0 And TaskCode='" + SafeSql(SidelineE.TaskCode) + "'";

				// Logged before Execute with SidelineE.UserID. The code is the one the UserAdd and
				// UserJoin upserts pass.
				new SystemEHRLog().addByBPM(sql, "10087001", SidelineE.UserID.ToString(), "Sql", "");


				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
			else
			{
				// Insert path for a TaskCode with no live row.
				sql = "Insert Into HR_BPM_UserSideline (";
				System.Type type = SidelineE.GetType();
				PropertyInfo[] pList = type.GetProperties();
				string field = string.Empty, value = string.Empty;

				foreach (PropertyInfo p in pList)
				{
					string pName = p.Name;
					object obj = p.GetValue(SidelineE, null);
					if (obj != null && !string.IsNullOrEmpty(obj.ToString()))
					{
						//如果前台传过来的是""，而对应属性是DateTime类型，则不加更新该字段
						if (p.PropertyType.Name == "DateTime" && COSystemLib.Base.PublicFuction.CDateToEmpty(obj.ToString()) == "")
						{
							continue;
						}
                        // ActionCode becomes the initial TaskStatus. IsVerify and the creator
                        // fields are skipped.
                        switch (pName)
                        {
                            case "ActionCode":
                                pName = "TaskStatus";
                                break;
                            case "PostID":
                                pName = "Post";
                                break;
                            case "BusinessID":
                                pName = "Business";
                                break;
                            case "GradeLevelID":
                                pName = "GradeLevel";
                                break;
                            case "SalaryLevelID":
                                pName = "SalaryLevel";
                                break;
                            case "IsVerify":
                            case "CreateUserID":
                            case "CreateTime":
                                continue;
                        }
                        field += pName + ",";
						value += "'" + SafeSql(obj.ToString()) + "',";
					}
				}
				// The creator id and the creation time close the column and value lists.
				sql += field + "CreateUserID,CreateTime)";
				sql += " Values(";
				sql += value + UserID + ",'" + DateTime.Now + "')";

				// Logged before Execute, with the same code and id as the update branch.
				new SystemEHRLog().addByBPM(sql, "10087001", SidelineE.UserID.ToString(), "Sql", "");
				COSystemLib.Base.ReturnCode rc = COSystemLib.DataSource.Execute(sql, null);
				return rc;
			}
		}
		/// <summary>
		/// 更新待岗办理状态
		/// </summary>
		/// <param name="TaskCode"></param>
		/// <param name="ActionCode"></param>
		public void UpdateBPMUserSidelineActionCode(string TaskCode, int ActionCode)
		{
			// Guarded status write on HR_BPM_UserSideline: ActionCode 0 is refused while any row
			// with this TaskCode has TaskStatus -1.
			string sql = "update HR_BPM_UserSideline Set ";
			sql += " TaskStatus = '" + ActionCode + "' ";
			sql += " Where IsDel=0 And TaskCode= '" + SafeSql(TaskCode) + "' And Not Exists (Select 1 From HR_BPM_UserSideline(nolock) Where TaskCode= '" + SafeSql(TaskCode) + "' And TaskStatus =-1 And 0 = " + ActionCode + ") ";

			// The caller gets no result from this write.
			COSystemLib.DataSource.Execute(sql, null);
		}
		#endregion
		#region 获取是否有BPM任务在办
		/// <summary>
		/// 获取员工在办的BPM任务
		/// </summary>
		/// <param name="UserID"></param>
		/// <returns></returns>
		public DataTable CheckUserRunBPM(string UserID)
		{
			// Lists one user's tasks across four tables and tags each row with TaskType: 1 for
			// UserJoin, 2 for ZhuanZheng, 3 for Transfer and 4 for Resign. Only TaskStatus -1 or 1
			// counts, and rows match whatever their IsDel value. The UserAdd, LaborContract and
			// Sideline tables are not read here. UNION drops repeated TaskCode and TaskType pairs.
			// Example: a transfer task T9 at status 1 returns the row T9, 3.
			string sql = "SELECT TaskCode, 1 TaskType FROM dbo.HR_BPM_UserJoin WHERE TaskStatus IN (-1,1) And UserID= '" + SafeSql(UserID) + "'  "
			+ "UNION SELECT TaskCode, 2 TaskType FROM dbo.HR_BPM_UserZhuanZheng WHERE TaskStatus IN (-1,1) And UserID= '" + SafeSql(UserID) + "'  "
			+ "UNION SELECT TaskCode, 3 TaskType FROM dbo.HR_BPM_UserTransfer WHERE TaskStatus IN (-1,1) And UserID= '" + SafeSql(UserID) + "'  "
			+ "UNION SELECT TaskCode, 4 TaskType FROM dbo.HR_BPM_UserResign WHERE TaskStatus IN (-1,1) And UserID= '" + SafeSql(UserID) + "' ";
			DataTable dt = new DataTable();
			// No nolock hint is used here, so this read follows the database's normal locking.
			COSystemLib.DataSource.Query(sql, null, dt);

			// An empty table means none of the four tables holds a task at -1 or 1 for this user.
			return dt;
		}
		#endregion

		/// <summary>
		/// 转义SQL字符串中的单引号
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		private static string SafeSql(string value)
		{
			// Doubles each single quote so that the value stays inside its quoted SQL literal.
			// Example: it's becomes it''s. A null input comes back as null, and null adds nothing
			// when concatenated.
			return value == null ? value : value.Replace("'", "''");
		}
	}
}
