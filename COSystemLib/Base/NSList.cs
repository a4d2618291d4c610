using System.Collections.Generic;

namespace COSystemLib.Base
{
    /// <summary>
    /// 实体列表
    /// </summary>
    public class NSList<T> : List<T>
    {
    }
}
