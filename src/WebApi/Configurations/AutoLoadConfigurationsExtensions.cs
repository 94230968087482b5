/*
 * Finds every concrete class implementing IAutoLoadConfigurations, either in the interface's own
 * assembly or in any loaded assembly that references it. Each one is bound from the section its
 * attribute names, and that instance is registered as a singleton of its own type.
 */
using System.Reflection;

namespace net.syreRa.WebApi.Configurations
{
    public static class AutoLoadConfigurationsExtensions
    {
        /// <summary>
        /// 从各自的配置节绑定所有标记了 <see cref="AutoLoadConfigurationsAttribute"/> 的配置类，并注册为单例
        /// </summary>
        /// <param name="services">服务集合</param>
        /// <param name="configuration">配置</param>
        /// <returns></returns>
        public static IServiceCollection AddAutoLoadConfigurations(this IServiceCollection services, IConfiguration configuration)
        {
            var self = typeof(IAutoLoadConfigurations).Assembly;
            var types = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == self || a.GetReferencedAssemblies().Any(r => r.FullName == self.FullName))
                .SelectMany(a => a.GetTypes())
                .Where(t => t.IsClass && !t.IsAbstract && typeof(IAutoLoadConfigurations).IsAssignableFrom(t));
            foreach (var type in types)
            {
                var attribute = type.GetCustomAttribute<AutoLoadConfigurationsAttribute>();
                if (attribute == null) continue;
                // A missing section makes Get return null, so a default-constructed instance is
                // registered instead, which needs a public parameterless constructor.
                var instance = configuration.GetSection(attribute.SectionName).Get(type) ?? Activator.CreateInstance(type)!;
                _ = services.AddSingleton(type, instance);
            }
            return services;
        }
    }
}
