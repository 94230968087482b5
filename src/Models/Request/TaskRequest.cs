/*
 * Checks a signed task call and can also parse its body. IsValidAsync first requires Sign, Noise,
 * TaskKey and a non-zero Time. It then reads the whole request body as UTF-8 text and compares
 * Sign with the MD5Encrypt result of a string built from TaskKey, Time, the secret, the body, the
 * secret again and Noise. IsValidAndParse runs that check, deserializes the same body string into
 * T, and maps each outcome to an HTTP status.
 */
using Microsoft.AspNetCore.Http;
using net.syreRa.Helper;
using net.syreRa.Models.json;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace net.syreRa.Models.Request
{
    public class TaskRequest
    {
        /// <summary> 验签 </summary>
        public string Sign { get; set; } = null;
        /// <summary> 时间戳 </summary>
        public long Time { get; set; }

        /// <summary> 随机小数 </summary>
        public string Noise { get; set; } = null;

        /// <summary> 任务key </summary>
        public string TaskKey { get; set; } = null;

        /// <summary>
        /// 校验工具函数
        /// </summary>
        /// <param name="httpRequest">http请求</param>
        /// <param name="secret">验签密钥</param>
        /// <returns>http状态码与解析结果</returns>
        public async Task<(int httpCode, ResponseData<T> result)> IsValidAndParse<T>(HttpRequest httpRequest, string secret)
        {
            // The body text comes back in result.Data, so it is parsed from that string and not
            // read from the stream again.
            var (httpCode, result) = await IsValidAsync(httpRequest, secret);
            // Passing the failed result keeps its message, but the wrapped Code becomes -1. The
            // HTTP status travels separately in httpCode.
            if (!result.Success)
                return (httpCode, ResponseData<T>.Error(result));
            var body = result.Data;
            if (!body.TryDeserialize<T>(out T req))
                return (StatusCodes.Status400BadRequest, ResponseData<T>.Error("参数错误"));
            return (StatusCodes.Status200OK, ResponseData<T>.Ok(req));
        }

        /// <summary>
        /// 校验工具函数
        /// </summary>
        /// <param name="httpRequest">http请求</param>
        /// <returns>是否成功</returns>
        public async Task<(int httpCode, ResponseData<string> result)> IsValidAsync(HttpRequest httpRequest, string secret)
        {
            // A Time of 0 counts as missing, the same as a blank string field.
            if (string.IsNullOrWhiteSpace(Sign)
                || string.IsNullOrWhiteSpace(Noise)
                || Time == 0
                || string.IsNullOrWhiteSpace(TaskKey))
                return (StatusCodes.Status400BadRequest, ResponseData.Error("参数错误"));
            string body = string.Empty;
            try
            {
                using MemoryStream ms = new();
                await httpRequest.Body.CopyToAsync(ms);
                // 将流的内容转换为字符串
                body = Encoding.UTF8.GetString(ms.ToArray());
            }
            catch (Exception ex)
            {
                // A failure while copying the stream is reported as 500 with the exception text.
                return (StatusCodes.Status500InternalServerError, ResponseData.Error(ex.Message));
            }

            if (string.IsNullOrWhiteSpace(body))
                return (StatusCodes.Status400BadRequest, ResponseData.Error("参数错误"));
            // Example: TaskKey "t", Time 5, secret "s", body "{}" and Noise "n" give the signed
            // string "t:5:s:{}:s:n".
            if (!CheckSign(this, body, secret))
                return (StatusCodes.Status401Unauthorized, ResponseData.Error("认证失败"));

            // ResponseData.Ok returns the untyped struct. The implicit conversion to
            // ResponseData<string> keeps Data because it is a string.
            return (StatusCodes.Status200OK, ResponseData.Ok(body));
        }

        /// <summary>
        /// 验签方法
        /// </summary>
        /// <param name="capTaskData"></param>
        /// <param name="body"></param>
        /// <returns></returns>
        internal static bool CheckSign(TaskRequest capTaskData, string body, string secret)
           => capTaskData.Sign == $"{capTaskData.TaskKey}:{capTaskData.Time}:{secret}:{body}:{secret}:{capTaskData.Noise}"
                .MD5Encrypt();
    }
}
