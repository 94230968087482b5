namespace net.syreRa.WebApi.Configurations
{
    /// <summary>
    /// 标记自动加载的配置类，并指定其配置节名称
    /// </summary>
    /// <param name="sectionName">配置节名称</param>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class AutoLoadConfigurationsAttribute(string sectionName) : Attribute
    {
        /// <summary> 配置节名称 </summary>
        public string SectionName { get; } = sectionName;
    }

    /// <summary>
    /// 自动加载的配置类
    /// </summary>
    public interface IAutoLoadConfigurations
    {
    }
}
