using System;
using System.Collections;

namespace HumanResourceLib.HumanInfo.BPM.Entity.HR.HumanInfo
{
    /// <summary>
    /// 入职单
    /// </summary>
    public class BPMUserJoinE
    {

        /// <summary>
        /// These seven header properties repeat, with the same names and types, on the resignation
        /// and secondment forms, which share no base type, so a change to the header must be made
        /// in all three classes.
        /// </summary>
        public string BPMType { get; set; }
        public string BPMBusinessCode { get; set; }
        public string TaskCode { get; set; }
        public string InstanceID { get; set; }
        /// <summary>
        /// ActionCode is an int, so a form built without setting it reads 0.
        /// </summary>
        public int ActionCode { get; set; }
        public string CreateUserID { get; set; }
        /// <summary>
        /// CreateTime is a DateTime value, so an unset value reads DateTime.MinValue rather than
        /// null.
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 人才编号
        /// </summary>
        public long JobSeekerID { get; set; }
        /// <summary>
        /// 用户编号
        /// </summary>
        public long UserID { get; set; }
        /// <summary>
        /// 用户姓名
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// 入职类别(1正式、2试用、3实习、4退休返聘)
        /// </summary>
        public int JoinType { get; set; }
        /// <summary>
        /// 入职时间
        /// </summary>
        public DateTime JoinDate { get; set; }
        /// <summary>
        /// 参加工作时间
        /// </summary>
        public string beginWorkDate { get; set; }
        /// <summary>
        /// 部门编号
        /// </summary>
        public string DepartmentID { get; set; }
        /// <summary>
        /// Each name has its own setter beside its ID, and nothing in this class keeps the two in
        /// agreement, so whoever sets an ID also sets the matching name.
        /// </summary>
        public string DepartmentName { get; set; }
        /// <summary>
        /// 岗位编号
        /// </summary>
        public string PostID { get; set; }
        public string PostName { get; set; }
        /// <summary>
        /// 职务ID
        /// </summary>
        public string BusinessID { get; set; }
        public string BusinessName { get; set; }
        /// <summary>
        /// 职级ID
        /// </summary>
        public string GradeLevelID { get; set; }
        public string GradeLevelName { get; set; }
        /// <summary>
        /// 业务级别编号
        /// </summary>
        public string BusinessLevelID { get; set; }
        public string BusinessLevelName { get; set; }
        /// <summary>
        /// 岗位类型
        /// </summary>
        public string PostType { get; set; }
        public string PostTypeName { get; set; }
        /// <summary>
        /// SupervisorUserID is a string while UserID is a long, so comparing the two needs a
        /// conversion.
        /// </summary>
        public string SupervisorUserID { get; set; }
        public string SupervisorName { get; set; }
        /// <summary>
        /// FinanceCompany is a plain string with no fixed set of values in this class.
        /// </summary>
        public string FinanceCompany { get; set; }

        /// <summary>
        /// 入职职级Begin
        /// </summary>
        public string SalaryLevelID { get; set; }
        public string SalaryLevelName { get; set; }
        /// <summary>
        /// 人员金额状态
        /// </summary>
        public int UserStatus { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 是否是新加入员工
        /// </summary>
        public int IsNewAdd { get; set; }
        /// <summary>
        /// 参加本行业工作时间
        /// </summary>
        public string JoinWorkDate { get; set; }
        /// <summary>
        /// 所教学科及担任班级
        /// </summary>
        public string TeachDutyClass { get; set; }
        /// <summary>
        /// 工作类型
        /// </summary>
        public string WorkType { get; set; }

        /// <summary>
        ///身高
        /// </summary>
        public string height { get; set; }
        /// <summary>
        /// 个人人事信息
        /// 证件类型
        /// </summary>
        public string IDType { get; set; }
        /// <summary>
        /// 职称级别
        /// </summary>
        public string PostTitle { get; set; }
        /// <summary>
        /// 学历
        /// </summary>
        public string EduLevel { get; set; }
        /// <summary>
        /// 学位
        /// </summary>
        public string degree { get; set; }
        /// <summary>
        /// 所学专业
        /// </summary>
        public string Speciality { get; set; }
        /// <summary>
        /// 民族
        /// </summary>
        public string Nation { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public string Birthday { get; set; }
        /// <summary>
        /// 是否结婚
        /// </summary>
        public string Married { get; set; }
        /// <summary>
        /// 政治面貌
        /// </summary>
        public string Polity { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Sex { get; set; }
        /// <summary>
        /// 户籍性质
        /// </summary>
        public string residenceType { get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// 家庭地址
        /// </summary>
        public string homeAddress { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string mobilePhone { get; set; }
        /// <summary>
        /// 目前居住地址
        /// </summary>
        public string nowPlaceAddress { get; set; }
        /// <summary>
        /// 是否退伍军人
        /// </summary>
        public string isVeteran { get; set; }
        /// <summary>
        /// 紧急联系人
        /// </summary>
        public string urgencyContractPer { get; set; }
        /// <summary>
        /// 紧急联系人电话
        /// </summary>
        public string urgencyContractPhone { get; set; }
        /// <summary>
        /// 公积金账号
        /// </summary>
        public string publicCatsh { get; set; }
        /// <summary>
        /// 是否有犯罪记录
        /// </summary>
        public string isCrime { get; set; }
        /// <summary>
        /// 入职方式
        /// </summary>
        public string RuitingChannel { get; set; }
        /// <summary>
        /// 内外部
        /// </summary>
        public string InOut { get; set; }
        /// <summary>
        /// 籍贯
        /// </summary>
        public string homePlace { get; set; }
        /// <summary>
        /// 毕业学校
        /// </summary>
        public string school { get; set; }
       
        /// <summary>
        /// 发薪类型
        /// </summary>
        public string SalryType { get; set; }
        /// <summary>
        /// Unlike JoinDate, this date is held as a string, so this class enforces no format or
        /// valid date on it.
        /// </summary>
        public string SalaryForceDate { get; set; }
        /// <summary>
        /// 入职职级
        /// </summary>
        public string SalaryBaseStr { get; set; }
        /// <summary>
        /// SalaryBaseList is a plain string despite its name, and this class puts no structure on
        /// its content.
        /// </summary>
        public string SalaryBaseList { get; set; }
        /// <summary>
        /// 入职项目
        /// </summary>
        public Hashtable UserHashtable { get; set; }
        /// <summary>
        /// 是否导入
        /// </summary>
        public int IsVerify { get; set; }
        /// <summary>
        /// 是否按入职日期开始缴社保
        /// 0,按试用期社保，1按入职日期开始缴纳
        /// </summary>
        public int IsWaitingJoin { get; set; }
    }
}
