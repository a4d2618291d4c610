namespace COSystemLib.Base
{
    /// <summary>
    /// 数据操作的返回结果：Code 大于 0 成功（DataSource 成功为 100），小于 0 失败，Summary 为说明
    /// </summary>
    public class ReturnCode
    {
        public int Code { get; set; }

        public string Summary { get; set; } = string.Empty;

        public string Message { get; set; } = string.Empty;

        /// <summary>
        /// 附带的数据：执行语句影响的行数、HTTP 应答内容
        /// </summary>
        public object ReturnData { get; set; }
    }
}
