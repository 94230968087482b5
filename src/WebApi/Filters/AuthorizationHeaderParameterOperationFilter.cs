/*
 * Swashbuckle operation filter that marks secured endpoints in the generated OpenAPI document. An
 * action counts as secured when its filters include an AuthorizeFilter and none implements
 * IAllowAnonymousFilter. Only then does it gain 401 and 403 responses and a security requirement
 * that points at the Bearer scheme.
 */
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace net.syreRa.WebApi.Filters
{
    public class AuthorizationHeaderParameterOperationFilter : IOperationFilter
    {
        public void Apply(OpenApiOperation operation, OperationFilterContext context)
        {
            var filterDescriptors = context.ApiDescription.ActionDescriptor.FilterDescriptors;

            var hasAuthorize = filterDescriptors
                .Select(filterInfo => filterInfo.Filter)
                .Any(filter => filter is AuthorizeFilter);

            var allowAnonymous = filterDescriptors
                .Select(filterInfo => filterInfo.Filter)
                .Any(filter => filter is IAllowAnonymousFilter);

            if (hasAuthorize && !allowAnonymous)
            {
                // Parameters is created if absent, but nothing is added to it here.
                operation.Parameters ??= [];

                operation.Responses.Add("401", new OpenApiResponse { Description = "Unauthorized" });
                operation.Responses.Add("403", new OpenApiResponse { Description = "Forbidden" });

                operation.Security ??= [];
                // The scheme is a reference by the id "Bearer", so it resolves to the document's
                // scheme of that id; the empty array means no scopes are required.
                operation.Security.Add(new OpenApiSecurityRequirement
                {
                    [new OpenApiSecurityScheme
                    {
                        Reference = new OpenApiReference
                        {
                            Type = ReferenceType.SecurityScheme,
                            Id = "Bearer"
                        },
                        In = ParameterLocation.Header,
                        Name = "Authorization",
                        Type = SecuritySchemeType.ApiKey,
                    }] = Array.Empty<string>()
                });
            }
        }
    }
}
