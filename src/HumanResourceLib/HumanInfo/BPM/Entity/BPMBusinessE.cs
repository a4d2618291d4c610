using Newtonsoft.Json;

namespace HumanResourceLib.HumanInfo.BPM.Entity
{
    /// <summary>
    /// Payload for one form sent to the BPM side. The lowercase property names are kept as they
    /// stand. If this is serialized with Newtonsoft.Json and no attributes or naming settings, each
    /// name becomes the JSON key unchanged, so renaming a property changes the key the receiver
    /// sees.
    /// </summary>
    public class businessObject
    {
        private string businessObjectId_;

        /// <summary>
        /// 表单Id
        /// </summary>
        public string businessObjectId
        {
            set { businessObjectId_ = value; }
            get { return businessObjectId_; }
        }

        private string businessObjectName_;

        /// <summary>
        /// 表单名称
        /// </summary>
        public string businessObjectName
        {
            set { businessObjectName_ = value; }
            get { return businessObjectName_; }
        }

        private string businessObjectUrl_;

        /// <summary>
        /// 表单应用URL
        /// </summary>
        public string businessObjectUrl
        {
            set { businessObjectUrl_ = value; }
            get { return businessObjectUrl_; }
        }

        private string businessObjectModifyUrl_;

        /// <summary>
        /// 表单应用修改页面，用于待办回退后，处理人进行申请修改。
        /// </summary>
        public string businessObjectModifyUrl
        {
            set { businessObjectModifyUrl_ = value; }
            get { return businessObjectModifyUrl_; }
        }

        private string businessObjectVersion_;

        /// <summary>
        /// 版本
        /// </summary>
        public string businessObjectVersion
        {
            set { businessObjectVersion_ = value; }
            get { return businessObjectVersion_; }
        }

        /// <summary>
        /// Null and an empty array are different states here: Newtonsoft.Json writes null for one
        /// and [] for the other. Keep that in mind when the receiver treats them differently.
        /// </summary>
        private field[] fields_;

        /// <summary>
        /// 表单内容
        /// </summary>
        public field[] fields
        {
            set { fields_ = value; }
            get { return fields_; }
        }

        private lists[] lists_;

        /// <summary>
        /// 表单ListItem的打印控制
        /// </summary>
        public lists[] lists
        {
            set { lists_ = value; }
            get { return lists_; }
        }

        private attachment[] attachments_;

        /// <summary>
        /// 表单附件
        /// </summary>
        public attachment[] attachments
        {
            set { attachments_ = value; }
            get { return attachments_; }
        }

        /// <summary>
        /// Left null, no related-process object is present at all. Setting it with
        /// IsRelatedProcinstId of "0" is a different state.
        /// </summary>
        private relatedProcess relatedProcess_;
        /// <summary>
        /// 关联流程实例ID必须在/r/n所有的business函数之后才调用
        /// </summary>
        public relatedProcess relatedProcess
        {
            set { relatedProcess_ = value; }
            get { return relatedProcess_; }
        }
    }
    #region BPM表单字段属性项

    /// <summary>
    /// 表单字段
    /// </summary>
    public class field
    {
        private string id_;

        /// <summary>
        /// 用于标识表单的字段
        /// </summary>
        public string id
        {
            set { id_ = value; }
            get { return id_; }
        }

        private string name_;
        /// <summary>
        /// 表单字段显示名称
        /// </summary>
        public string name
        {
            set { name_ = value; }
            get { return name_; }
        }

        /// <summary>
        /// The value always travels as text. Numbers, dates, amounts and the JSON array text
        /// mentioned below are all formatted by the caller, and nothing here checks them.
        /// </summary>
        private string value_;

        /// <summary>
        /// 表单的填入值
        /// 注：如果complier=3，可传入jsonArray字符串用于传输表单关联数据
        /// </summary>
        public string value
        {
            set { value_ = value; }
            get { return value_; }
        }

        /// <summary>
        /// The type is stored as a string, not a number. Nothing here checks it against the codes
        /// listed below, so any string is accepted and passed on as given.
        /// </summary>
        private string type_;

        /// <summary>
        /// 字段类型
        ///  1:文本     decimal
        ///  2：带小数  string
        ///  3：大文本  string
        ///  4：整数        int
        ///  5：日期        date
        ///  6：日期时间    datetime
        ///  7：附件   open
        ///  8：图片   open
        ///  9：复选框 enum
        /// 10：枚举框 enum
        /// 11：列表   list
        /// 12：链接文字     open
        /// 13：融元流程跳转（打开其他融元流程、BPM流程）  RYBPMProcess
        /// 14：客户端控件     clientcontrol
        /// 15：金额格式   datamoney (2，2 字符串传金额)
        /// 29：webUploader
        /// c#补充类型：datetime----时间（年月日时分）
        /// </summary>
        public string type
        {
            set { type_ = value; }
            get { return type_; }
        }

        /// <summary>
        /// The display type is also a free string with no range check. A code outside the list
        /// below is stored and sent without complaint.
        /// </summary>
        private string displayType_;

        /// <summary>
        /// 显示类型
        /// 1：文本        文本框     查看、编辑、必填，如
        ///                                <field id="" name="testInput" value="123" type="1" displayType="editrequired"></field>
        /// 2：多行文本    文本域       查看、编辑、必填，如同上
        /// 3：复选框      radio           编辑、必填、查看
        /// 4：复选框      checkbox        编辑、必填、查看
        /// 5：枚举下拉框  dropdownlist    编辑、必填、查看
        /// 6：枚举列表    listbox         编辑、必填、查看
        /// 7：0—1 单选框  radio           编辑、查看
        /// 8：0—1 复选框  checkbox        编辑、查看
        /// 9：日期        编辑、必填、查看    如：<input id="date1" class="inputDate" /> 
        /// 10：日期时间      编辑、必填、查看、搜索、日期区间，如：查看：yyyy年MM月dd日 ==> <input id="date1" class="inputDateTime" disabled="disabled" />，编辑：yyyy-MM-dd HH:mm ==> <input id="date1" class="inputDateTime" />
        /// 11：html文件      查看、编辑，librabrowser.do编辑器：<input type="file" name="html" id="html" class="inputFile" />

        /// 普通附件操作（未加入上传队）
        /// 12：添加文件      查看、编辑    加入附件，非安全设定，且查看时不附加属性disabled
        /// 13：删除文件      编辑专用  
        /// 14：上传文件      编辑专用  
        /// 15：修复文件      编辑专用  
        /// 带上传队的多文件上传插件（webuploader上传）
        /// 16：上传队        编辑专用  
        /// 17：查看文件      查看专用  
        /// 18：文件上传      查看、编辑  
        /// 超链接操作
        /// 19：添加链接      查看、编辑    如：在线档案下载<hr4type type="19" field="d" prefix="" suffix="" title=""/>

        /// 只读属性
        /// 20：显示日期      查看专用      如：<input id="date1" class="inputDate"                disabled="disabled"  /> 
        /// 21：显示日期时间  查看专用      如：<input id="date1" class="inputDateTime"            disabled="disabled"  /> 
        /// 22：显示html文件  查看专用      不展示，如：<input type="file" name="html" id="html" class="inputFile" disabled="disabled" /> 
        /// 23：显示附件      查看专用
        /// 24：显示文件      查看专用
        /// 25：解除webuploader
        /// 26：图片点击翻转专用
        /// 27：NumberInput
        /// 28：dropdownlist2
        /// 29：带查看功能的上传队
        /// 30：上传文件，webuploader的列表类型，包含缩略图形式
        /// 31：正常图片列表
        /// </summary>
        public string displayType
        {
            set { displayType_ = value; }
            get { return displayType_; }
        }

        /// <summary>
        /// The length is a string, not an int, and is never parsed or compared with the length of
        /// value here.
        /// </summary>
        private string length_;

        /// <summary>
        /// 字段长度
        /// </summary>
        public string length
        {
            set { length_ = value; }
            get { return length_; }
        }

        /// <summary>
        /// A free string with no fixed set of values enforced in this class.
        /// </summary>
        private string modifyStatus_;

        /// <summary>
        /// 字段修改状态
        /// </summary>
        public string modifyStatus
        {
            set { modifyStatus_ = value; }
            get { return modifyStatus_; }
        }
    }

    /// <summary>
    /// ListItem的打印控制
    /// </summary>
    public class lists
    {
        /// <summary>
        /// In items, each outer entry is one row of the grid and each inner array holds that row's
        /// fields. The array is jagged, so rows may hold different numbers of fields, and any row
        /// may be null.
        /// </summary>
        private string listId_;

        /// <summary>
        /// GridView ID
        /// </summary>
        public string listId
        {
            set { listId_ = value; }
            get { return listId_; }
        }

        private string listName_;

        /// <summary>
        /// GridView Name
        /// </summary>
        public string listName
        {
            set { listName_ = value; }
            get { return listName_; }
        }

        /// <summary>
        /// ListItem 集合
        /// </summary>
        private field[][] items_;

        /// <summary>
        /// ListItem 集合
        /// </summary>
        public field[][] items
        {
            set { items_ = value; }
            get { return items_; }
        }
    }

    /// <summary>
    /// Metadata for one attached file. Every member, including fileId and uploadUserId, is a
    /// string. None is checked, so an attachment can exist with no URL or id.
    /// </summary>
    public class attachment
    {
        private string fileId_;

        /// <summary>
        /// 附件Id
        /// </summary>
        public string fileId
        {
            set { fileId_ = value; }
            get { return fileId_; }
        }

        private string fileName_;

        /// <summary>
        /// 附件名称
        /// </summary>
        public string fileName
        {
            set { fileName_ = value; }
            get { return fileName_; }
        }

        private string fileType_;

        /// <summary>
        /// 附件类型
        /// </summary>
        public string fileType
        {
            set { fileType_ = value; }
            get { return fileType_; }
        }

        private string fileUrl_;

        /// <summary>
        /// 附件下载URL
        /// </summary>
        public string fileUrl
        {
            set { fileUrl_ = value; }
            get { return fileUrl_; }
        }

        private string uploadUserId_;

        /// <summary>
        /// 附件上传人
        /// </summary>
        public string uploadUserId
        {
            set { uploadUserId_ = value; }
            get { return uploadUserId_; }
        }

        private string uploadUserName_;

        /// <summary>
        /// 附件上传人名称
        /// </summary>
        public string uploadUserName
        {
            set { uploadUserName_ = value; }
            get { return uploadUserName_; }
        }

        private string modifyStatus_;

        /// <summary>
        /// 附件修改状态
        /// </summary>
        public string modifyStatus
        {
            set { modifyStatus_ = value; }
            get { return modifyStatus_; }
        }
    }

    /// <summary>
    /// 关联流程实例
    /// </summary>
    public class relatedProcess
    {
        /// <summary>
        /// 是否关联  
        /// 1：是  
        /// 0：否    如果为 0, items 将不起作用
        /// </summary>
        private string IsRelatedProcinstId_;
        /// <summary>
        /// A "1"/"0" flag held as a string rather than a bool. Any other text is stored as given,
        /// and its effect depends on the receiver.
        /// </summary>
        public string IsRelatedProcinstId
        {
            set { IsRelatedProcinstId_ = value; }
            get { return IsRelatedProcinstId_; }
        }

        /// <summary>
        /// The related instance ids are ints, while ids elsewhere in these classes are strings. An
        /// id above 2,147,483,647, or one that is not numeric, cannot be placed here.
        /// </summary>
        private int[] items_;
        public int[] items
        {
            set { items_ = value; }
            get { return items_; }
        }
    }
    #endregion


    #region BPM接收HR请求后，反馈HR的格式
    /// <summary>
    /// Reply shape returned to HR. Both members are plain strings that stay null until set, and the
    /// meaning of status is not fixed by this class.
    /// </summary>
    public class ResponseMessage
    {
        private string status_;
        public string status
        {
            set { status_ = value; }
            get { return status_; }
        }
        private string message_;
        public string message
        {
            set { message_ = value; }
            get { return message_; }
        }
    }
    #endregion

}
