/*
 * Builds the example service: configuration classes are bound and registered, and a global
 * AuthorizeFilter makes every MVC action require an authenticated user. The /login endpoint issues
 * bearer tokens after checking the password hash of the named user. A RedisClient singleton is
 * built from the Redis connection string, and Swagger documents the bearer scheme.
 */
using Example;
using Microsoft.AspNetCore.Authentication.BearerToken;
using Microsoft.AspNetCore.Identity;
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
// A filter without a policy only demands an authenticated user, so /api/Demo routes answer 401
// without a token. The minimal-API /login endpoint is outside MVC filters.
_ = builder.Services.Configure<MvcOptions>(options => options.Filters.Add(new AuthorizeFilter()));
_ = builder.Services.AddSingleton(_ => new RedisClient(builder.Configuration.GetConnectionString("Redis")!));
// Resolves to the AuthorizationSettings singleton registered by AddAutoLoadConfigurations, so
// permission queries read the same bound lists that login reads.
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
// Authentication runs before authorization so the bearer token has set the user before access is
// checked.
_ = app.UseAuthentication();
_ = app.UseAuthorization();
_ = app.UseSwagger();

// 登录：核对用户名与密码后签发带有 NameIdentifier 与 Name 声明的 bearer token
_ = app.MapPost("/login", (LoginRequest login, AuthorizationSettings settings) =>
    settings.Users.FirstOrDefault(u => u.Name == login.Name) is { } user
    && new PasswordHasher<AuthorizationSettings.User>().VerifyHashedPassword(user, user.PasswordHash, login.Password ?? string.Empty) != PasswordVerificationResult.Failed
        ? Results.SignIn(
            new ClaimsPrincipal(new ClaimsIdentity(
                [new Claim(ClaimTypes.NameIdentifier, user.Id.ToString()), new Claim(ClaimTypes.Name, user.Name)],
                BearerTokenDefaults.AuthenticationScheme)),
            authenticationScheme: BearerTokenDefaults.AuthenticationScheme)
        : Results.Unauthorized());
_ = app.MapControllers();

app.Run();

/// <summary> 登录请求 </summary>
record LoginRequest(string Name = "", string Password = "");
