/*
 * Maintains the punishment and reward types in HR_PunishmentsType: lookups by ID or by free
 * condition, a labelled listing, and insert, update and delete through the inherited Parameters
 * and submit. PunishmentsSet.SaveValue reads this table to decide which amounts in a saved batch
 * become lines. CreateView calls the HR_Punishments_CreateView stored procedure with no
 * parameters.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using COSystemLib;

namespace Hr.Punishments
{
    public class PunishmentsTypeSet : BusinessBase
    {
        public PunishmentsTypeSet()
            : base("Hr_PunishmentsType")
        {
        }

        #region
        /// <summary>
        /// A null or empty ID returns every type with no parameters, which is how
        /// PunishmentsSet.SaveValue loads them all; otherwise the ID is bound as a parameter.
        /// </summary>
        public System.Data.DataTable findPunishmentsTypeID(string PunishmentsTypeID)
        {
            String selectedR1 = " SELECT * from HR_PunishmentsType  WITH(NOLOCK) ";
            Hashtable ParamHt = new Hashtable();
            if (PunishmentsTypeID != null && !PunishmentsTypeID.Equals(""))
            {
                selectedR1 = selectedR1 + " where  PunishmentsTypeID = @PunishmentsTypeID ";
                ParamHt.Add("@PunishmentsTypeID", PunishmentsTypeID);
            }
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, ParamHt.Count > 0 ? COSystemLib.Base.PublicFunction.Hashtable2Pl(ParamHt) : null, Sets);
            return Sets;

        }

        /// <summary>
        /// 根据查询条件得到数据,不分页
        /// </summary>
        public System.Data.DataTable findByCondition(string condition)
        {
            // condition is appended after where 1=1, so it must begin with an operator such as
            // and; null or empty returns all rows.
            String selectedR1 = " SELECT * from HR_PunishmentsType  WITH(NOLOCK) where 1=1 ";
            if (!string.IsNullOrEmpty(condition))
            {
                selectedR1 += condition;
            }

            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            return Sets;

        }
        #endregion

        #region
        public System.Data.DataTable findA()
        {
            // PunishmentsType is labelled from the matching parameter values. IsEnabledName shows
            // the no label for IsEnabled 1 and the yes label for any other value, null included;
            // rows are ordered by OrderID.
            String selectedR1 = " SELECT A.*,B.ParamValueName,CASE WHEN IsEnabled='1' THEN '否' ELSE '是' END AS IsEnabledName from HR_PunishmentsType A WITH(NOLOCK) \n " +
                "Left join System_paramValue B WITH(NOLOCK) on (A.PunishmentsType = B.ParamValue and B.ParamTypeId =10405001) \n " +
                "Order by A.OrderID \n";
            DataTable Sets = new System.Data.DataTable();
            DataSource.Query(selectedR1, null, Sets);
            return Sets;
        }

        public int add(string PunishmentsType, string PunishmentsName, string PunishmentsDepict, string OrderID, string IsEnabled)
        {
            Parameters.addParameter("@PunishmentsType", PunishmentsType);
            Parameters.addParameter("@PunishmentsName", PunishmentsName);
            Parameters.addParameter("@PunishmentsDepict", PunishmentsDepict);
            Parameters.addParameter("@OrderID", OrderID);
            Parameters.addParameter("@IsEnabled", IsEnabled);
            return submit(OperatorType.Insert);
        }
        #endregion

        #region
        public int update(string PunishmentsType, string PunishmentsName, string PunishmentsDepict, string OrderID, string PunishmentsTypeID, string IsEnabled)
        {
            Parameters.addParameter("@PunishmentsType", PunishmentsType);
            Parameters.addParameter("@PunishmentsName", PunishmentsName);
            Parameters.addParameter("@PunishmentsDepict", PunishmentsDepict);
            Parameters.addParameter("@OrderID", OrderID);
            Parameters.addParameter("@IsEnabled", IsEnabled);
            // long.Parse throws on an empty or non-numeric ID, so submit is not reached in that
            // case.
            Parameters.addConditions("AND", "PunishmentsTypeID=" + long.Parse(PunishmentsTypeID).ToString());
            return submit(OperatorType.Update);
        }

        #endregion

        public int delete(string PunishmentsTypeID)
        {
            // The ID also goes through long.Parse here, so a non-numeric value throws before any
            // condition is added or anything is deleted.
            Parameters.addConditions("AND", "PunishmentsTypeID=" + long.Parse(PunishmentsTypeID).ToString());
            return submit(OperatorType.Delete);
        }

        public COSystemLib.Base.ReturnCode CreateView()
        {
            return DataSource.RunProc("HR_Punishments_CreateView", null);
        }
    }
}
