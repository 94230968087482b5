using System.Text.Json;

namespace net.syreRa.Helper
{
    /// <summary>
    /// JSON 序列化扩展方法，使用 Web 默认设置（驼峰命名、不区分大小写）
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// Used only for writing. It adds public fields to the Web defaults, so tuples and
        /// field-only types are not written out as empty objects.
        /// </summary>
        private static readonly JsonSerializerOptions WriteOptions = new(JsonSerializerDefaults.Web) { IncludeFields = true };

        /// <summary>
        /// 尝试将 JSON 字符串反序列化为指定类型
        /// </summary>
        /// <typeparam name="T">目标类型</typeparam>
        /// <param name="json">JSON 字符串</param>
        /// <param name="result">反序列化结果</param>
        /// <returns>JSON 格式正确且结果不为空时返回 true</returns>
        public static bool TryDeserialize<T>(this string json, out T result)
        {
            try
            {
                // Reading uses the plain Web options, so public fields written by ToJson are not
                // read back.
                result = JsonSerializer.Deserialize<T>(json, JsonSerializerOptions.Web);
            }
            catch (JsonException)
            {
                result = default;
            }
            // The JSON literal null parses without error but still gives false.
            return result != null;
        }

        /// <summary>
        /// 将对象序列化为 JSON 字符串，包含公共字段
        /// </summary>
        /// <param name="obj">对象</param>
        /// <returns>JSON 字符串</returns>
        public static string ToJson(this object obj)
            => JsonSerializer.Serialize(obj, WriteOptions);
    }
}
