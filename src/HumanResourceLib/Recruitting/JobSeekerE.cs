/*
 * Interview-notice entity holding a caller number and a call time, each a plain field exposed
 * through a get/set property with no checks.
 */
using System;
using COSystemLib.Base;

namespace HumanResourceLib.Recruitting
{

    /// <summary>
    /// 面试通知
    /// </summary>
    public class JobSeekerE : NSEntityBase
    {
        private string _callerNum;
        private DateTime _callTime;

        /// <summary>
        /// 主叫号码
        /// </summary>
        public string CallerNum
        {
            get { return _callerNum; }
            set { _callerNum = value; }
        }

        /// <summary>
        /// 呼叫时间
        /// </summary>
        public DateTime CallTime
        {
            get { return _callTime; }
            set { _callTime = value; }
        }

    }
}
