using System.Linq;
using Android.Webkit;
using Xamarin.Forms.Platform.Android;

namespace R2App.Droid
{
    /// <summary>
    /// Grants a web page's request for the camera; other requests get the default, which denies.
    /// </summary>
    public class CameraFormsWebChromeClient : FormsWebChromeClient
    {
        public override void OnPermissionRequest(PermissionRequest request)
        {
            if (request.GetResources().Contains(PermissionRequest.ResourceVideoCapture))
            {
                request.Grant(new[] { PermissionRequest.ResourceVideoCapture });
            }
            else
            {
                base.OnPermissionRequest(request);
            }
        }
    }
}
