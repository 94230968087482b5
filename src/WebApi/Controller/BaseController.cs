/*
 * Gives API controllers a shared base with caller identity helpers, permission and role checks
 * that forward to an authorization repository, and builders for a JSON envelope with success,
 * data, message and code fields. Controllers built with the logger-only constructor get no
 * repository, so every permission or role check then throws. The Error helpers answer HTTP 200
 * with success false, while a null result passed to Success<T> answers HTTP 500.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using net.syreRa.Models.json;
using net.syreRa.WebApi.Helper;
using net.syreRa.WebApi.Repository;
using System.Threading.Tasks;

namespace net.syreRa.WebApi.Controller
{
    public abstract class BaseController : ControllerBase
    {
        protected BaseController(Microsoft.Extensions.Logging.ILogger<BaseController> logger) => Logger = logger;
        /// <summary>
        /// Yields an empty string when the connection has no remote address, so callers never get
        /// null.
        /// </summary>
        protected string IpAddress => Request.HttpContext.Connection.RemoteIpAddress?.ToString() ?? string.Empty;
        protected Microsoft.Extensions.Logging.ILogger Logger { get; }

        public IAuthorizationRepository AuthorizationRepository { get; }
        /// <summary>
        /// Chains to the logger constructor first, then stores the repository that the permission
        /// and role checks below depend on.
        /// </summary>
        protected BaseController(IAuthorizationRepository authorizationRepository, Microsoft.Extensions.Logging.ILogger<BaseController> logger) : this(logger)
        {
            AuthorizationRepository = authorizationRepository;
        }

        protected virtual int UserId
        {
            get
            {
                var userid = ControllerHelper.GetCurrentUserId(HttpContext);
                // An id of zero or below falls back to 1, so the parameterless role checks always
                // pass a positive id; for example, 0 from the helper yields 1.
                return userid > 0 ? userid : 1;
            }
        }

        /// <summary>
        /// True only when the identity's name equals this exact literal; a missing identity gives
        /// false.
        /// </summary>
        protected bool IsSystemUser => HttpContext.User.Identity?.Name == "ThisIsSystemUser";
        protected async Task<bool> IsSystemUserAsync()
        {
            return await Task.FromResult(true);
        }
        protected async Task<bool> CheckUserPermissionAsync(int userId, string controller, string action, string permissionKey = "A")
        {
            // Throws when the logger-only constructor was used; the same guard repeats in each
            // check below. permissionKey defaults to "A" and is passed through unchanged.
            if (AuthorizationRepository == null) throw new NullReferenceException("未初始化AuthorizationRepository");
            return await AuthorizationRepository.CheckUserPermissionAsync(userId, controller, action, permissionKey);
        }

        protected async Task<bool> IsBackUserAsync()
        {
            if (AuthorizationRepository == null) throw new NullReferenceException("未初始化AuthorizationRepository");
            // Checks the id from UserId, so a request with no resolvable user is checked as id 1.
            return await AuthorizationRepository.IsBackUserAsync(UserId);
        }
        protected async Task<bool> IsBackUserAsync(int userId)
        {
            if (AuthorizationRepository == null) throw new NullReferenceException("未初始化AuthorizationRepository");
            return await AuthorizationRepository.IsBackUserAsync(userId);
        }
        protected async Task<bool> IsAdminAsync()
        {
            if (AuthorizationRepository == null) throw new NullReferenceException("未初始化AuthorizationRepository");
            return await AuthorizationRepository.IsAdminAsync(UserId);
        }
        protected async Task<bool> IsAdminAsync(int userId)
        {
            if (AuthorizationRepository == null) throw new NullReferenceException("未初始化AuthorizationRepository");
            return await AuthorizationRepository.IsAdminAsync(userId);
        }

        protected IActionResult Success() => Ok(new { success = true });
        protected IActionResult Success<T>(T result)
        {
            // A null result is reported as a server failure with HTTP 500 rather than as an empty
            // success.
            if (result == null)
            {
                return StatusCode(
                    StatusCodes.Status500InternalServerError,
                    new { success = false, message = "服务错误" }
                );
            }

            return Ok(new
            {
                success = true,
                data = result
            });
        }

        protected IActionResult BadRequest<T>(string paramName, T rawValue, string errorMessage)
        {
            // Puts the failing parameter, its raw value and the message into a one-element Data
            // array under a fixed message, with 400 as both the HTTP status and Code.
            return BadRequest(new ResponseData<object>
            {
                Success = false,
                Code = StatusCodes.Status400BadRequest,
                Message = "输入参数错误",
                Data = new[] { new
                {
                  param = paramName,
                  rawValue,
                  message = errorMessage
                } }
            });
        }

        protected IActionResult Error<T>(ResponseData<T> responseData)
        {
            // Only Message and Code are copied; any Data on the response is dropped, and the HTTP
            // status stays 200.
            return Ok(new
            {
                success = false,
                message = responseData.Message,
                code = responseData.Code
            });
        }
        protected IActionResult Error(ResponseData responseData)
        {
            return Ok(new
            {
                success = false,
                message = responseData.Message,
                code = responseData.Code
            });
        }
        /// <summary>
        /// code defaults to -1 when the caller gives none.
        /// </summary>
        protected IActionResult Error(string message, int code = -1)
        {
            return Ok(new
            {
                success = false,
                message,
                code
            });
        }

        protected async Task<IActionResult> NotImplementedAsync()
        {
            // The 404 goes only into the body's code field; the HTTP status stays 200 through
            // ErrorAsync.
            return await ErrorAsync("未实现", StatusCodes.Status404NotFound);
        }

        protected async Task<IActionResult> ErrorAsync(string message, int code = -1)
        {
            // Task.Delay(0) completes at once; the body is built the same way as in Error(string,
            // int).
            await Task.Delay(0);
            return Ok(new
            {
                success = false,
                message,
                code
            });
        }
    }
}
