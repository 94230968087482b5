/*
 * Reports calls to controller actions marked [Obsolete]. Before the action runs, it writes the
 * display name and the obsolete message to the console and queues a JSON record with time, route
 * and display name on Redis. After the action, it adds an obsolete response header. Actions
 * without the attribute pass through untouched.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using net.syreRa.Helper;
using System.Reflection;
using syreRa.Redis.Extension;

namespace net.syreRa.WebApi.Filters
{
    public class ObsoleteActionFilter(RedisClient redisClient) : IActionFilter
    {
        RedisClient redisClient = redisClient;


        public void OnActionExecuted(ActionExecutedContext context)
        {
            var actionDescriptor = (ControllerActionDescriptor)context.ActionDescriptor;

            var obsoleteAttr = actionDescriptor.MethodInfo.GetCustomAttribute<ObsoleteAttribute>();
            if (obsoleteAttr != null)
            {
                context.HttpContext.Response.Headers.Append("obsolete", "obsolete");
            }
        }

        public void OnActionExecuting(ActionExecutingContext context)
        {
            var actionDescriptor = (ControllerActionDescriptor)context.ActionDescriptor;

            var obsoleteAttr = actionDescriptor.MethodInfo.GetCustomAttribute<ObsoleteAttribute>();
            if (obsoleteAttr == null) return;
            Console.WriteLine(context.ActionDescriptor.DisplayName + " 过期：" + obsoleteAttr.Message);

            // The queue key for controller User, action Get and method GetAsync would be
            // ObsoleteApi:User:Get(GetAsync); the enqueue is not awaited.
            _ = redisClient.EnqueueAsync($"ObsoleteApi:{actionDescriptor.ControllerName}:{actionDescriptor.ActionName}({actionDescriptor.MethodInfo.Name})", new
            {
                Date = DateTime.UtcNow,
                Route = actionDescriptor.AttributeRouteInfo?.Template,
                actionDescriptor.DisplayName
            }.ToJson());

        }
    }
}
