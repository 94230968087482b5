using System;
using System.Linq;

namespace net.syreRa.Models.Request
{
    /// <summary>
    /// 常见的搜索请求
    /// </summary>
    public class SearchRequest
    {
        #region 搜索相关字段

        /// <summary> 查询关键字 </summary>
        public string Key { get; set; }
        /// <summary> request id or other id </summary>
        public string RequestId { get; set; }

        /// <summary> 分页页码
        /// 从 1 开始
        /// </summary>
        public int? Page { get; set; } = 1;

        /// <summary> 每页大小 </summary>
        public int? PageSize { get; set; } = 10;
        #endregion
        /// <summary>
        /// 计算并获取跳过的记录条数，用于分页的记录偏移量
        /// </summary>
        /// <returns>计算后的跳过记录数</returns>
        public int Skip()
        {
            // 确保页码至少为1
            var page = Math.Max(1, Page ?? 1);

            // 确保每页大小至少为1，然后与跳过的页数相乘得到需要跳过的总记录数
            return (page - 1) * Math.Max(1, PageSize ?? 10);
        }

        /// <summary>
        /// 获取每页的记录数限制
        /// 该方法确保返回的页面大小参数有效，避免了空值和过小的页面大小导致的问题
        /// </summary>
        /// <returns>每页的记录数，默认为10，至少为1</returns>
        public int GetLimit()
        {
            // 检查页面大小参数是否有值，如果没有，则使用默认值10
            return Math.Max(1, PageSize ?? 10);
        }

        /// <summary>
        /// 修正参数
        /// </summary>
        public void FixParameter()
        {
            //排除问题
            if (Key != null) Key = Key.Trim();
            // Null stays null. A value of only whitespace trims to an empty string, not null.
            if (RequestId != null) RequestId = RequestId.Trim();
        }
    }

    /// <summary> 根据日期范围搜索的请求 </summary>
    public class SearchByDateRangeRequest : SearchRequest
    {
        /// <summary> 开始时间 </summary>
        public long? Begin { get; set; } = null;
        /// <summary> 结束时间 </summary>
        public long? End { get; set; } = null;
    }
}
