// Stand-in for the Android part of Xamarin.Essentials: the camera permission, asked through
// the activity, and the Platform calls that MainActivity makes. The assembly's name and version
// are the package's, so the shared app, built against the package, runs on it.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public enum PermissionStatus
    {
        Unknown = 0,
        Denied = 1,
        Disabled = 2,
        Granted = 3,
        Restricted = 4
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class Camera : BasePermission
        {
            static readonly string[] required = { "android.permission.CAMERA" };

            public override Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(Platform.Status(required));
            }

            public override Task<PermissionStatus> RequestAsync()
            {
                return Platform.RequestAsync(required);
            }
        }
    }

    public static class Platform
    {
        static Activity activity;
        static int requestCode;
        static readonly Dictionary<int, TaskCompletionSource<PermissionStatus>> requests = new Dictionary<int, TaskCompletionSource<PermissionStatus>>();

        public static void Init(Activity activity, Bundle bundle)
        {
            Platform.activity = activity;
        }

        internal static PermissionStatus Status(string[] permissions)
        {
            // No manifest is checked here, whereas Xamarin.Essentials throws PermissionException
            // for a permission that is not declared there.
            return permissions.All(p => activity.CheckSelfPermission(p) == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied;
        }

        /// <summary>
        /// Always opens the prompt, whereas Xamarin.Essentials checks the status first and returns
        /// Granted without asking when the permission is already held.
        /// </summary>
        internal static Task<PermissionStatus> RequestAsync(string[] permissions)
        {
            TaskCompletionSource<PermissionStatus> request = new TaskCompletionSource<PermissionStatus>();
            requests[++requestCode] = request;
            activity.RequestPermissions(permissions, requestCode);
            return request.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requests.Remove(requestCode, out TaskCompletionSource<PermissionStatus> request))
            {
                request.SetResult(grantResults.All(r => r == Permission.Granted) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }
    }
}
