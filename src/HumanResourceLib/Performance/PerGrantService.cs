/*
 * Reads and writes HR_Per_Grant_Service rows through the BusinessBase data layer. It follows the
 * same Add, Update and soft Delete pattern as the sales grant class, and its Query shows only rows
 * that are not marked deleted.
 */
using System.Collections;
using System.Linq;
using System.Data;
using System.Web.Script.Serialization;
using COSystemLib;
using COSystemLib.Base;

namespace HumanResourceLib.Performance
{
    public class PerGrantService : BusinessBase
    {
        public PerGrantService()
            : base("HR_Per_Grant_Service")
        {
        }


        public DataTable Query(Hashtable ht)
        {
            DataTable _dt = new DataTable();
            ParameterList _pl = PublicFunction.Hashtable2PlNoTrans(ht);
            // IsDelete=0 hides rows that Delete has marked, so a deleted service row no longer
            // appears for its PID.
            string _sql = @"select
hpi.*
from HR_Per_Grant_Service hpi with(nolock)
where hpi.PID=@PID
and IsDelete=0
order by hpi.id";
            DataSource.Query(_sql, _pl, _dt);
            return _dt;
        }

        public int Add(Hashtable ht)
        {
            ParameterList _pl = PublicFunction.Hashtable2PlNoTrans(ht);
            Parameters.Parameters.Add(_pl.Parameters);
            int i = 0;
            i = this.submit(OperatorType.Add);
            return i;
        }

        public int Update(Hashtable ht)
        {
            ParameterList _pl = PublicFunction.Hashtable2PlNoTrans(ht);
            Parameters.Parameters.Add(_pl.Parameters);
            int i = 0;
            i = this.submit(OperatorType.Update);
            return i;
        }

        public int Delete(long ID)
        {
            // Marks the row deleted by setting IsDelete to 1 through an update, which Query then
            // filters out.
            this.Parameters.addParameter("@IsDelete", "1");
            this.Parameters.addConditions("AND", "ID =" + PublicFuction.CNullToStr(ID));
            int i = 0;
            i = this.submit(OperatorType.Update);
            return i;
        }

    }
}
