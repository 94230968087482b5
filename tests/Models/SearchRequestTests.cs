/*
 * Checks SearchRequest paging and the trimming done by FixParameter.
 */
using net.syreRa.Models.Request;

namespace Tests.Models
{
    public class SearchRequestTests
    {
        /// <summary>
        /// The rows fit skip = (page - 1) * pageSize, e.g. 2 * 20 = 40. Null falls back to limit
        /// 10, and zero gives limit 1 with skip 0.
        /// </summary>
        [Theory]
        [InlineData(3, 20, 40, 20)]
        [InlineData(null, null, 0, 10)]
        [InlineData(0, 0, 0, 1)]
        public void SkipAndLimit(int? page, int? pageSize, int skip, int limit)
        {
            var request = new SearchRequest { Page = page, PageSize = pageSize };

            Assert.Equal((skip, limit), (request.Skip(), request.GetLimit()));
        }

        [Fact]
        public void FixParameter_TrimsKeyAndRequestId()
        {
            var request = new SearchRequest { Key = "  key ", RequestId = "\tid\n" };

            request.FixParameter();

            Assert.Equal(("key", "id"), (request.Key, request.RequestId));
        }
    }
}
