using Example;
using Microsoft.AspNetCore.Authentication.BearerToken;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Authorization;
using Microsoft.OpenApi.Models;
using net.syreRa.WebApi.Configurations;
using net.syreRa.WebApi.Filters;
using net.syreRa.WebApi.FrameworkExtensions;
using net.syreRa.WebApi.Repository;
using syreRa.Redis.Extension;
using System.Security.Claims;

var builder = WebApplication.CreateBuilder(args);

_ = builder.Services.AddAutoLoadConfigurations(builder.Configuration);
_ = builder.Services.SetupMvc();
_ = builder.Services.Configure<MvcOptions>(options => options.Filters.Add(new AuthorizeFilter()));
_ = builder.Services.AddSingleton(_ => new RedisClient(builder.Configuration.GetConnectionString("Redis")!));
_ = builder.Services.AddSingleton<IAuthorizationRepository>(sp => sp.GetRequiredService<AuthorizationSettings>());
_ = builder.Services.AddAuthentication(BearerTokenDefaults.AuthenticationScheme).AddBearerToken();
_ = builder.Services.AddSwaggerGen(options =>
{
    options.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme
    {
        In = ParameterLocation.Header,
        Name = "Authorization",
        Type = SecuritySchemeType.Http,
        Scheme = "bearer",
    });
    options.OperationFilter<AuthorizationHeaderParameterOperationFilter>();
});

var app = builder.Build();
_ = app.UseAuthentication();
_ = app.UseAuthorization();
_ = app.UseSwagger();

// 登录：签发带有 NameIdentifier 与 Name 声明的 bearer token
_ = app.MapPost("/login", (int userId, string name) => Results.SignIn(
    new ClaimsPrincipal(new ClaimsIdentity(
        [new Claim(ClaimTypes.NameIdentifier, userId.ToString()), new Claim(ClaimTypes.Name, name)],
        BearerTokenDefaults.AuthenticationScheme)),
    authenticationScheme: BearerTokenDefaults.AuthenticationScheme));
_ = app.MapControllers();

app.Run();
