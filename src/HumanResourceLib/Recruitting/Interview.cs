/*
 * Undoes recruitment interview steps: Back clears the NextID link pointing at each listed
 * interview, then deletes those interviews, all in one SQL batch.
 */
using System.Collections;
using COSystemLib;
using COSystemLib.Ado;
using COSystemLib.Base;

namespace HumanResourceLib.Recruitting
{
    public class Interviews : BusinessBase
    {
        public Interviews() : base("WEB_JobInvitations") { }

        public ReturnCode Back(Hashtable ht)
        {
            // The caller's hashtable must already hold @CID, a comma-separated list of interview
            // IDs; Hashtable.Add throws if @UserID is already present.
            ht.Add("@UserID", SystemUsers.UserID);
            // An interview with Number above 1 is linked from the HR_JobInterviews row named in
            // its InvitationID, and a first interview from that HR_JobInvitations row. Both links
            // are cleared before the delete, because the updates read the rows being deleted.
            string Sql = "Update HR_JobInterviews \n" +
                "  Set NextID=Null Where ID IN(\n" +
                "      Select A.InvitationID From HR_JobInterviews  A \n" +
                "     Where A.Number>1 And A.ID IN(Select F.F1 From f_splitstr(@CID,',') F ) \n" +
                "  )\n" +
                "Update HR_JobInvitations \n" +
                "  Set NextID=Null Where ID IN(\n" +
                "      Select A.InvitationID From HR_JobInterviews  A \n" +
                "     Where A.Number=1 And A.ID IN(Select F.F1 From f_splitstr(@CID,',') F ) \n" +
                "  )\n" +
                "Delete HR_JobInterviews Where ID IN(Select F.F1 From f_splitstr(@CID,',') F ) ";
            ParameterList ParamList = PublicFunction.Hashtable2Pl(ht);
            return DataSource.Execute(Sql, ParamList);
        }
    }
}
