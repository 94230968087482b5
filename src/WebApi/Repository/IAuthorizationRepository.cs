namespace net.syreRa.WebApi.Repository
{
    /// <summary>
    /// 用户权限查询，由使用 BaseController 的服务提供实现
    /// </summary>
    public interface IAuthorizationRepository
    {
        /// <summary> 检查用户是否拥有某个控制器动作的权限 </summary>
        Task<bool> CheckUserPermissionAsync(int userId, string controller, string action, string permissionKey);

        /// <summary> 是否为后台用户 </summary>
        Task<bool> IsBackUserAsync(int userId);

        /// <summary> 是否为管理员 </summary>
        Task<bool> IsAdminAsync(int userId);
    }
}
