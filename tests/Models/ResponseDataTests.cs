/*
 * Pins down ResponseData: BatchResult splits item results into successful values and failures,
 * Pipe skips its function after a failure, and implicit conversion between the typed and untyped
 * forms keeps every field.
 */
using net.syreRa.Models.json;

namespace Tests.Models
{
    public class ResponseDataTests
    {
        [Fact]
        public void BatchResult_MixedResults_SucceedsWithBothLists()
        {
            // One failure among successes leaves the batch successful. The values keep input
            // order, and the failure keeps its own message and code.
            var result = ResponseData.BatchResult([ResponseData.Ok(1), ResponseData<int>.Error("bad", 7), ResponseData.Ok(3)]);

            Assert.True(result.Success);
            Assert.Equal([1, 3], result.Data.Success);
            var fail = Assert.Single(result.Data.Fails);
            Assert.Equal(("bad", 7), (fail.Message, fail.Code));
        }

        [Fact]
        public void BatchResult_AllFailed_HasCode90001()
        {
            // With every item failed, the batch itself fails, and its failures keep input order.
            var result = ResponseData.BatchResult([ResponseData<int>.Error("a"), ResponseData<int>.Error("b")]);

            Assert.False(result.Success);
            Assert.Equal(90001, result.Code);
            Assert.Equal(["a", "b"], result.Data.Fails.Select(f => f.Message));
        }

        [Fact]
        public void Pipe_OnFailure_KeepsMessageAndSkipsFunction()
        {
            var called = false;
            // The flag proves Pipe never invoked the function on a failed input.
            var result = ResponseData<int>.Error("missing", 404).Pipe(d => { called = true; return ResponseData.Ok(d.ToString()); });

            Assert.False(result.Success);
            Assert.Equal("missing", result.Message);
            Assert.False(called);
        }

        [Fact]
        public void Conversion_TypedToUntypedAndBack_KeepsAllFields()
        {
            ResponseData untyped = ResponseData<string>.Error("msg", "data", 42);
            ResponseData<string> typed = untyped;

            Assert.Equal((false, 42, "msg", "data"), (typed.Success, typed.Code, typed.Message, typed.Data));
        }
    }
}
