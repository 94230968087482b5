/*
 * Drives TaskRequest.IsValidAndParse with requests signed as a caller would, and maps each outcome
 * to its status. The right sign gives 200 with the parsed body, a sign made with another secret
 * gives 401, and a missing Noise or a non-JSON body gives 400.
 */
using Microsoft.AspNetCore.Http;
using net.syreRa.Models.Request;
using System.Security.Cryptography;
using System.Text;

namespace Tests.Models
{
    public class TaskRequestTests
    {
        public class Payload
        {
            public string Name { get; set; }
            public int Count { get; set; }
        }

        private const string Secret = "s3cret";

        /// <summary>
        /// Wraps the text as an in-memory UTF-8 body, the same bytes that were signed.
        /// </summary>
        private static HttpRequest Body(string body)
            => new DefaultHttpContext { Request = { Body = new MemoryStream(Encoding.UTF8.GetBytes(body)) } }.Request;

        /// <summary> 与 md5sum 相同的签名 </summary>
        private static TaskRequest Signed(string body, string secret = Secret)
        {
            var request = new TaskRequest { TaskKey = "job", Time = 1700000000, Noise = "0.5" };
            // The secret appears on both sides of the body, e.g. job:<time>:S:B:S:0.5 for secret S
            // and body B.
            var text = $"{request.TaskKey}:{request.Time}:{secret}:{body}:{secret}:{request.Noise}";
            request.Sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
            return request;
        }

        [Fact]
        public async Task RightSign_Gives200AndParsedBody()
        {
            const string body = """{"name":"a","count":2}""";

            var (code, result) = await Signed(body).IsValidAndParse<Payload>(Body(body), Secret);

            Assert.Equal(200, code);
            Assert.True(result.Success);
            Assert.Equal(("a", 2), (result.Data.Name, result.Data.Count));
        }

        [Fact]
        public async Task WrongSign_Gives401()
        {
            const string body = """{"name":"a"}""";

            var (code, result) = await Signed(body, "other").IsValidAndParse<Payload>(Body(body), Secret);

            Assert.Equal(401, code);
            Assert.False(result.Success);
        }

        [Fact]
        public async Task MissingNoise_Gives400()
        {
            const string body = """{"name":"a"}""";
            var request = Signed(body);
            // Noise is cleared after signing, so a 400 rather than a 401 shows the missing field
            // is reported ahead of the now-mismatched sign.
            request.Noise = null;

            var (code, _) = await request.IsValidAndParse<Payload>(Body(body), Secret);

            Assert.Equal(400, code);
        }

        [Fact]
        public async Task BodyNotJson_Gives400()
        {
            const string body = "not json";

            // The sign matches this body, so the 400 comes from the text failing to parse as JSON.
            var (code, result) = await Signed(body).IsValidAndParse<Payload>(Body(body), Secret);

            Assert.Equal(400, code);
            Assert.False(result.Success);
        }
    }
}
