// Stand-in for Plugin.Permissions: CrossPermissions and the permissions the app asks for. The stand-in phone
// grants every permission, so checks and requests answer Granted and nobody is asked.
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public enum Permission
    {
        Location
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync<TPermission>()
            where TPermission : BasePermission, new();

        Task<PermissionStatus> RequestPermissionAsync<TPermission>()
            where TPermission : BasePermission, new();

        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public abstract class BasePermission
    {
    }

    public class CameraPermission : BasePermission
    {
    }

    public class StoragePermission : BasePermission
    {
    }

    public class LocationWhenInUsePermission : BasePermission
    {
    }

    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new GrantingPermissions();
    }

    internal sealed class GrantingPermissions : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public Task<PermissionStatus> RequestPermissionAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        /// <summary>
        /// The stand-in phone has no settings app to open.
        /// </summary>
        public bool OpenAppSettings()
        {
            return false;
        }
    }
}
