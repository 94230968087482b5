using net.syreRa.Helper;
using syreRa.Redis.Extension;

namespace net.syreRa.WebApi.Repository
{
    /// <summary>
    /// 事件服务：将事件数据以 JSON 追加到以事件 key 命名的 Redis 列表
    /// </summary>
    public class EventService(RedisClient redisClient)
    {
        /// <summary>
        /// 触发事件
        /// </summary>
        /// <param name="key">事件 key</param>
        /// <param name="data">事件数据</param>
        /// <returns></returns>
        public Task FireAsync(string key, object data) => redisClient.EnqueueAsync(key, data.ToJson());
    }
}
