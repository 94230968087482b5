/*
 * Short-circuits an action whose model state is invalid by setting a 400 result, so the action
 * never runs. The body lists each invalid entry's key, the raw value the caller sent, and its
 * error messages joined by semicolons.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using net.syreRa.Models.json;

namespace net.syreRa.Filters
{
    /// <summary>
    /// 模型绑定失败时，以 400 和输入参数错误的响应结束请求
    /// </summary>
    public class ValidationFilter : IActionFilter
    {
        public void OnActionExecuting(ActionExecutingContext context)
        {
            if (context.ModelState.IsValid) return;
            // Only entries whose state is Invalid are listed, so fields that bound correctly stay
            // out of the body.
            context.Result = new BadRequestObjectResult(new ResponseData<object>
            {
                Success = false,
                Code = StatusCodes.Status400BadRequest,
                Message = "输入参数错误",
                Data = context.ModelState
                    .Where(s => s.Value!.ValidationState == ModelValidationState.Invalid)
                    .Select(s => new
                    {
                        param = s.Key,
                        rawValue = s.Value!.AttemptedValue,
                        message = string.Join(";", s.Value.Errors.Select(e => e.ErrorMessage))
                    }).ToArray()
            });
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {
        }
    }
}
