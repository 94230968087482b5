/*
 * Configuration model tied to the MicroServiceSettings section: a list of named services, each
 * with an endpoint URI, a version defaulting to v1 and an optional token secret.
 */
namespace net.syreRa.WebApi.Configurations
{
    [AutoLoadConfigurations("MicroServiceSettings")]
    public class ApiCallerSettings : IAutoLoadConfigurations
    {
        public IEnumerable<MicroService>? Services { get; set; } = null;

        public class MicroService
        {
            public string? Name { get; set; } = null;
            public Uri? Endpoint { get; set; } = null;
            public string Version { get; set; } = "v1";
            public string? TokenSecret { get; set; }


        }
    }
}
