/*
 * Global exception filter that logs any unhandled action exception through a logger taken from the
 * request's services and replaces the result with a fixed JSON error body.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace net.syreRa.WebApi.Filters
{
    internal class ExceptionFilterAttribute : Microsoft.AspNetCore.Mvc.Filters.ExceptionFilterAttribute
    {

        public override void OnException(ExceptionContext context)
        {

            // 异常详情只写入日志，不返回给调用方
            context.HttpContext.RequestServices.GetRequiredService<ILogger<ExceptionFilterAttribute>>().LogError(context.Exception, "未处理的异常");
            // OkObjectResult serves only to carry the body; setting StatusCode replaces its
            // default 200 with 500.
            context.Result = new OkObjectResult(new { success = false, code = StatusCodes.Status500InternalServerError, message = "服务错误" })
            {
                StatusCode = StatusCodes.Status500InternalServerError
            };

        }
    }
}
