/*
 * Reads the history database's connection string; if that entry is absent, the getter throws
 * NullReferenceException.
 */
using System.Configuration;

namespace COSystemLib
{
    /// <summary>
    /// 配置文件中的设置
    /// </summary>
    public static class SysConfig
    {
        /// <summary>
        /// 历史库连接串（connectionStrings 中的 HistoryConnectionString）
        /// </summary>
        public static string HistoryConnectionString
        {
            get { return ConfigurationManager.ConnectionStrings["HistoryConnectionString"].ConnectionString; }
        }
    }
}
