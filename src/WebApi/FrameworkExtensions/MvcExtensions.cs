/*
 * Registers MVC for the API: global validation, exception and timing filters, JSON output that
 * omits null properties, the obsolete-action filter resolved from the container, a text/plain
 * input formatter and a UTF-8 XML output formatter. TextPlainInputFormatter lets string action
 * parameters take a raw text/plain body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Extensions.DependencyInjection;
using net.syreRa.Filters;
using net.syreRa.WebApi.Filters;
using net.syreRa.WebApi.Repository;
using System.Buffers;
using System.Text;
using ApiObsoleteActionFilter = net.syreRa.WebApi.Filters.ObsoleteActionFilter;

namespace net.syreRa.WebApi.FrameworkExtensions
{
    public static class MvcExtensions
    {
        public static IServiceCollection SetupMvc(this IServiceCollection services)
        {
            _ = services.AddControllers(option =>
              {
                  option.Filters.Add<ValidationFilter>();
                  option.Filters.Add<ExceptionFilterAttribute>();
                  option.Filters.Add<ApiTimerFilter>();
              }).AddJsonOptions(options =>
              {
                  options.JsonSerializerOptions.DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull;
                  // Values of an unknown declared type are handled as JsonNode.
                  options.JsonSerializerOptions.UnknownTypeHandling = System.Text.Json.Serialization.JsonUnknownTypeHandling.JsonNode;
              });

            _ = services.AddMvc(options =>
              {
                  // AddService resolves the filter from the container, which works because it is
                  // registered as a singleton below.
                  options.Filters.AddService<ApiObsoleteActionFilter>();
                  options.InputFormatters.Add(new TextPlainInputFormatter());
                  options.OutputFormatters.Add(new XmlSerializerOutputFormatter(new System.Xml.XmlWriterSettings { Encoding = Encoding.UTF8 }));
              });

            _ = services.AddSingleton<ApiObsoleteActionFilter>();
            // EventService is the constructor dependency that ApiTimerFilter needs.
            _ = services.AddSingleton<EventService>();
            return services;
        }
    }

    public class TextPlainInputFormatter : TextInputFormatter
    {
        public TextPlainInputFormatter()
        {
            SupportedMediaTypes.Add("text/plain");
            SupportedEncodings.Add(UTF8EncodingWithoutBOM);
            SupportedEncodings.Add(UTF16EncodingLittleEndian);
        }
        /// <summary>
        /// Only string parameters are bound by this formatter.
        /// </summary>
        protected override bool CanReadType(Type type) => type == typeof(string);

        public override async Task<InputFormatterResult> ReadRequestBodyAsync(InputFormatterContext context, Encoding encoding)
        {
            string data = string.Empty;
            // Not caring too much about performance here :)
            using (var streamReader = context.ReaderFactory(context.HttpContext.Request.Body, encoding))
            {
                // Reads the whole body with the encoding chosen for the request, either UTF-8
                // without BOM or UTF-16 little-endian.
                data = await streamReader.ReadToEndAsync();
            }
            return InputFormatterResult.Success(data);
        }
    }
}
