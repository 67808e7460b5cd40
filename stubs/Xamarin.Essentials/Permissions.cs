// Stand-in for the Xamarin.Essentials package: runtime permissions. The stand-in phone grants
// every permission.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// The answer to a permission.
    /// </summary>
    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted,
    }

    /// <summary>
    /// Checks and requests the app's runtime permissions.
    /// </summary>
    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public static bool ShouldShowRationale<TPermission>()
            where TPermission : BasePermission, new()
        {
            return new TPermission().ShouldShowRationale();
        }

        /// <summary>
        /// A permission. The stand-in phone grants it.
        /// </summary>
        public abstract class BasePermission
        {
            public virtual Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);

            public virtual bool ShouldShowRationale() => false;
        }

        /// <summary>
        /// Use of the camera.
        /// </summary>
        public class Camera : BasePermission
        {
        }

        /// <summary>
        /// Reading the phone's shared storage.
        /// </summary>
        public class StorageRead : BasePermission
        {
        }
    }
}
