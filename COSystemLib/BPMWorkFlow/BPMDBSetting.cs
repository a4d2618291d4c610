using COSystemLib.Ado;

namespace COSystemLib.BPMWorkFlow
{
    /// <summary>
    /// BPM 工作流数据库的设置
    /// </summary>
    public static class BPMDBSetting
    {
        /// <summary>
        /// 有效的 BPM 工作流数据库名（系统参数 100801/2）
        /// </summary>
        public static string DBName
        {
            get { return new SystemParamValue().getParamValue("100801", "2"); }
        }
    }
}
