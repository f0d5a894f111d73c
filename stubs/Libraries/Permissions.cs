// Stand-in for Plugin.Permissions: the user's answer is Handset.LocationAllowed.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using ZalbeRio.Stubs;

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        /// <summary>
        /// Every permission gets Granted or Denied here and never Disabled; the real plugin asks
        /// the system about each one.
        /// </summary>
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(Status());
        }

        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => Status()));
        }

        private static PermissionStatus Status()
        {
            return Handset.LocationAllowed ? PermissionStatus.Granted : PermissionStatus.Denied;
        }
    }
}

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Location
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted
    }
}
