/*
 * Writes a user's values for configurable extension columns back to the database.
 * UserInfoAutoEntity carries one value with its target table and column. updateForAuto sorts
 * entities into System_Users and HR_USERSAUTOFIELD groups, adds audit columns to the second group,
 * and calls updateSsy once for each non-empty group. updateSsy turns a group into a ParameterList
 * for that table with a UserID condition, and submit executes its update text. GetAutoTableInfo
 * separately lists the table and column pairs defined by the extension configuration.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using COSystemLib.Base;
using System.Collections;
using COSystemLib.Ado;
namespace HumanResourceLib.HumanInfo
{
    public class UserInfoAuto
    {
        public UserInfoAuto() { }
        /// <summary>
        /// Both constructors set all three strings. The default sets them to empty so the ToLower
        /// and ToUpper calls elsewhere do not meet null.
        /// </summary>
        public class UserInfoAutoEntity : NSEntityBase
        {
            private string Value1;

            public string Value { get { return Value1; } set { Value1 = value; } }
            private string ColSqlName1;

            public string ColSqlName { get { return ColSqlName1; } set { ColSqlName1 = value; } }
            private string TableSqlName2;

            public string TableSqlName { get { return TableSqlName2; } set { TableSqlName2 = value; } }

            public UserInfoAutoEntity()
            {
                this.Value = "";
                this.TableSqlName = "";
                this.ColSqlName = "";
            }

            public UserInfoAutoEntity(string Value, string TableSqlName, string ColSqlName)
            {
                this.Value = Value;
                this.TableSqlName = TableSqlName;
                this.ColSqlName = ColSqlName;
            }
        }

        /// <summary>
        /// 查询员工扩展字段字段生成信息
        /// </summary>
        /// <param name="Condition"></param>
        public DataTable GetAutoTableInfo(string Condition)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.AppendLine(" select distinct T.TableSqlName ,D.ColSqlName from System_AutoCol_ColumnDetail D ");
            strSql.AppendLine("  left join System_AutoCol_Column C on D.AutoColID=C.AutoColID and D.ColKey=C.ColKey ");
            strSql.AppendLine("  left join System_AutoCol_Table T on C.TableID=T.TableID and  C.AutoColID=T.AutoColID  ");
            strSql.AppendLine("  left join System_AutoCol A on  A.AutoColID=D.AutoColID ");
            strSql.AppendLine("   left join System_Company P on P.CompanyID=A.CompanyID  where 1=1");
            if (!string.IsNullOrEmpty(Condition))
            {
                strSql.AppendLine(Condition);
            }
            DataTable _dt = new DataTable();
            COSystemLib.DataSource.Query(strSql.ToString(), null, _dt);
            return _dt;
        }
        /// <summary>
        /// name is the table name handed to ParameterList. Columns named userid or id, in any case,
        /// are skipped so the key is never overwritten. Empty values are sent as null. Returns true
        /// only when submit reports code 100.
        /// </summary>
        public bool updateSsy(NSList<UserInfoAutoEntity> list, long UserID, string name)
        {
            ParameterList pl = new ParameterList(name);
            foreach (var item in list)
            {
                if (item.ColSqlName.ToLower().Equals("userid") || item.ColSqlName.ToLower().Equals("id"))
                    continue;
                else if (string.IsNullOrEmpty(item.Value))
                {
                    pl.addParameter("@" + item.ColSqlName, (string)null);
                }
                else
                {
                    pl.addParameter("@" + item.ColSqlName, item.Value);
                }
            }
            pl.addConditions("AND", "UserID=" + UserID);
            int code = submit(OperatorType.Update, pl);
            return (code == 100) ? true : false;
        }

        /// <summary>
        /// 执行数据字典资源
        /// </summary>
        public bool updateForAuto(NSList<UserInfoAutoEntity> list, long UserID, string funcID)
        {
            NSList<UserInfoAutoEntity> listForSystemUser = new NSList<UserInfoAutoEntity>();//系统表
            NSList<UserInfoAutoEntity> listForUserAutoField = new NSList<UserInfoAutoEntity>();//扩展字段表
            NSList<UserInfoAutoEntity> workObj = new NSList<UserInfoAutoEntity>();
            ArrayList tablelist = new ArrayList();
            try
            {
                foreach (UserInfoAutoEntity item in list)
                {
                    string oTableName = item.TableSqlName.ToUpper();
                    switch (oTableName)
                    {
                        case "SYSTEM_USERS":
                            listForSystemUser.Add(item);
                            break;
                        case "HR_USERSAUTOFIELD":
                            listForUserAutoField.Add(item);
                            break;
                    }
                }

                if (listForUserAutoField.Count > 0)
                {
                    // Audit columns are appended only when extension values exist, so a call with
                    // only System_Users values leaves HR_USERSAUTOFIELD untouched.
                    listForUserAutoField.Add(new UserInfoAutoEntity(DateTime.Now.ToString(), "HR_USERSAUTOFIELD", "UpdateDateTime"));
                    listForUserAutoField.Add(new UserInfoAutoEntity(SystemUsers.UserID.ToString(), "HR_USERSAUTOFIELD", "UpdateUserID"));
                }
                tablelist.Add(listForSystemUser);
                tablelist.Add(listForUserAutoField);
                for (int i = 0; i < tablelist.Count; i++)
                {
                    workObj = (NSList<UserInfoAutoEntity>)tablelist[i];
                    if (workObj.Count > 0)
                    {
                        // The table name passed on is the first item's TableSqlName in its
                        // original casing.
                        if (!updateSsy(workObj, UserID, workObj[0].TableSqlName))
                            return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Chooses the Insert, Update or Delete text built by the ParameterList, executes it, and
        /// then calls clare on the list. Select or any other value executes nothing and returns the
        /// Code of a fresh ReturnCode.
        /// </summary>
        protected int submit(OperatorType opType, ParameterList parameterList)
        {
            ReturnCode drc = new ReturnCode();
            switch (opType)
            {
                case OperatorType.Insert:
                    drc = COSystemLib.DataSource.Execute(parameterList.InsertText, parameterList);
                    parameterList.clare();
                    break;
                case OperatorType.Update:
                    drc = COSystemLib.DataSource.Execute(parameterList.UpdateText, parameterList);
                    parameterList.clare();
                    break;
                case OperatorType.Delete:
                    drc = COSystemLib.DataSource.Execute(parameterList.DeleteText, parameterList);
                    parameterList.clare();
                    break;
            }
            return drc.Code;
        }

        /// <summary>
        /// The enum is stored as short. Select has no branch in submit.
        /// </summary>
        public enum OperatorType : short { Select = 0, Insert = 1, Update = 2, Delete = 3 }
    }
}
