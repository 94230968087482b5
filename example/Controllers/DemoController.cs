/*
 * Demonstrates the web layer one action at a time: paging a search, validating search conditions,
 * running a signed task request, reporting the caller's id and permission flags, an obsolete
 * action, an action that throws, and echoing a plain-text body. Success, BadRequest, UserId and
 * the permission helpers are inherited from BaseController. ApiCallerSettings supplies the
 * per-service secrets for signature checks.
 */
using Microsoft.AspNetCore.Mvc;
using net.syreRa.Models.FilterCondition;
using net.syreRa.Models.Request;
using net.syreRa.WebApi.Configurations;
using net.syreRa.WebApi.Controller;
using net.syreRa.WebApi.Repository;

namespace Example.Controllers
{
    /// <summary>
    /// 示例控制器，每个动作演示 Web 层的一项功能
    /// </summary>
    [Route("api/[controller]")]
    public class DemoController(IAuthorizationRepository authorizationRepository, ApiCallerSettings apiCallerSettings, ILogger<BaseController> logger)
        : BaseController(authorizationRepository, logger)
    {
        /// <summary> 任务请求的数据 </summary>
        public class TaskPayload
        {
            public string? Name { get; set; }
            public int Count { get; set; }
        }

        /// <summary> 分页搜索 </summary>
        [HttpGet("search")]
        public IActionResult Search([FromQuery] SearchByDateRangeRequest request)
        {
            // FixParameter runs before any value is read back, so the response shows the
            // normalized request.
            request.FixParameter();
            return Success(new { request.Key, request.Begin, request.End, skip = request.Skip(), limit = request.GetLimit() });
        }

        /// <summary> 高级搜索条件 </summary>
        [HttpPost("conditions")]
        public IActionResult Conditions([FromBody] ConditionItem condition)
            => condition.IsValid() ? Success(condition) : BadRequest(nameof(condition), condition, "无效的搜索条件");

        /// <summary> 验签的任务请求，密钥为 TaskKey 对应服务的 TokenSecret </summary>
        [HttpPost("task")]
        public async Task<IActionResult> RunTask([FromQuery] TaskRequest request)
        {
            // The first service whose Name equals TaskKey supplies the secret. A null Services
            // list, no match or a null TokenSecret all leave secret null.
            var secret = apiCallerSettings.Services?.FirstOrDefault(s => s.Name == request.TaskKey)?.TokenSecret;
            if (secret == null) return Unauthorized();
            // Per the tests, the returned code is 200 with the parsed payload, 401 for a wrong
            // sign, or 400 for a missing field or a non-JSON body. StatusCode passes it through
            // unchanged.
            var (httpCode, result) = await request.IsValidAndParse<TaskPayload>(Request, secret);
            return StatusCode(httpCode, result);
        }

        /// <summary> 当前用户及其权限 </summary>
        [HttpGet("me")]
        public async Task<IActionResult> Me() => Success(new
        {
            UserId,
            IsSystemUser,
            isAdmin = await IsAdminAsync(),
            isBackUser = await IsBackUserAsync(),
            hasPermission = await CheckUserPermissionAsync(UserId, ControllerContext.ActionDescriptor.ControllerName, ControllerContext.ActionDescriptor.ActionName),
        });

        /// <summary> 已过期的动作 </summary>
        [Obsolete("请使用 search")]
        [HttpGet("old")]
        public IActionResult Old() => Success();

        /// <summary> 抛出异常的动作 </summary>
        [HttpGet("fail")]
        public IActionResult Fail() => throw new InvalidOperationException("演示异常");

        /// <summary> 原样返回 text/plain 请求体 </summary>
        [HttpPost("echo")]
        public IActionResult Echo([FromBody] string text) => Success(text);
    }
}
