// Stand-in for the maker's own Redis package syreRa.Redis.Extension, which no registry serves:
// only the members that this project calls, handed on to StackExchange.Redis.
using StackExchange.Redis;
using System.Threading.Tasks;

namespace syreRa.Redis.Extension
{
    /// <summary>
    /// Redis 客户端
    /// </summary>
    /// <param name="configuration">StackExchange.Redis 连接配置，例如 localhost:6379</param>
    public class RedisClient(string configuration)
    {
        private readonly IDatabase db = ConnectionMultiplexer.Connect(configuration).GetDatabase();

        /// <summary>
        /// 将值追加到列表尾部
        /// </summary>
        /// <param name="key">列表名称</param>
        /// <param name="value">值</param>
        /// <returns></returns>
        public Task EnqueueAsync(string key, string value) => db.ListRightPushAsync(key, value);
    }
}
