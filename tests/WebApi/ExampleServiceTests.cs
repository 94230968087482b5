/*
 * Hosts the example service in memory through WebApplicationFactory and checks the web layer end
 * to end. It covers login and the global authorize filter, the /me flags, the 400 body for an
 * unbindable query value, logging into Redis lists, the 500 body for a thrown exception,
 * text/plain input, signed task requests answered as JSON or XML, condition validation and the
 * Swagger security markup. Redis tests delete their key first so only this call's entry can match.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace Tests.WebApi
{
    /// <summary>
    /// 通过示例服务测试 Web 层，需要 localhost:6379 上的 Redis
    /// </summary>
    public class ExampleServiceTests(WebApplicationFactory<Program> factory) : IClassFixture<WebApplicationFactory<Program>>
    {
        /// <summary>
        /// Signs in with the configured test account and sets the returned accessToken as the
        /// default Bearer header, so later calls on this client are authenticated. A rejected login
        /// makes this helper throw.
        /// </summary>
        private async Task<HttpClient> SignInAsync()
        {
            var client = factory.CreateClient();
            var login = await (await client.PostAsJsonAsync("/login", new { name = "alice", password = "alice-password" })).Content.ReadFromJsonAsync<JsonElement>();
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.GetProperty("accessToken").GetString());
            return client;
        }

        /// <summary>
        /// Connects with the service's own Redis connection string, so the test reads the lists the
        /// service writes.
        /// </summary>
        private IDatabase Redis()
            => ConnectionMultiplexer.Connect(factory.Services.GetRequiredService<IConfiguration>().GetConnectionString("Redis")).GetDatabase();

        /// <summary> 等待 Redis 列表中出现 route 相符的记录 </summary>
        private static async Task<JsonElement> EntryAsync(IDatabase db, string key, string route)
        {
            // Polls up to 50 times, 100 ms apart, about five seconds in all, so an entry written
            // after the response arrives is still found.
            for (var i = 0; i < 50; i++)
            {
                foreach (var value in await db.ListRangeAsync(key))
                {
                    var entry = JsonDocument.Parse(value.ToString()).RootElement;
                    if (entry.GetProperty("route").GetString() == route) return entry;
                }
                await Task.Delay(100);
            }
            throw new Xunit.Sdk.XunitException($"no entry for {route} on {key}");
        }

        private static async Task<JsonElement> JsonAsync(HttpResponseMessage response)
            => await response.Content.ReadFromJsonAsync<JsonElement>();

        [Fact]
        public async Task Me_Requires401WithoutToken_AndReportsSignedInUser()
        {
            // With no token, the global AuthorizeFilter rejects the call before the action runs.
            Assert.Equal(HttpStatusCode.Unauthorized, (await factory.CreateClient().GetAsync("/api/Demo/me")).StatusCode);

            var data = (await JsonAsync(await (await SignInAsync()).GetAsync("/api/Demo/me"))).GetProperty("data");

            // These values come from the test configuration: the account has id 2, is a back user
            // but not an admin, and holds a permission that passes the check for this action.
            Assert.Equal(2, data.GetProperty("userId").GetInt32());
            Assert.False(data.GetProperty("isAdmin").GetBoolean());
            Assert.True(data.GetProperty("isBackUser").GetBoolean());
            Assert.True(data.GetProperty("hasPermission").GetBoolean());
        }

        [Fact]
        public async Task Login_WrongPasswordOrUnknownUser_401()
        {
            var client = factory.CreateClient();

            // Each of these name and password pairs must be refused with 401. The endpoint refuses
            // when no user has the name or when the hash check fails.
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/login", new { name = "bob", password = "alice-password" })).StatusCode);
            Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/login", new { name = "ThisIsSystemUser", password = "" })).StatusCode);
        }

        [Fact]
        public async Task Search_WithBadPage_Answers400NamingPage()
        {
            // page=abc cannot bind to the integer Page, so the invalid model state yields a 400
            // body listing that one parameter with its raw text.
            var response = await (await SignInAsync()).GetAsync("/api/Demo/search?page=abc");
            var body = await JsonAsync(response);

            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            Assert.Equal(400, body.GetProperty("code").GetInt32());
            var error = Assert.Single(body.GetProperty("data").EnumerateArray());
            Assert.Equal(("Page", "abc"), (error.GetProperty("param").GetString(), error.GetProperty("rawValue").GetString()));
        }

        [Fact]
        public async Task ObsoleteAction_SetsHeaderAndLogsToRedis()
        {
            var db = Redis();
            // This is the exact key the service uses for the obsolete Old action. Deleting it
            // first keeps earlier runs from satisfying the check.
            const string key = "ObsoleteApi:Demo:Old(Old)";
            _ = await db.KeyDeleteAsync(key);

            var response = await (await SignInAsync()).GetAsync("/api/Demo/old");

            Assert.Equal("obsolete", Assert.Single(response.Headers.GetValues("obsolete")));
            _ = await EntryAsync(db, key, "api/Demo/old");
        }

        [Fact]
        public async Task Call_LeavesApiLoggerEntryOnRedis()
        {
            var db = Redis();
            _ = await db.KeyDeleteAsync("ApiLogger");

            _ = await (await SignInAsync()).GetAsync("/api/Demo/search?key=x");

            var entry = await EntryAsync(db, "ApiLogger", "api/Demo/search");
            // Entries name the controller without its Controller suffix and name the action by its
            // method name.
            Assert.Equal(("Demo", "Search"), (entry.GetProperty("controller").GetString(), entry.GetProperty("action").GetString()));
        }

        [Fact]
        public async Task ThrowingAction_Answers500WithoutExceptionDetails()
        {
            var response = await (await SignInAsync()).GetAsync("/api/Demo/fail");
            var body = await JsonAsync(response);

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.False(body.GetProperty("success").GetBoolean());
            Assert.Equal(500, body.GetProperty("code").GetInt32());
            Assert.Equal("服务错误", body.GetProperty("message").GetString());
            // The client gets a generic message and no error property, so exception details are
            // not passed on.
            Assert.False(body.TryGetProperty("error", out _));
        }

        [Fact]
        public async Task TextPlainBody_ComesBackAsSent()
        {
            // The text/plain body binds to the string parameter, and the non-ASCII text must come
            // back unchanged through UTF-8.
            var response = await (await SignInAsync()).PostAsync("/api/Demo/echo", new StringContent("hello 你好", Encoding.UTF8, "text/plain"));

            Assert.Equal("hello 你好", (await JsonAsync(response)).GetProperty("data").GetString());
        }

        [Fact]
        public async Task Task_RightSignParsedAlsoAsXml_WrongSign401()
        {
            var client = await SignInAsync();
            const string body = """{"name":"job","count":3}""";
            // Signed like a task caller: MD5 hex over the task key, time, secret, body, secret
            // again and noise, joined by colons. report must name a configured service that has
            // this secret.
            var sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes($"report:1700000000:report-secret:{body}:report-secret:0.5")));
            // A new message is built for each send because an HttpRequestMessage cannot be sent
            // twice.
            HttpRequestMessage Request(string sign) => new(HttpMethod.Post, $"/api/Demo/task?taskKey=report&time=1700000000&noise=0.5&sign={sign}")
            {
                Content = new StringContent(body, Encoding.UTF8, "application/json")
            };

            var data = (await JsonAsync(await client.SendAsync(Request(sign)))).GetProperty("data");
            Assert.Equal(("job", 3), (data.GetProperty("name").GetString(), data.GetProperty("count").GetInt32()));

            var xmlRequest = Request(sign);
            // Requesting XML shows the same result goes through an XML formatter, with elements
            // named after the PascalCase properties.
            xmlRequest.Headers.Accept.ParseAdd("application/xml");
            var xml = await (await client.SendAsync(xmlRequest)).Content.ReadAsStringAsync();
            Assert.Contains("<Data><Name>job</Name><Count>3</Count></Data>", xml);

            Assert.Equal(HttpStatusCode.Unauthorized, (await client.SendAsync(Request("bad"))).StatusCode);
        }

        [Fact]
        public async Task Conditions_ValidSucceeds_UnknownOperator400()
        {
            var client = await SignInAsync();
            Task<HttpResponseMessage> Post(string op) => client.PostAsync("/api/Demo/conditions", new StringContent(
                $$"""{"conditions":[{"field":"name","operator":"{{op}}","result":"x"}],"result":1}""", Encoding.UTF8, "application/json"));

            var valid = await Post("=");
            Assert.Equal(HttpStatusCode.OK, valid.StatusCode);
            Assert.True((await JsonAsync(valid)).GetProperty("success").GetBoolean());
            Assert.Equal(HttpStatusCode.BadRequest, (await Post("~")).StatusCode);
        }

        [Fact]
        public async Task Swagger_MarksOperationsWithAuthorization()
        {
            // Fetched without a token, since the Swagger document is served by middleware outside
            // the MVC authorize filter.
            var doc = await (await factory.CreateClient().GetAsync("/swagger/v1/swagger.json")).Content.ReadFromJsonAsync<JsonElement>();
            var operation = doc.GetProperty("paths").GetProperty("/api/Demo/me").GetProperty("get");

            Assert.True(operation.GetProperty("responses").TryGetProperty("401", out _));
            Assert.True(operation.GetProperty("responses").TryGetProperty("403", out _));
            Assert.True(operation.GetProperty("security")[0].TryGetProperty("Bearer", out _));
        }
    }
}
