/*
 * Reads and saves job-seeker records: the main WEB_JobSeeker row and its education, training,
 * work, certificate and family child rows. Each read method builds a parameterized SELECT and
 * fills a new DataTable through COSystemLib.DataSource.Query, joining System_ParamValue to turn
 * stored codes into display names. AddJob writes the main row and hands its ID back through an out
 * parameter. The five child save methods take that ID as JobUserID and read up to ten numbered
 * slots of form values from a Hashtable, batching updates, inserts and deletes into one script for
 * DataSource.Execute. For a new seeker, AddJob must therefore run before the child saves.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using COSystemLib;
using COSystemLib.Base;

namespace HumanResourceLib.Recruitting
{
    /// <summary>
    /// Business object bound to the WEB_JobSeeker table. Each method opens its own query or command
    /// through COSystemLib.DataSource, and no per-instance state is kept between calls.
    /// </summary>
    public class JobSeeker : COSystemLib.BusinessBase
    {
        /// <summary>
        /// Passes the table name to BusinessBase; the SQL in this class also names the table
        /// directly.
        /// </summary>
        public JobSeeker()
            : base("WEB_JobSeeker")
        { }

        /// <summary>
        /// Returns the WEB_JobSeeker row with the given ID, widened with display names for its
        /// coded columns. Every lookup is a left join, so the seeker row still comes back when a
        /// code has no match; that name column is then null.
        /// </summary>
        public DataTable GetJobInfo(long ID)
        {
            // The SELECT list is started here so that the PostName column can be chosen before the
            // fixed column list is appended.
            string SqlStr = "Select ";
            if(COSystemLib.Base.PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue( "1040051815", "1" ))==1)
            {
                SqlStr += " P2.paramValueName as PostName,";
            }
            else
            {
                SqlStr += " A.Post as PostName,";
            }
               // SexName falls back to a fixed literal when the Sex code has no match. Age is
               // DateDiff(Year), which counts calendar-year boundaries crossed rather than full
               // years: someone born late in one year and queried early in the next gets 1.
               // WITH(NOLOCK) lets these reads see uncommitted rows. Province, city and area names
               // come from three separate joins to System_Area.
               SqlStr +=" A.*, \r\n                isnull(P.paramValueName,'男') As SexName,\r\n                DateDiff(Year,A.Birthday,GetDate()) Age,\r\n            C.AncestorName,C.departmentName,D.paramvalueName as StationName,\r\n                E.paramValueName as eduLevelName, \r\n                F.paramValueName as NationName,G.paramValueName as ResidenceTypeName, \r\n                H.paramValueName as MarriedName, I.paramValueName as FertilityPlanningName, \r\n                J.paramValueName as polityName, K.paramValueName as bloodName,L.paramValueName as constellationName,\r\n                M.paramValueName as IDTypeName, N.paramValueName as teachDutyClassName, O.paramValueName as FirstEduLevelName,\r\n                Q.paramValueName as JobStatusName,\r\n                U.UserName As CreateUserName,\r\n                uLock.UserName as LockUpdateUserName,\r\n                uBlack.UserName as BlacklistUpdateUserName,\r\n\t\t\t\tA1.AreaName AS ProvinceName,A2.AreaName AS CityName,A3.AreaName AS AreaName,W.paramvalueName AS WorkTypeName,\r\n                tc.TalentsClassName\r\n                From WEB_JobSeeker A WITH(NOLOCK) \r\n                left join System_Area A1 on A.AddressState = A1.AreaCode \r\n                left join System_Area A2 on A.AddressCity = A2.AreaCode\r\n                left join System_Area A3 on A.AddressCountry = A3.AreaCode\r\n                left join system_paramValue W on A.WorkType = W.paramvalue and W.paramTypeid = '28'\r\n                left join system_department C WITH(NOLOCK) on A.DepartmentID= c.departmentId \r\n                left join System_Users U WITH(NOLOCK) on A.CreateUserID= U.UserID \r\n            left join system_paramValue D WITH(NOLOCK) on A.station = D.paramvalue and D.paramTypeid = '30' \r\n            left join system_paramValue E WITH(NOLOCK) on A.eduLevel = e.paramvalue and e.paramTypeid = '5' \r\n            left join system_paramValue F WITH(NOLOCK) on A.Nation = F.paramvalue and F.paramTypeid = '10400502'\r\n            left join system_paramValue G WITH(NOLOCK) on A.ResidenceType = G.paramvalue and G.paramTypeid = '10400504'\r\n            left join system_paramValue H WITH(NOLOCK) on A.married = H.paramvalue and H.paramTypeid = '7'\r\n            left join system_paramValue I WITH(NOLOCK) on A.FertilityPlanning = I.paramvalue and I.paramTypeid = '10405016'\r\n            left join system_paramValue J WITH(NOLOCK) on A.polity = J.paramvalue and J.paramTypeid = '16'\r\n            left join system_paramValue K WITH(NOLOCK) on A.blood = K.paramvalue and K.paramTypeid = '4'\r\n            left join system_paramValue L WITH(NOLOCK) on A.constellation = L.paramvalue and L.paramTypeid = '10400512'\r\n            left join system_paramValue M WITH(NOLOCK) on A.IDType = M.paramvalue and M.paramTypeid = '1040051216'\r\n            left join system_paramValue N WITH(NOLOCK) on A.teachDutyClass = N.paramvalue and N.paramTypeid = '17'\r\n            left join system_paramValue O WITH(NOLOCK) on A.FirstEduLevel = O.paramvalue and O.paramTypeid = '5'\r\n            left join system_paramValue P WITH(NOLOCK) on A.Sex = P.paramvalue and P.paramTypeid = '6'\r\n            left join system_paramValue Q WITH(NOLOCK) on A.JobStatus = Q.paramvalue and Q.paramTypeid = '10400583'\r\n                left join System_Users uLock WITH(NOLOCK) on A.LockUpdateUserID = uLock.UserID\r\n                left join System_Users uBlack WITH(NOLOCK) on A.BlacklistUpdateUserID = uBlack.UserID\r\n            left join HR_TalentsClass tc WITH(NOLOCK) on A.TalentsClassID = tc.ID ";

               if (COSystemLib.Base.PublicFuction.CNullToInt(new COSystemLib.Ado.SystemParamValue().getParamValue("1040051815", "1")) == 1)
               {
                   SqlStr += " left join system_paramValue P2 WITH(NOLOCK) on A.Post = P2.paramvalue and P2.paramTypeid = '30' ";

               }	
					
            // The WHERE clause has to come after every join, so it is appended last.
            SqlStr += " Where A.ID=@ID";


            // A single BigInt parameter carries the ID, which keeps the value out of the SQL text.
            ParameterList parms = new ParameterList();
            parms.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// Returns every education row for the seeker. BeginDateYearAndMon and EndDateYearAndMon
        /// keep the first seven characters of style-21 text, which is the yyyy-mm part. EduInfo
        /// turns values in that form back into dates by appending "-01".
        /// </summary>
        public DataTable GetEducation(long JobID)
        {
            // IsGraduationName holds text only when IsGraduation is 1; a null or any other value
            // gives an empty string.
            string SqlStr = @"Select A.*,LEFT(convert(varchar,A.BeginDate,21),7) AS BeginDateYearAndMon,LEFT(convert(varchar,A.EndDate,21),7) AS EndDateYearAndMon,
                            B.ParamValueName AS EduLevelName,C.ParamValueName AS DegreeLevelName,
                           CASE WHEN ISNULL(A.IsGraduation,0)=1 THEN '是' ELSE '' END AS IsGraduationName
                           From JOB_Education A WITH(NOLOCK) 
                           LEFT JOIN dbo.System_ParamValue B WITH(NOLOCK) ON A.EduLevel=B.ParamValue AND B.ParamTypeID='5'
                           LEFT JOIN dbo.System_ParamValue C WITH(NOLOCK) ON A.degreeLevel=C.ParamValue AND C.ParamTypeID='10400535'
                           Where A.JobUserID=@JobID";
            ParameterList parms = new ParameterList();
            parms.addParameter("@JobID", System.Data.SqlDbType.BigInt, 0, JobID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// Returns all training rows whose JobUserID matches, with no lookups joined.
        /// </summary>
        public DataTable GetTrainExperience(long JobID)
        {
            string SqlStr = "Select A.* From JOB_TrainExperience A WITH(NOLOCK) Where A.JobUserID=@JobID";
            ParameterList parms = new ParameterList();
            parms.addParameter("@JobID", System.Data.SqlDbType.BigInt, 0, JobID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// Returns all work rows for the seeker, with the same yyyy-mm begin and end text that
        /// GetEducation produces. WorkInfo parses that form back into dates.
        /// </summary>
        public DataTable GetWorkExperience(long JobID)
        {
            string SqlStr = @"Select A.*,LEFT(convert(varchar,A.BeginDate,21),7) AS BeginDateYearAndMon,LEFT(convert(varchar,A.EndDate,21),7) AS EndDateYearAndMon
            From JOB_WorkExperience A WITH(NOLOCK) Where A.JobUserID=@JobID";
            ParameterList parms = new ParameterList();
            parms.addParameter("@JobID", System.Data.SqlDbType.BigInt, 0, JobID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// Returns the certificate rows with type and level names. A null CertiForever counts as 0,
        /// so it gets the "no" text.
        /// </summary>
        public DataTable GetCertificate(long JobID)
        {
            string SqlStr = @"Select A.*,B.ParamValueName AS CertificateTypeName,C.ParamValueName AS CertificateLevelName,
                Case When Isnull(CertiForever,0)=1 then '是' else '否' END AS CertiForeverName
                From JOB_Certificate A WITH(NOLOCK) 
                LEFT JOIN dbo.System_ParamValue B WITH(NOLOCK) ON A.CertificateType=B.ParamValue AND B.ParamTypeID='10405010'
                LEFT JOIN dbo.System_ParamValue C WITH(NOLOCK) ON A.CertificateLevel=C.ParamValue AND C.ParamTypeID='10400538'
                Where A.JobUserID=@JobID";
            ParameterList parms = new ParameterList();
            parms.addParameter("@JobID", System.Data.SqlDbType.BigInt, 0, JobID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// Returns the family rows, with the relation name from CRM_CustomerRelationSet and the
        /// political-status name from parameter type 16.
        /// </summary>
        public DataTable GetFimaly(long JobID)
        {
            string SqlStr = @"Select A.*,B.RelationName,j.ParamValueName polityName From JOB_Fimaly A WITH(NOLOCK) 
 left join CRM_CustomerRelationSet B WITH(NOLOCK) on A.RelationId=B.ID 
 left join system_paramValue J on A.polity = J.paramvalue and J.paramTypeid = '16' Where A.JobUserID=@JobID ";
            ParameterList parms = new ParameterList();
            parms.addParameter("@JobID", System.Data.SqlDbType.BigInt, 0, JobID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// Plain fetch of the raw WEB_JobSeeker row, without joins or computed columns.
        /// </summary>
        public DataTable GetJobSeeker(long ID)
        {
            string SqlStr = "Select * From WEB_JobSeeker WITH(NOLOCK) Where ID=@ID ";
            ParameterList parms = new ParameterList();
            parms.addParameter("@ID", System.Data.SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt;
        }

        /// <summary>
        /// True when some other row, one whose ID differs from the given one, already holds this
        /// IDCard. AddJob passes ID 0 for a new record, so in that case every row with the card
        /// counts except one whose ID is 0.
        /// </summary>
        public bool ExistJob(string IDCard,long ID)
        {
            string SqlStr = "Select A.* From WEB_JobSeeker A WITH(NOLOCK) Where IDCard=@IDCard And ID!=@ID ";
            ParameterList parms = new ParameterList();
            parms.addParameter("@IDCard",SqlDbType.VarChar,100, IDCard);
            parms.addParameter("@ID", SqlDbType.BigInt, 0, ID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt.Rows.Count>0;
        }
        /// <summary>
        /// Like ExistJob, but it compares UserID instead of row ID. It also ignores rows whose
        /// UserID is null or 0, so unlinked records never count as duplicates.
        /// </summary>
        public bool ExistJobWithUserID(string IDCard, long UserID)
        {
            string SqlStr = "Select A.* From WEB_JobSeeker A WITH(NOLOCK) Where IDCard=@IDCard And (UserID!=@UserID and ISNULL(UserID,0)>0) ";
            ParameterList parms = new ParameterList();
            parms.addParameter("@IDCard", SqlDbType.VarChar, 100, IDCard);
            parms.addParameter("@UserID", SqlDbType.BigInt, 0, UserID);
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, parms, dt);
            return dt.Rows.Count > 0;
        }

        /// <summary>
        /// Saves the main seeker row from a column-to-value Hashtable. If the table holds an ID,
        /// the row is updated and JobID echoes that ID. Otherwise a row is inserted and JobID is
        /// read back from the insert script. The caller's Hashtable is changed in place, with keys
        /// removed and added. Hashtable.Add throws on a key that is already present, so the caller
        /// must not supply UpdateUserID, CreateUserID, UpdateTime or IsPool, and must not reuse the
        /// same table for a second call.
        /// </summary>
        public COSystemLib.Base.ReturnCode AddJob(Hashtable ht, out long JobID,int flag)
        {
            DataTable dt = new DataTable();
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();
            // ID is removed from the table so that GetUpdateSql and GetInsertSql do not write it
            // as a column. It is used only to pick the row and to exclude itself from the
            // duplicate check.
            if (ht["ID"] != null)
            {
                JobID = COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID"]);
                ht.Remove("ID");
                
            }
            else
            {
                JobID = 0;
            }

            // The duplicate ID-card check runs only when a non-empty IDCard is supplied. A clash
            // returns code -100 with a message naming the card, and nothing is written.
            if (ht["IDCard"] != null && !string.IsNullOrEmpty(ht["IDCard"].ToString()))
            {
                if (ExistJob(ht["IDCard"].ToString(), JobID))
                {
                    rc.Code = -100;
                    rc.Summary = string.Format("已经存在证件号码为\"{0}\"的资料!", ht["IDCard"].ToString());
                    return rc;
                }
            }
            string SqlStr = string.Empty;

            //JobSeeKer简历表中增加附件ID
            if (ht.ContainsKey("AttachmentID"))
            {
                // A missing AttachmentID, or one that converts to 0, is replaced with a fresh ID
                // from SystemFile.getFileId, so every saved row carries a non-zero attachment ID.
                if (COSystemLib.Base.PublicFuction.CNullToInt64(ht["AttachmentID"]) == 0)
                {
                    ht["AttachmentID"] = (new COSystemLib.Ado.SystemFile().getFileId());
                }
            }
            else
            {
                ht.Add("AttachmentID", (new COSystemLib.Ado.SystemFile().getFileId()));
            }

            // Update path: the current user is stamped as updater. The text "GetDate()" is passed
            // as the UpdateTime value for GetUpdateSql to place in the statement.
            if (JobID > 0)
            {
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
                ht.Add("UpdateTime", "GetDate()");
                SqlStr = COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "WEB_JobSeeker", JobID);
                rc = COSystemLib.DataSource.Execute(SqlStr, null);
            }
            else
            {
                // Insert path: the current user is stamped as both creator and updater. flag 1
                // stores IsPool 0; any other flag value stores IsPool 1.
                ht.Add("CreateUserID", COSystemLib.Ado.SystemUsers.UserID);
                ht.Add("UpdateUserID", COSystemLib.Ado.SystemUsers.UserID);
                if (flag == 1)//转入客户端
                    ht.Add("IsPool", 0);
                else//PC端录入
                    ht.Add("IsPool", 1);
                //下面添加插入并返回刚才插入数据的ID
                SqlStr = string.Format("{0} {1}", COSystemLib.Base.PublicFunction.GetInsertSql(ht, "WEB_JobSeeker"), " Select @ID As JobID");
                // The insert script ends with "Select @ID As JobID", so Query returns the new ID
                // as the first cell of the first row. If no row comes back, JobID is set to 0, and
                // callers should check for that before saving child rows.
                rc = COSystemLib.DataSource.Query(SqlStr, null, dt);
                if (dt.Rows.Count > 0)
                {
                    JobID = PublicFuction.CNullToInt64(dt.Rows[0][0]);
                }
                else
                {
                    JobID = 0;
                }                
            }
            // On the update path rc is the result of Execute; on the insert path it is the result
            // of Query.
            return rc;
        }

        /// <summary>
        /// Saves up to ten education slots (keys ending _0 to _9) for the seeker with ID JobID. A
        /// slot is looked at only if its BeginDate_i key exists. With both begin date and school
        /// filled, the slot is updated when ID_i is above 0 and inserted otherwise. With either one
        /// blank, an existing ID_i row is deleted. Once BeginDate_i is present, the keys
        /// GraduateSchool_i, EndDate_i, GraduateMajor_i, EduLevel_i, degreeLevel_i, IsGraduation_i,
        /// IsFullTime_i and EducationFileID_i must all exist, or ToString on a null entry throws.
        /// </summary>
        public COSystemLib.Base.ReturnCode EduInfo(long JobID, Hashtable ht)
        {
            StringBuilder SqlStr = new StringBuilder();

            ParameterList parms = new ParameterList();
            // strEnd and strInsert are set again for each slot that is saved, so a value cannot
            // carry over to the next slot.
            string strEnd = "";
            string strInsert = "";
            for (int i = 0; i < 10; i++)
            {
                if (ht["BeginDate_" + i] != null)
                {
                    if (!string.IsNullOrEmpty(ht["BeginDate_" + i].ToString().Trim())
                        && !string.IsNullOrEmpty(ht["GraduateSchool_" + i].ToString().Trim()))
                    {
                        // Dates arrive as yyyy-MM text. Appending "-01" lets DateTime.Parse read
                        // the first day of that month; text in any other form throws
                        // FormatException.
                        parms.addParameter("@BeginDate" + i, SqlDbType.DateTime, 100, DateTime.Parse(ht["BeginDate_" + i].ToString() + "-01"));

                        if (!string.IsNullOrEmpty(ht["EndDate_" + i].ToString().Trim()))
                        {
                            // Every parameter name carries the slot index, for example @EndDate3
                            // for slot 3. This lets one ParameterList serve the whole batch
                            // without name clashes.
                            parms.addParameter("@EndDate" + i, SqlDbType.DateTime, 100, DateTime.Parse(ht["EndDate_" + i].ToString() + "-01"));
                            strEnd = "EndDate=@EndDate{0},";
                            strInsert = "Insert Into JOB_Education( JobUserID,BeginDate,EndDate,GraduateDate,GraduateSchool,GraduateMajor,EduLevel,degreeLevel,IsGraduation,IsFullTime,CreateUserID,FileID)Values(@JobUserID,@BeginDate{0},@EndDate{0},'',@GraduateSchool{0},@GraduateMajor{0},@EduLevel{0},@degreeLevel{0},@IsGraduation{0},@IsFullTime{0},@UserID,";
                        }
                        else
                        {
                            // A blank end date stores null in the column on update and on insert
                            // alike, clearing any earlier value.
                            strEnd = "EndDate = null,";
                            strInsert = "Insert Into JOB_Education( JobUserID,BeginDate,EndDate,GraduateDate,GraduateSchool,GraduateMajor,EduLevel,degreeLevel,IsGraduation,IsFullTime,CreateUserID,FileID)Values(@JobUserID,@BeginDate{0},null,'',@GraduateSchool{0},@GraduateMajor{0},@EduLevel{0},@degreeLevel{0},@IsGraduation{0},@IsFullTime{0},@UserID,";
                        }
                        parms.addParameter("@GraduateSchool" + i, SqlDbType.NVarChar, 300, ht["GraduateSchool_" + i].ToString().Trim());
                        parms.addParameter("@GraduateMajor" + i, SqlDbType.NVarChar, 200, ht["GraduateMajor_" + i].ToString().Trim());
                        parms.addParameter("@EduLevel" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["EduLevel_" + i].ToString().Trim()));
                        parms.addParameter("@degreeLevel" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["degreeLevel_" + i].ToString().Trim()));
                        parms.addParameter("@IsGraduation" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["IsGraduation_" + i].ToString().Trim()));
                        parms.addParameter("@IsFullTime" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["IsFullTime_" + i].ToString().Trim()));

                        // A blank or "0" file ID takes a new one from getFileId. A statement is
                        // then put into the batch that moves System_File rows with FileID 0,
                        // created today by the current user, onto that new ID. Its @@Error check
                        // runs a rollback when that update fails.
                        string FileID = ht["EducationFileID_" + i].ToString().Trim();
                        if (string.IsNullOrEmpty(FileID) || FileID == "0")
                        {
                            FileID = new COSystemLib.Ado.SystemFile().getFileId().ToString();
                            SqlStr.AppendLine(string.Format(" Update System_File set FileID= '" + FileID + "' where FileID=0 and datetime>='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and CreateUserID=" + COSystemLib.Ado.SystemUsers.UserID.ToString() + " " + "\n\t\tif @@Error<>0 \n\t\t\tbegin \n\t\t\t\trollback transaction \n\t\t\tend \n"));
                        }
                        parms.addParameter("@FileID" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(FileID));
                        // Only a positive ID_i means an existing row. The ID is formatted into the
                        // SQL text as a number, while @UserID and @JobUserID are shared parameters
                        // added after the loop.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Update JOB_Education Set BeginDate=@BeginDate{0}," + 
                                strEnd + 
                                "GraduateSchool=@GraduateSchool{0},GraduateMajor=@GraduateMajor{0},EduLevel=@EduLevel{0},degreeLevel=@degreeLevel{0},IsGraduation=@IsGraduation{0},IsFullTime=@IsFullTime{0},CreateUserID=@UserID,CreateTime=GetDate(),FileID=@FileID{0}  Where ID={1}",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                        else
                        {
                            // strInsert stops after "@UserID,", and this line appends the slot's
                            // file parameter and the closing bracket.
                            SqlStr.AppendLine(string.Format(strInsert + "@FileID{0})",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                    else
                    {
                        // A slot whose begin date or school was cleared deletes its stored row. If
                        // it has no positive ID, the slot is skipped.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Delete JOB_Education Where ID={0}", COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                }
            }
            // When no slot produced a statement, no database call is made and a success result is
            // returned with code 100.
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();

            if (SqlStr.Length > 0)
            {
                // @JobUserID and @UserID are added once, after the loop, because every statement
                // in the batch refers to the same two names. The whole batch then goes to Execute
                // in a single call.
                parms.addParameter("@JobUserID",SqlDbType.BigInt,0,JobID);
                parms.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                rc = COSystemLib.DataSource.Execute(SqlStr.ToString(), parms);
            }
            else
            {
                rc.Code = 100;
                rc.Summary = "保存成功";
            }
            return rc;
        }
        /// <summary>
        /// Same slot scheme as EduInfo, but a slot is looked at when TrainName_i exists and is
        /// saved when that name is non-empty. TrainDate is stored as trimmed text and never parsed.
        /// Once TrainName_i is present, TrainDate_i, TrainDep_i, Certificate_i and
        /// TrainExperienceFileID_i must exist.
        /// </summary>
        public COSystemLib.Base.ReturnCode TrainInfo(long JobID, Hashtable ht)
        {
            StringBuilder SqlStr = new StringBuilder();

            ParameterList parms = new ParameterList();
            for (int i = 0; i < 10; i++)
            {
                if (ht["TrainName_" + i] != null)
                {
                    if (!string.IsNullOrEmpty(ht["TrainName_" + i].ToString().Trim())
                        && !string.IsNullOrEmpty(ht["TrainName_" + i].ToString().Trim()))
                    {
                        parms.addParameter("@TrainDate" + i, SqlDbType.NVarChar, 100, ht["TrainDate_" + i].ToString().Trim());
                        parms.addParameter("@TrainDep" + i, SqlDbType.NVarChar, 300, ht["TrainDep_" + i].ToString().Trim());
                        parms.addParameter("@TrainName" + i, SqlDbType.NVarChar, 200, ht["TrainName_" + i].ToString().Trim());
                        parms.addParameter("@Certificate" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["Certificate_" + i].ToString().Trim()));

                        // A blank or "0" file ID is replaced exactly as in EduInfo, together with
                        // the same System_File update.
                        string FileID = ht["TrainExperienceFileID_" + i].ToString().Trim();
                        if (string.IsNullOrEmpty(FileID) || FileID == "0")
                        {
                            FileID = new COSystemLib.Ado.SystemFile().getFileId().ToString();
                            SqlStr.AppendLine(string.Format(" Update System_File set FileID= '" + FileID + "' where FileID=0 and datetime>='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and CreateUserID=" + COSystemLib.Ado.SystemUsers.UserID.ToString() + " " + "\n\t\tif @@Error<>0 \n\t\t\tbegin \n\t\t\t\trollback transaction \n\t\t\tend \n"));
                        }
                        parms.addParameter("@FileID" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(FileID));

                        // Update or insert is chosen on whether ID_i is positive. Both statements
                        // stamp the current user as CreateUserID; only the update resets
                        // CreateTime.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Update [JOB_TrainExperience] Set TrainDate=@TrainDate{0},TrainDep=@TrainDep{0},TrainName=@TrainName{0},Certificate=@Certificate{0},FileID =@FileID{0},CreateUserID=@UserID,CreateTime=GetDate() Where ID={1}",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                        else
                        {
                            SqlStr.AppendLine(string.Format("Insert Into [JOB_TrainExperience]( JobUserID,TrainDate,TrainDep,TrainName,Certificate,CreateUserID,FileID)Values(@JobUserID,@TrainDate{0},@TrainDep{0},@TrainName{0},@Certificate{0},@UserID,@FileID{0})",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                    else
                    {
                        // A slot with an empty name deletes its stored row when ID_i is positive.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Delete [JOB_TrainExperience] Where ID={0}", COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                }
            }
            // An empty batch skips the database and returns code 100 with the success text.
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();

            if (SqlStr.Length > 0)
            {
                parms.addParameter("@JobUserID", SqlDbType.BigInt, 0, JobID);
                parms.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                rc = COSystemLib.DataSource.Execute(SqlStr.ToString(), parms);
            }
            else
            {
                rc.Code = 100;
                rc.Summary = "保存成功";
            }
            return rc;
        }

        /// <summary>
        /// Saves up to ten work slots, keyed on WorkDep_i. WorkCity_i, fireReason_i and
        /// WorkExperienceFileID_i may be missing and default to empty. WorkJob_i, WorkSalary_i,
        /// WorkWitness_i and WorkWitnessPhone_i must exist once WorkDep_i is present.
        /// </summary>
        public COSystemLib.Base.ReturnCode WorkInfo(long JobID, Hashtable ht)
        {
            StringBuilder SqlStr = new StringBuilder();

            ParameterList parms = new ParameterList();
            for (int i = 0; i < 10; i++)
            {
                if (ht["WorkDep_" + i] != null)
                {
                    if (!string.IsNullOrEmpty(ht["WorkDep_" + i].ToString().Trim()))
                    {
                        parms.addParameter("@WorkDep" + i, SqlDbType.NVarChar, 300, ht["WorkDep_" + i].ToString().Trim());
                        parms.addParameter("@WorkCity" + i, SqlDbType.NVarChar, 200, ht["WorkCity_" + i] != null ? ht["WorkCity_" + i].ToString().Trim() : "");
                        parms.addParameter("@WorkJob" + i, SqlDbType.NVarChar, 200, ht["WorkJob_" + i].ToString().Trim());
                        parms.addParameter("@WorkSalary" + i, SqlDbType.NVarChar, 200, ht["WorkSalary_" + i].ToString().Trim());
                        parms.addParameter("@fireReason" + i, SqlDbType.NVarChar, 200, ht["fireReason_" + i] != null ? ht["fireReason_" + i].ToString().Trim() : "");
                        parms.addParameter("@WorkWitness" + i, SqlDbType.NVarChar, 100, ht["WorkWitness_" + i].ToString().Trim());
                        parms.addParameter("@WorkWitnessPhone" + i, SqlDbType.NVarChar, 100, ht["WorkWitnessPhone_" + i].ToString().Trim());
                        // The file ID is optional here; a missing or "0" value gets a new ID and
                        // the matching System_File update, as in EduInfo.
                        string FileID = ht["WorkExperienceFileID_" + i] != null ? ht["WorkExperienceFileID_" + i].ToString().Trim() : "";
                        if (string.IsNullOrEmpty(FileID) || FileID == "0")
                        {
                            FileID = new COSystemLib.Ado.SystemFile().getFileId().ToString();
                            SqlStr.AppendLine(string.Format(" Update System_File set FileID= '" + FileID + "' where FileID=0 and datetime>='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and CreateUserID=" + COSystemLib.Ado.SystemUsers.UserID.ToString() + " " + "\n\t\tif @@Error<>0 \n\t\t\tbegin \n\t\t\t\trollback transaction \n\t\t\tend \n"));
                        }
                        parms.addParameter("@FileID" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(FileID));

                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            // On update, BeginDate, EndDate and AnnualSalary are set only when a
                            // non-empty value is given, so leaving one blank keeps the stored
                            // value. EduInfo instead sets a blank EndDate to null.
                            string strUpdate = "";
                            if (ht["BeginDate_" + i] != null)
                            {
                                if (!string.IsNullOrEmpty(ht["BeginDate_" + i].ToString().Trim()))
                                {
                                    // Same yyyy-MM plus "-01" parsing as EduInfo. A malformed
                                    // value throws FormatException.
                                    parms.addParameter("@BeginDate" + i, SqlDbType.DateTime, 100, DateTime.Parse(ht["BeginDate_" + i].ToString() + "-01"));
                                    strUpdate += "BeginDate=@BeginDate{0},";
                                }
                                
                            }
                            if (ht["EndDate_" + i] != null)
                            {
                                if (!string.IsNullOrEmpty(ht["EndDate_" + i].ToString().Trim()))
                                {
                                    parms.addParameter("@EndDate" + i, SqlDbType.DateTime, 100, DateTime.Parse(ht["EndDate_" + i].ToString() + "-01"));
                                    strUpdate += "EndDate=@EndDate{0},";
                                }
                            }
                            if (ht["AnnualSalary_" + i] != null)
                            {
                                if (!string.IsNullOrEmpty(ht["AnnualSalary_" + i].ToString().Trim()))
                                {
                                    // The salary is passed as text to a Decimal parameter, and
                                    // conversion happens when the command runs.
                                    parms.addParameter("@AnnualSalary" + i, SqlDbType.Decimal, 200, ht["AnnualSalary_" + i].ToString() == "" ? "0" : ht["AnnualSalary_" + i].ToString());
                                    strUpdate += "AnnualSalary=@AnnualSalary{0},";

                                }
                            }
                            // strUpdate either is empty or ends in a comma, so it can sit in front
                            // of the fixed column list. The {0} placeholders inside it are filled
                            // with the slot index here.
                            SqlStr.AppendLine(string.Format("Update JOB_WorkExperience Set " + strUpdate + "WorkDep=@WorkDep{0},WorkCity=@WorkCity{0},WorkJob=@WorkJob{0},WorkSalary=@WorkSalary{0},fireReason=@fireReason{0},WorkWitness=@WorkWitness{0},WorkWitnessPhone=@WorkWitnessPhone{0},CreateUserID=@UserID,CreateTime=GetDate(),FileID =@FileID{0}  Where ID={1}",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                        else
                        {
                            // On insert, each optional column goes into strInsert1 and its
                            // parameter into strInsert2 in the same order, so names and values
                            // line up. Example: only EndDate given yields " ,EndDate" and "
                            // ,@EndDate{0}".
                            string strInsert1 = "";
                            string strInsert2 = "";
                            if (ht["BeginDate_" + i] != null)
                            {
                                if (!string.IsNullOrEmpty(ht["BeginDate_" + i].ToString().Trim()))
                                {
                                    parms.addParameter("@BeginDate" + i, SqlDbType.DateTime, 100, DateTime.Parse(ht["BeginDate_" + i].ToString() + "-01"));
                                    strInsert1 += " ,BeginDate";
                                    strInsert2 += " ,@BeginDate{0}";
                    
                                }

                            }
                            if (ht["EndDate_" + i] != null)
                            {
                                if (!string.IsNullOrEmpty(ht["EndDate_" + i].ToString().Trim()))
                                {
                                    parms.addParameter("@EndDate" + i, SqlDbType.DateTime, 100, DateTime.Parse(ht["EndDate_" + i].ToString() + "-01"));
                                    strInsert1 += " ,EndDate";
                                    strInsert2 += " ,@EndDate{0}";
                          
                                }
                            }
                            if (ht["AnnualSalary_" + i] != null)
                            {
                                if (!string.IsNullOrEmpty(ht["AnnualSalary_" + i].ToString().Trim()))
                                {
                                    parms.addParameter("@AnnualSalary" + i, SqlDbType.Decimal, 200, ht["AnnualSalary_" + i].ToString() == "" ? "0" : ht["AnnualSalary_" + i].ToString());
                                    strInsert1 += " ,AnnualSalary";
                                    strInsert2 += " ,@AnnualSalary{0}";

                                }
                            }

                            // WorkDate is always inserted as an empty string. The optional column
                            // and value lists are appended after WorkWitnessPhone.
                            SqlStr.AppendLine(string.Format("Insert Into JOB_WorkExperience( JobUserID,WorkDate,WorkDep,WorkCity,WorkJob,WorkSalary,fireReason,WorkWitness,CreateUserID,FileID,WorkWitnessPhone"+strInsert1+")Values(@JobUserID,'',@WorkDep{0},@WorkCity{0},@WorkJob{0},@WorkSalary{0},@fireReason{0},@WorkWitness{0},@UserID,@FileID{0},@WorkWitnessPhone{0}"+strInsert2+")",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                    else
                    {
                        // A slot with an empty WorkDep deletes its stored row when ID_i is
                        // positive.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Delete JOB_WorkExperience Where ID={0}", COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                }
            }
            // No statements means no database call, and the method returns code 100 with the
            // success text.
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();

            if (SqlStr.Length > 0)
            {
                parms.addParameter("@JobUserID", SqlDbType.BigInt, 0, JobID);
                parms.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                rc = COSystemLib.DataSource.Execute(SqlStr.ToString(), parms);
            }
            else
            {
                rc.Code = 100;
                rc.Summary = "保存成功";
            }
            return rc;
        }

        /// <summary>
        /// Saves up to ten certificate slots keyed on CertificateName_i. CertificateLevel_i,
        /// CertificateNo_i, CertificateType_i, ByDep_i, TransferDate_i, CertiForever_i and
        /// ValidDateEnd_i must exist once the name key is present. The certificate file ID is
        /// optional.
        /// </summary>
        public COSystemLib.Base.ReturnCode CertificateInfo(long JobID, Hashtable ht)
        {
            StringBuilder SqlStr = new StringBuilder();

            ParameterList parms = new ParameterList();
            for (int i = 0; i < 10; i++)
            {
                if (ht["CertificateName_" + i] != null)
                {
                    if (!string.IsNullOrEmpty(ht["CertificateName_" + i].ToString().Trim())
                        && !string.IsNullOrEmpty(ht["CertificateName_" + i].ToString().Trim()))
                    {
                        // Level and type go through CNullToInt; dates and the CertiForever flag
                        // are passed as text.
                        parms.addParameter("@CertificateLevel" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["CertificateLevel_" + i].ToString().Trim()));

                        parms.addParameter("@CertificateNo" + i, SqlDbType.NVarChar, 200, ht["CertificateNo_" + i].ToString().Trim());
                        parms.addParameter("@CertificateType" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(ht["CertificateType_" + i].ToString().Trim()));
                        parms.addParameter("@CertificateName" + i, SqlDbType.NVarChar, 300, ht["CertificateName_" + i].ToString().Trim());
                        parms.addParameter("@ByDep" + i, SqlDbType.NVarChar, 200, ht["ByDep_" + i].ToString().Trim());
                        parms.addParameter("@TransferDate" + i, SqlDbType.NVarChar, 100, ht["TransferDate_" + i].ToString().Trim());
                        parms.addParameter("@CertiForever" + i, SqlDbType.NVarChar, 100, ht["CertiForever_" + i].ToString().Trim());
                        // A ValidDateEnd of exactly "" sends a null parameter value, so a
                        // certificate with no expiry stores null rather than empty text.
                        if (ht["ValidDateEnd_" + i].ToString() == "")
                        {
                            parms.addParameter("@ValidDateEnd" + i, SqlDbType.NVarChar, 100, null);

                        }
                        else
                        {
                            parms.addParameter("@ValidDateEnd" + i, SqlDbType.NVarChar, 100, ht["ValidDateEnd_" + i].ToString().Trim());
                        }


                        // A missing, blank or "0" certificate file ID gets a new ID and the same
                        // System_File update as the other slot methods.
                        string FileID = ht["CertificateFileID_" + i] != null ? ht["CertificateFileID_" + i].ToString().Trim() : "";
                        if (string.IsNullOrEmpty(FileID) || FileID == "0")
                        {
                            FileID = new COSystemLib.Ado.SystemFile().getFileId().ToString();
                            SqlStr.AppendLine(string.Format(" Update System_File set FileID= '" + FileID + "' where FileID=0 and datetime>='" + DateTime.Now.ToString("yyyy-MM-dd") + "' and CreateUserID=" + COSystemLib.Ado.SystemUsers.UserID.ToString() + " " + "\n\t\tif @@Error<>0 \n\t\t\tbegin \n\t\t\t\trollback transaction \n\t\t\tend \n"));
                        }
                        parms.addParameter("@FileID" + i, SqlDbType.Int, 0, PublicFuction.CNullToInt(FileID));

                        // Update overwrites every certificate column and stamps the current user
                        // and time. Insert writes the same columns plus JobUserID.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Update JOB_Certificate Set CertificateLevel=@CertificateLevel{0},CertificateNo=@CertificateNo{0},CertificateType=@CertificateType{0},CertificateName=@CertificateName{0},ByDep=@ByDep{0},TransferDate=@TransferDate{0},CertiForever=@CertiForever{0},ValidDateEnd=@ValidDateEnd{0},CreateUserID=@UserID,CreateTime=GetDate(),FileID=@FileID{0}  Where ID={1}",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                        else
                        {
                            SqlStr.AppendLine(string.Format("Insert Into JOB_Certificate( JobUserID,CertificateLevel,CertificateNo,CertificateType,CertificateName,ByDep,TransferDate,CertiForever,ValidDateEnd,CreateUserID,FileID)Values(@JobUserID,@CertificateLevel{0},@CertificateNo{0},@CertificateType{0},@CertificateName{0},@ByDep{0},@TransferDate{0},@CertiForever{0},@ValidDateEnd{0},@UserID,@FileID{0})",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                    else
                    {
                        // A slot with an empty name deletes its stored row when ID_i is positive.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Delete JOB_Certificate Where ID={0}", COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                }
            }
            // If the batch is empty, the success result with code 100 is returned without touching
            // the database.
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();

            if (SqlStr.Length > 0)
            {
                parms.addParameter("@JobUserID", SqlDbType.BigInt, 0, JobID);
                parms.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                rc = COSystemLib.DataSource.Execute(SqlStr.ToString(), parms);
            }
            else
            {
                rc.Code = 100;
                rc.Summary = "保存成功";
            }
            return rc;
        }

        /// <summary>
        /// Saves up to ten family-member slots keyed on MemberName_i. RelationId_i, WorkDep_i and
        /// Mobile_i must exist once the name key is present; Birthday_i, Age_i, WorkJob_i, Polity_i
        /// and Address_i are optional. No file ID is handled for family rows.
        /// </summary>
        public COSystemLib.Base.ReturnCode FimalyInfo(long JobID, Hashtable ht)
        {
            StringBuilder SqlStr = new StringBuilder();

            ParameterList parms = new ParameterList();
            for (int i = 0; i < 10; i++)
            {
                if (ht["MemberName_" + i] != null)
                {
                    if (!string.IsNullOrEmpty(ht["MemberName_" + i].ToString().Trim())
                        && !string.IsNullOrEmpty(ht["MemberName_" + i].ToString().Trim()))
                    {
                        parms.addParameter("@MemberName" + i, SqlDbType.NVarChar, 100, PublicFuction.CNullToStr(ht["MemberName_" + i].ToString().Trim()));
                        parms.addParameter("@RelationId" + i, SqlDbType.NVarChar, 200, ht["RelationId_" + i].ToString().Trim());
                        // A missing Birthday_i is written back into the caller's Hashtable as an
                        // empty string, so the lines below can call ToString on it.
                        ht["Birthday_" + i] = ht["Birthday_" + i] != null ? ht["Birthday_" + i] : "";
                        // When CNullToDate gives DateTime.MinValue, an empty string is sent.
                        // Otherwise the date's ToString text is sent, whose format follows the
                        // current culture.
                        parms.addParameter("@Birthday" + i, SqlDbType.NVarChar, 100, PublicFuction.CNullToDate(ht["Birthday_" + i].ToString().Trim()) != DateTime.MinValue ? PublicFuction.CNullToDate(ht["Birthday_" + i].ToString().Trim()).ToString() : "");
                        // Age is converted with CNullToInt and then sent through an NVarChar
                        // parameter; a missing key is converted from an empty string.
                        parms.addParameter("@Age" + i, SqlDbType.NVarChar, 100, PublicFuction.CNullToInt(ht["Age_" + i] != null ? ht["Age_" + i].ToString().Trim() : ""));
                        parms.addParameter("@WorkDep" + i, SqlDbType.NVarChar, 300, ht["WorkDep_" + i].ToString().Trim());
                        parms.addParameter("@WorkJob" + i, SqlDbType.NVarChar, 200, ht["WorkJob_" + i] != null ? ht["WorkJob_" + i].ToString().Trim() : "");
                        parms.addParameter("@Mobile" + i, SqlDbType.NVarChar, 100, ht["Mobile_" + i].ToString().Trim());
                        parms.addParameter("@Polity" + i, SqlDbType.NVarChar, 100, ht["Polity_" + i] != null ? ht["Polity_" + i].ToString().Trim() : "");
                        parms.addParameter("@Address" + i, SqlDbType.NVarChar, 100, ht["Address_" + i] != null ? ht["Address_" + i].ToString().Trim() : "");

                        // Update or insert is chosen on whether ID_i is positive, as in the other
                        // slot methods.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Update JOB_Fimaly Set MemberName=@MemberName{0},RelationId=@RelationId{0},Birthday=@Birthday{0},Age=@Age{0},WorkDep=@WorkDep{0},WorkJob=@WorkJob{0},Mobile=@Mobile{0},Polity=@Polity{0},Address=@Address{0},CreateUserID=@UserID,CreateTime=GetDate() Where ID={1}",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                        else
                        {
                            SqlStr.AppendLine(string.Format("Insert Into JOB_Fimaly( JobUserID,MemberName,RelationId,Birthday,Age,WorkDep,WorkJob,Mobile,Polity,Address,CreateUserID)Values(@JobUserID,@MemberName{0},@RelationId{0},@Birthday{0},@Age{0},@WorkDep{0},@WorkJob{0},@Mobile{0},@Polity{0},@Address{0},@UserID)",
                                i, COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                    else
                    {
                        // A slot with an empty member name deletes its stored row when ID_i is
                        // positive.
                        if (ht["ID_" + i] != null && COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i]) > 0)
                        {
                            SqlStr.AppendLine(string.Format("Delete JOB_Fimaly Where ID={0}", COSystemLib.Base.PublicFuction.CNullToInt64(ht["ID_" + i])));
                        }
                    }
                }
            }
            // An empty batch returns code 100 with the success text and makes no database call.
            COSystemLib.Base.ReturnCode rc = new COSystemLib.Base.ReturnCode();

            if (SqlStr.Length > 0)
            {
                parms.addParameter("@JobUserID", SqlDbType.BigInt, 0, JobID);
                parms.addParameter("@UserID", SqlDbType.BigInt, 0, COSystemLib.Ado.SystemUsers.UserID);
                rc = COSystemLib.DataSource.Execute(SqlStr.ToString(), parms);
            }
            else
            {
                rc.Code = 100;
                rc.Summary = "保存成功";
            }
            return rc;
        }

        /// <summary>
        /// FMS查询EHR或者FMS求职人员对应的客户信息
        /// </summary>
        /// <param name="JobSeekerID">求职人员的求职号</param>
        /// <returns></returns>
        public DataSet JobSeekerQuery(string JobSeekerID)
        {
            //定义求职人员的求职号是varchar类型
            ParameterList pl = new ParameterList();
            // The ID is passed unchanged, with no trimming or numeric conversion.
            pl.addParameter("@JobSeekerID", SqlDbType.VarChar, 100, JobSeekerID);
            DataSet dt = new DataSet();
            // Whatever result sets HR_JobSeeker_Query returns are filled into the DataSet, so
            // callers read the tables they expect by position.
            COSystemLib.DataSource.RunProc("HR_JobSeeker_Query", pl, dt);
            return dt;
        }
        /// <summary>
        /// Writes one operation-log row to System_EHR_OperationLog holding the current user, the
        /// seeker ID, a type name and a summary. The result of Execute is not kept, so the returned
        /// ReturnCode is always a freshly made one.
        /// </summary>
        public COSystemLib.Base.ReturnCode InsertEHRLog(string JobSeekerID, string Summary, string TypeIDName)
        {
            Hashtable ht = new Hashtable();
            COSystemLib.Base.ReturnCode rt = new COSystemLib.Base.ReturnCode();
            ht.Add("UserID", COSystemLib.Ado.SystemUsers.UserID);
            ht.Add("BusinessID", JobSeekerID);
            ht.Add("TypeIDName", TypeIDName);
            ht.Add("Summary", Summary);
            COSystemLib.DataSource.Execute(COSystemLib.Base.PublicFunction.GetInsertSql(ht, "System_EHR_OperationLog"), null);
            return rt;
        }

        /// <summary>
        /// Stamps the current time and a result text onto every WEB_JobSeeker row whose ID appears
        /// in JobSeekerID. JobSeekerID is a comma-separated list that is split by the database
        /// function f_splitstr. The list text is placed directly into the SQL condition. As in
        /// InsertEHRLog, the returned ReturnCode does not reflect the outcome of Execute.
        /// </summary>
        public COSystemLib.Base.ReturnCode InsertJobLog(string Summary, string JobSeekerID)
        {
            COSystemLib.Base.ReturnCode rt = new COSystemLib.Base.ReturnCode();
            Hashtable ht = new Hashtable();
            ht.Add("SyncDate", DateTime.Now);
            ht.Add("SyncResult", Summary);
            string sqlStr = COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "WEB_JobSeeker", string.Format(" And ID in (select f1 from f_splitstr({0},','))", JobSeekerID));
            COSystemLib.DataSource.Execute(sqlStr, null);
            return rt;
        }

        /// <summary>
        /// Writes the columns in ht to the WEB_JobSeeker row named by JobSeekerID, using the string
        /// overload of GetUpdateSql. The returned ReturnCode is a new object and does not carry the
        /// result of Execute.
        /// </summary>
        public COSystemLib.Base.ReturnCode UpdateState(Hashtable ht, string JobSeekerID)
        {
            COSystemLib.Base.ReturnCode rt = new COSystemLib.Base.ReturnCode();
            string sqlStr = COSystemLib.Base.PublicFunction.GetUpdateSql(ht, "WEB_JobSeeker", JobSeekerID);
            COSystemLib.DataSource.Execute(sqlStr, null);
            return rt;
        }

        /// <summary>
        /// Returns WEB_JobSeeker rows filtered by raw SQL text, newest ID first. The text is
        /// appended after "WHERE 1=1", so it must begin with AND or OR. A null or empty condition
        /// returns every row.
        /// </summary>
        public DataTable Query(string Condition)
        {
            string SqlStr = @"SELECT A.*
                        From WEB_JobSeeker A WITH(NOLOCK) 
                        WHERE 1=1 ";
            if (!string.IsNullOrEmpty(Condition))
            {
                SqlStr += Condition;
            }
            SqlStr += " Order By A.ID Desc ";
            DataTable dt = new DataTable();
            COSystemLib.DataSource.Query(SqlStr, null, dt);
            return dt;
        }

        /// <summary>
        /// Returns the AncestorName of the WEB_JobSeeker row with this ID, found through
        /// GetJobInfo, without its first segment. Example: "Head&gt;Sales&gt;East" becomes
        /// "Sales&gt;East". If there is no row, an empty string comes back.
        /// </summary>
        public string GetDepartmentAncestorNameWithoutFirst(long UserID)
        {
            string str = string.Empty;
            DataTable dt = GetJobInfo(UserID);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                str = dt.Rows[0]["AncestorName"].ToString();

                // The text is cut only when '>' sits past index 0. Text with no '>', or with '>'
                // at index 0, is returned whole through Substring(0). A null AncestorName reads as
                // DBNull, whose ToString is empty.
                str = str.Substring(str.IndexOf('>') > 0 ? str.IndexOf('>') + 1 : 0);
            }

            return str;
        }
    }
}
