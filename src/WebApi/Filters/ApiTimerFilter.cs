/*
 * Times each controller action and fires the result to an event service under the ApiLogger key.
 * OnActionExecuting records the UTC start and starts the stopwatch; OnActionExecuted stops it and
 * fires an EventData without awaiting. The two calls share the begin and Timer fields, so they
 * must run in that order on the same instance.
 */
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using net.syreRa.WebApi.Repository;
using System.Diagnostics;

namespace net.syreRa.WebApi.Filters
{
    public class ApiTimerFilter(EventService eventService) : IActionFilter
    {
        private readonly EventService eventService = eventService;
        public const string EventKey = "ApiLogger";

        public void OnActionExecuted(ActionExecutedContext context)
        {
            Timer.Stop();
            var actionDescriptor = (ControllerActionDescriptor)context.ActionDescriptor;

            _ = eventService.FireAsync(EventKey, new EventData
            {
                Service = GetService(actionDescriptor.DisplayName?.Trim()),
                Controller = actionDescriptor.ControllerName,
                Action = actionDescriptor.ActionName,
                DisplayName = actionDescriptor.DisplayName,
                Route = actionDescriptor.AttributeRouteInfo?.Template ?? string.Empty,
                Start = begin,
                Elapsed = Timer.Elapsed
            });
        }
        /// <summary>
        /// Returns the text between the first '(' and the last character. For
        /// "Api.UserController.Get (WebApi)" it skips to "WebApi)" and drops the final ')', giving
        /// "WebApi". Null or blank input gives an empty string, and input with no '(' or a leading
        /// '(' is returned unchanged.
        /// </summary>
        private static string GetService(string str)
        {
            if (string.IsNullOrWhiteSpace(str)) return string.Empty;

            var index = str.IndexOf('(');
            if (index > 0)
            {
                str = str[++index..];
                return str[0..^1];
            }
            return str;
        }



        private readonly Stopwatch Timer = new();
        private DateTime begin;

        public void OnActionExecuting(ActionExecutingContext context)
        {
            begin = DateTime.UtcNow;
            Timer.Start();
        }


        public struct EventData
        {
            public string Service;
            public string Controller;
            public string Action;
            public string DisplayName;
            public string Route;
            public DateTime Start;
            public TimeSpan Elapsed;

        }
    }
}
