using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace net.syreRa.WebApi.Filters
{
    internal class ExceptionFilterAttribute : Microsoft.AspNetCore.Mvc.Filters.ExceptionFilterAttribute
    {

        public override void OnException(ExceptionContext context)
        {

            context.Result = new OkObjectResult(new { success = false, code = StatusCodes.Status500InternalServerError, message = context.Exception.Message, error = context.Exception.StackTrace })
            {
                StatusCode = StatusCodes.Status500InternalServerError
            };

        }
    }
}
