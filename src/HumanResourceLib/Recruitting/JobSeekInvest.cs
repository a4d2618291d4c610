/*
 * Reads a job seeker's survey data (plans, items, question groups, questions, answers and results)
 * from the JobSeeker_Invest* tables, each method running one query and returning a DataTable.
 * QueryPlanQuestion instead runs a stored procedure and returns a DataSet. Most queries append a
 * caller-supplied SQL fragment after their WHERE clause. IDs that are built into the SQL go
 * through ToNumber first.
 */
using System.Data;

using COSystemLib;
using COSystemLib.Base;
using COSystemLib.Ado;

namespace HumanResourceLib.Recruitting
{
    public class JobSeekInvest : BusinessBase
    {
        public JobSeekInvest()
            : base("JobSeeker_InvestPlan")
        {
        }

        /// <summary>
        /// TryParse leaves 0 on failure, so null, "", "abc" or an overflowing value become "0";
        /// "42" stays "42". Only whole integers are ever placed in the SQL.
        /// </summary>
        private static string ToNumber(string value)
        {
            long number;
            long.TryParse(value, out number);
            return number.ToString();
        }

        public DataTable QueryPlan(string Condition)
        {

            string strSelect = @"select a.*
from JobSeeker_InvestPlan a WITH(NOLOCK)
where 1=1 ";

            // Condition is raw SQL starting with AND or OR; a null Condition also appends nothing.
            if (Condition != "")
            { strSelect += Condition; }
            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public DataTable QueryItem(string Condition)
        {

            // Items are joined to their plan and to their parent item within the same JobSeekerID;
            // top-level items get a null ParentName.
            string strSelect = @"select a.ItemID, b.InvestItemName ParentName, a.InvestItemName,c.IsAnonymous,c.InvestTarget,c.InvestRemark
from JobSeeker_InvestItem a WITH(NOLOCK)
inner join JobSeeker_InvestPlan c WITH(NOLOCK) on a.InvestID = C.PlanID AND A.JobSeekerID=C.JobSeekerID
left join JobSeeker_InvestItem b WITH(NOLOCK) on a.ParentID = b.ItemID AND A.JobSeekerID=B.JobSeekerID 
where 1=1 ";

            if (Condition != "")
            { strSelect += Condition; }
            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public DataTable QueryGroup(string Condition)
        {

            string strSelect = @"select A.* 
from JobSeeker_InvestQuestionGroup A WITH(NOLOCK)
where 1=1 ";


            if (Condition != "")
            { strSelect += Condition; }

            // The ordering is appended after Condition, so Condition must not contain ORDER BY.
            strSelect += @" order by A.orderByID ,A.ID";

            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public DataTable QueryQuestion(string Condition)
        {

            string strSelect = @"select A.*
from JobSeeker_InvestQuestion A WITH(NOLOCK)
where 1=1 ";


            if (Condition != "")
            { strSelect += Condition; }
            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public DataTable QueryResult(string Condition)
        {

            string strSelect = @"select A.*
from JobSeeker_InvestResult A WITH(NOLOCK)
where 1=1 ";

            if (Condition != "")
            { strSelect += Condition; }
            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public DataTable QueryAnswer(string Condition,string RowID)
        {

            // IsChecked is the job seeker ID when a result row exists for that answer, else 0, so
            // a nonzero value means the answer was chosen.
            string strSelect = @"select a.*, isnull(b.JobSeekerID,0) IsChecked,b.AnswerValue
from JobSeeker_InvestAnswer a WITH(NOLOCK)
left join JobSeeker_InvestResult b WITH(NOLOCK) on b.JobSeekerID = " + ToNumber(RowID) + @" and b.AnswerID = a.ID
where A.JobSeekerID= "+ToNumber(RowID)+@" ";

            if (Condition != "")
            { strSelect += Condition; }

            strSelect += @" order by A.ID";

            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public DataTable QueryQuestionAnswer(string QuestionGroupID, string RowID)
        {

            // Only non-main questions of the group are read. A question linked from several
            // answers appears once per answer.
            string strSelect = @"select a.*, isnull(c.JobSeekerID,0) IsChecked
from JobSeeker_InvestQuestion a WITH(NOLOCK)
left join JobSeeker_InvestAnswer b WITH(NOLOCK) on b.LinkQuestionID = a.QuestionID AND A.JobSeekerID=B.JobSeekerID
left join JobSeeker_InvestResult c WITH(NOLOCK) on c.JobSeekerID = " + ToNumber(RowID) + @" and c.AnswerID = b.ID
where a.QuestionGroupID = " + ToNumber(QuestionGroupID) + " AND A.JobSeekerID=" + ToNumber(RowID) +" and a.IsMainQuestion = '0'\r\norder by a.ID";

            DataTable dt = new DataTable();
            DataSource.Query(strSelect, null, dt);
            return dt;
        }

        public ReturnCode QueryPlanQuestion(string JobSeekID, out DataSet ds)
        {
            ReturnCode RetCode = new ReturnCode();
            ParameterList Parameters = new ParameterList();

            // The ID string goes to a BigInt parameter unchanged. ds is set whatever RetCode
            // reports.
            Parameters.addParameter("@JobSeekID", SqlDbType.BigInt, 0, JobSeekID);

            DataSet dt = new DataSet();
            RetCode = DataSource.RunProc("HR_JobSeekInvest_Query", Parameters, dt);
            ds = dt;

            return RetCode;
        }

    }
}
