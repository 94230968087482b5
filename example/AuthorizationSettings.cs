/*
 * Holds admin ids, back-user ids, per-user action permissions and login accounts bound from the
 * Authorization section, and answers IAuthorizationRepository queries by in-memory lookups over
 * those lists. Program registers one instance both as itself, which /login reads, and as
 * IAuthorizationRepository for the controllers.
 */
using net.syreRa.WebApi.Configurations;
using net.syreRa.WebApi.Repository;

namespace Example
{
    /// <summary>
    /// 从 appsettings.json 的 Authorization 节加载的权限数据，并据此回答权限查询
    /// </summary>
    [AutoLoadConfigurations("Authorization")]
    public class AuthorizationSettings : IAutoLoadConfigurations, IAuthorizationRepository
    {
        /// <summary> 管理员的用户 id </summary>
        public List<int> Admins { get; set; } = [];

        /// <summary> 后台用户的用户 id </summary>
        public List<int> BackUsers { get; set; } = [];

        /// <summary> 用户拥有的控制器动作权限 </summary>
        public List<Permission> Permissions { get; set; } = [];

        /// <summary> 可登录的用户，密码以 PasswordHasher 的哈希保存 </summary>
        public List<User> Users { get; set; } = [];

        public class User
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
            public string PasswordHash { get; set; } = string.Empty;
        }

        public class Permission
        {
            public int UserId { get; set; }
            public string? Controller { get; set; }
            public string? Action { get; set; }
            public string? Key { get; set; }
        }

        /// <summary>
        /// All four fields must be equal under ordinal, case-sensitive comparison, so a stored
        /// Controller of demo does not grant Demo. Duplicate entries are harmless because Any stops
        /// at the first match.
        /// </summary>
        public Task<bool> CheckUserPermissionAsync(int userId, string controller, string action, string permissionKey)
            => Task.FromResult(Permissions.Any(p => p.UserId == userId && p.Controller == controller && p.Action == action && p.Key == permissionKey));

        public Task<bool> IsBackUserAsync(int userId) => Task.FromResult(BackUsers.Contains(userId));

        public Task<bool> IsAdminAsync(int userId) => Task.FromResult(Admins.Contains(userId));
    }
}
