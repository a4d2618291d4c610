namespace COSystemLib.Tools.ESBEntity
{
    /// <summary>
    /// 接口应答：NWRespCode 应答码，NWErrMsg 错误信息
    /// </summary>
    public class ResponseData
    {
        public string NWRespCode { get; set; }

        public string NWErrMsg { get; set; }
    }
}
