using System;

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

        /// <summary>
        /// 执行 work：成功 Code 为 100，ReturnData 为其结果；异常时 Code 为 -100，Summary 为异常信息
        /// </summary>
        internal static ReturnCode Of(Func<object> work)
        {
            ReturnCode rc = new ReturnCode();
            try
            {
                rc.ReturnData = work();
                rc.Code = 100;
                rc.Summary = "执行成功";
            }
            catch (Exception ex)
            {
                rc.Code = -100;
                rc.Summary = ex.Message;
                rc.Message = ex.Message;
            }
            return rc;
        }
    }
}
