namespace net.syreRa.Models.FilterCondition
{
    /// <summary>
    /// 搜索条件范围，用于限制搜索条件的作用范围
    /// </summary>
    public class ConditionRange
    {
    }
}
