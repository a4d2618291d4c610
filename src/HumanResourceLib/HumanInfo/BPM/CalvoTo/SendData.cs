/*
 * Turns ADO.NET rows into a businessObject, serialises it with Json.NET and wraps it as
 * {"businessObject": ...}. It then logs the URL and body through SystemEHRLog.addByBPM and posts
 * to MTC.PostDataURL. The four methods differ only in how rows are mapped: header only, one row as
 * a single list item, a header with one detail table, or a header with every table of a DataSet.
 * Each field's id is a column name and its value the cell's string form, and a TITLE field holding
 * MTC.Title is added in every method. All four return "" on success, the service's message on
 * refusal, and the raw body when it cannot be parsed; "-10001" raises an exception.
 */
using System.Collections.Generic;
using System.Data;
using HumanResourceLib.HumanInfo.BPM.Entity;
using COSystemLib.Base;
using Newtonsoft.Json;

namespace HumanResourceLib.HumanInfo.BPM.CalvoTo
{
    /// <summary>
    /// 发送BPM数据
    /// </summary>
    public class SendData
    {
        /// <summary>
        ///发送盟拓数据
        /// </summary>
        /// <param name="MTC"></param>
        /// <param name="DR"></param>
        public string SendDataToCalvoTo(CalvoToConfiger MTC, DataRow DR)
        {
            // Header-only form: non-empty cells of DR become top-level fields, TITLE is added
            // last, and no lists are sent.
            businessObject businessObject = new businessObject();
            // A new GUID is made on every call, so sending the same row twice gives two different
            // businessObjectId values.
            businessObject.businessObjectId = System.Guid.NewGuid().ToString();
            businessObject.businessObjectName = MTC.Title;
            businessObject.businessObjectModifyUrl = "";
            businessObject.businessObjectUrl = "";
            businessObject.businessObjectVersion = "1.0";
            DataTable headTable = DR.Table;
            List<field> fieldList = new List<field>();
            field calvotoField;
            foreach (DataColumn col in headTable.Columns)
            {
                calvotoField = new field();
                calvotoField.id = col.ColumnName;
                calvotoField.value = DR[col].ToString();
                // DBNull.ToString() is "", so null cells are dropped along with empty strings. For
                // example, columns A="x" and B=DBNull give fields A and TITLE.
                if(!string.IsNullOrEmpty(calvotoField.value))
                    fieldList.Add(calvotoField);
            }
            // TITLE is appended after the columns, so a column that is also named TITLE appears
            // twice.
            fieldList.Add(new field { id = "TITLE", value = MTC.Title });
            field[] _fieldList = fieldList.ToArray();
            businessObject.fields = _fieldList;
            string json = JsonConvert.SerializeObject(businessObject);
            json = "{\"businessObject\":" + json + "}";
            // The log is written before the post, so a request is recorded even when sending
            // fails. The format places the URL before the JSON.
            new SystemEHRLog().addByBPM(string.Format("[url]:{1},[json]:{0}", json, MTC.PostDataURL),"","",MTC.BTID,MTC.BOID);
            string response = DoHttpPost.DoPostJson(json, MTC.PostDataURL);

            // This return value is turned into an exception whose message asks the user to retry.
            // Every other outcome is returned as a string.
            if (response == "-10001")
            {
                throw new System.Exception("网络异常请重新尝试");
            }
            ResponseMessage message;
            try
            {
                // A null body makes DeserializeObject throw. A body of "null" deserialises to
                // null, and reading status then throws. Both cases end in the catch below.
                message = JsonConvert.DeserializeObject<ResponseMessage>(response);
                if (message.status == "success")
                {
                    return "";
                }
                else
                {
                    return message.message;
                }
            }
            catch (System.Exception)
            {
                // Unparseable text is handed back as the error message. A null or empty body
                // becomes the fixed empty-response text.
                return string.IsNullOrEmpty(response) ? "返回数据为空" : response;
            }
           
        }

        /// <summary>
        /// 单一明细表
        /// </summary>
        /// <param name="MTC"></param>
        /// <param name="ListID">明细ID</param>
        /// <param name="DR">DataRow</param>
        public string SendDataToCalvoToWithOneList(CalvoToConfiger MTC, string ListID, DataRow DR)
        {
            // The header carries only TITLE. DR's non-empty cells are sent as the only item of one
            // list named "明细" under ListID.
            businessObject businessObject = new businessObject();
            businessObject.businessObjectId = System.Guid.NewGuid().ToString();
            businessObject.businessObjectName = MTC.Title;
            businessObject.businessObjectModifyUrl = "";
            businessObject.businessObjectUrl = "";
            businessObject.businessObjectVersion = "1.0";
            DataTable headTable = DR.Table;
            List<field> fieldList = new List<field>();
            fieldList.Add(new field { id = "TITLE", value = MTC.Title });
            field[] _fieldList0 = fieldList.ToArray();
            businessObject.fields = _fieldList0;

            List<field> fieldList1 = new List<field>();
            field field1;
            foreach (DataColumn col in headTable.Columns)
            {
                field1 = new field();
                field1.id = col.ColumnName;
                field1.value = DR[col].ToString();
                if (!string.IsNullOrEmpty(field1.value))
                    fieldList1.Add(field1);
            }

            // A jagged array with exactly one row, holding the fields of DR.
            field[][] _fieldList1 = new field[1][] { fieldList1.ToArray() };

            lists[] listArray = new lists[] {  
                     new lists{ 
                         listId = ListID,
                         listName = "明细",
                         items =  _fieldList1
                     }
                    };
            businessObject.lists = listArray;
            string json = JsonConvert.SerializeObject(businessObject);
            json = "{\"businessObject\":" + json + "}";
            new SystemEHRLog().addByBPM(string.Format("[url]:{1},[json]:{0}", json, MTC.PostDataURL),"","",MTC.BTID,MTC.BOID);
            string response = DoHttpPost.DoPostJson(json, MTC.PostDataURL);

            if (response == "-10001")
            {
                throw new System.Exception("网络异常请重新尝试");
            }

            ResponseMessage message;
            try
            {
                message = JsonConvert.DeserializeObject<ResponseMessage>(response);
                if (message.status == "success")
                {
                    return "";
                }
                else
                {
                    return message.message;
                }
            }
            catch (System.Exception)
            {
                return string.IsNullOrEmpty(response) ? "返回数据为空" : response;
            }
        }

        /// <summary>
        /// 发送盟拓数据
        /// </summary>
        /// <param name="MTC"></param>
        /// <param name="ListID">单一List编号</param>
        /// <param name="DRMain"></param>
        /// <param name="DTDetail"></param>
        public string SendDataToCalvoToWithList(CalvoToConfiger MTC, string ListID, DataRow DRMain, DataTable DTDetail)
        {
            // TITLE comes first, then DRMain's non-empty cells. Each DTDetail row becomes one item
            // of a single list under ListID.
            businessObject businessObject = new businessObject();
            businessObject.businessObjectId = System.Guid.NewGuid().ToString();
            businessObject.businessObjectName = MTC.Title;
            businessObject.businessObjectModifyUrl = "";
            businessObject.businessObjectUrl = "";
            businessObject.businessObjectVersion = "1.0";
            DataTable headTable = DRMain.Table;
            List<field> fieldList = new List<field>();
            fieldList.Add(new field { id = "TITLE", value = MTC.Title });
            foreach (DataColumn col in headTable.Columns)
            {
                field calvotoField = new field();
                calvotoField.id = col.ColumnName;
                calvotoField.value = DRMain[col].ToString();
                if (!string.IsNullOrEmpty(calvotoField.value))
                    fieldList.Add(calvotoField);

            }
            field[] _fieldList = fieldList.ToArray();
            businessObject.fields = _fieldList;

            //明细表
            List<field> fieldDetList = new List<field>();
            // A detail table with no rows gives an empty items array, and the list is still sent.
            int RowNum = DTDetail.Rows.Count;
            field[][] fields = new field[RowNum][];
            for (int i = 0; i < RowNum; i++)
            {
                DataRow dr = DTDetail.Rows[i];
                foreach (DataColumn col in dr.Table.Columns)
                {
                    field calvotoField = new field();
                    calvotoField.id = col.ColumnName;
                    calvotoField.value = dr[col].ToString();
                    if (!string.IsNullOrEmpty(calvotoField.value))
                        fieldDetList.Add(calvotoField);
                }
                // ToArray copies the buffer before Clear, so reusing fieldDetList across rows
                // leaves earlier items intact.
                fields[i] = fieldDetList.ToArray();
                fieldDetList.Clear();
            }

            lists[] listArray = new lists[] {  
                     new lists{ 
                         listId = ListID,
                         listName = "明细",
                         items =  fields 
                     }
                    };
            businessObject.lists = listArray;


            string json = JsonConvert.SerializeObject(businessObject);
            json = "{\"businessObject\":" + json + "}";
            new SystemEHRLog().addByBPM(string.Format("[url]:{1},[json]:{0}", json, MTC.PostDataURL),"","",MTC.BTID,MTC.BOID);
            string response = DoHttpPost.DoPostJson(json, MTC.PostDataURL);

            if (response == "-10001")
            {
                throw new System.Exception("网络异常请重新尝试");
            }
            ResponseMessage message;
            try
            {
                message = JsonConvert.DeserializeObject<ResponseMessage>(response);
                if (message.status == "success")
                {
                    return "";
                }
                else
                {
                    return message.message;
                }
            }
            catch (System.Exception)
            {
                return string.IsNullOrEmpty(response) ? "返回数据为空" : response;
            }

        }

        /// <summary>
        /// 发送盟拓数据,明细表个数大于等于1
        /// </summary>
        /// <param name="MTC"></param>
        /// <param name="ListListID">明细1ID，明细2ID，...</param>
        /// <param name="DRMain"></param>
        /// <param name="DSDetail"></param>
        public string SendDataToCalvoToWithMultiList(CalvoToConfiger MTC, List<string> ListListID, DataRow DRMain, DataSet DSDetail)
        {
            // Builds one list per table in DSDetail, paired by position with ListListID. Fewer ids
            // than tables makes ListListID[iList] throw before anything is sent.
            businessObject businessObject = new businessObject();
            businessObject.businessObjectId = System.Guid.NewGuid().ToString();
            businessObject.businessObjectName = MTC.Title;
            businessObject.businessObjectModifyUrl = "";
            businessObject.businessObjectUrl = "";
            businessObject.businessObjectVersion = "1.0";
            DataTable headTable = DRMain.Table;
            List<field> fieldList = new List<field>();
            fieldList.Add(new field { id = "TITLE", value = MTC.Title });
            foreach (DataColumn col in headTable.Columns)
            {
                field calvotoField = new field();
                calvotoField.id = col.ColumnName;
                calvotoField.value = DRMain[col].ToString();
                if (!string.IsNullOrEmpty(calvotoField.value))
                    fieldList.Add(calvotoField);
            }
            field[] _fieldList = fieldList.ToArray();
            businessObject.fields = _fieldList;

            //明细表
            businessObject.lists = new lists[DSDetail.Tables.Count];

            int iList = 0;
            foreach (DataTable dt in DSDetail.Tables)
            {
                List<field> fieldDetList = new List<field>();
                int iRowNum = dt.Rows.Count;
                field[][] fields = new field[iRowNum][];
                for (int i = 0; i < iRowNum; i++)
                {
                    DataRow dr = dt.Rows[i];
                    foreach (DataColumn col in dr.Table.Columns)
                    {
                        field calvotoField = new field();
                        calvotoField.id = col.ColumnName;
                        calvotoField.value = dr[col].ToString();
                        // Unlike the other methods, detail cells here are kept even when empty, so
                        // every item carries every column of its table.
                        fieldDetList.Add(calvotoField);
                    }
                    fields[i] = fieldDetList.ToArray();
                    fieldDetList.Clear();
                }

                // Lists are named "明细-0", "明细-1" and so on, following the table order.
                businessObject.lists[iList] = new lists()
                {
                    listId = ListListID[iList],
                    listName = "明细-" + iList,
                    items = fields
                };

                iList += 1;
            }

            string json = JsonConvert.SerializeObject(businessObject);
            json = "{\"businessObject\":" + json + "}";
            new SystemEHRLog().addByBPM(string.Format("[url]:{1},[json]:{0}", json, MTC.PostDataURL),"","",MTC.BTID,MTC.BOID);
            string response = DoHttpPost.DoPostJson(json, MTC.PostDataURL);

            if (response == "-10001")
            {
                throw new System.Exception("网络异常请重新尝试");
            }
            ResponseMessage message;
            try
            {
                // The response is handled the same way as in the other three methods.
                message = JsonConvert.DeserializeObject<ResponseMessage>(response);
                if (message.status == "success")
                {
                    return "";
                }
                else
                {
                    return message.message;
                }
            }
            catch (System.Exception)
            {
                return string.IsNullOrEmpty(response) ? "返回数据为空" : response;
            }
        }
    }
}
