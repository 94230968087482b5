using System.Security.Claims;

namespace net.syreRa.WebApi.Helper
{
    /// <summary>
    /// An anonymous request and a non-numeric id both give 0, so 0 cannot stand for a real user.
    /// </summary>
    public static class ControllerHelper
    {
        /// <summary>
        /// 从 NameIdentifier 声明获取当前登录用户的 id
        /// </summary>
        /// <param name="httpContext">http 上下文</param>
        /// <returns>用户 id，未登录或不是数字时返回 0</returns>
        public static int GetCurrentUserId(HttpContext httpContext)
            => int.TryParse(httpContext.User.FindFirstValue(ClaimTypes.NameIdentifier), out var userId) ? userId : 0;
    }
}
