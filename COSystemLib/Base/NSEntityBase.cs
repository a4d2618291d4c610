namespace COSystemLib.Base
{
    /// <summary>
    /// 实体基类
    /// </summary>
    public class NSEntityBase
    {
    }
}
