/*
 * Supplies the Android renderer for MyWebView: after the base renderer handles the element change
 * it adjusts the native view's settings, and it replaces the chrome client with
 * CameraFormsWebChromeClient.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Webkit;
using OBRANOR;
using R2App.Droid;

[assembly: ExportRenderer(typeof(MyWebView), typeof(MyWebViewRenderer))]

namespace R2App.Droid
{
    public class MyWebViewRenderer : WebViewRenderer
    {
        public MyWebViewRenderer(Context context) : base(context)
        {

        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            Control.Settings.SetSupportMultipleWindows(false);


            Control.Settings.JavaScriptEnabled = true;
            // Passing true also removes cached disk files, so each element change starts without
            // cached resources.
            Control.ClearCache(true);
            // File and content access are allowed, while pages loaded from file URLs may not reach
            // other file or universal origins.
            Control.Settings.AllowFileAccess = true;
            Control.Settings.AllowContentAccess = true;
            Control.Settings.AllowFileAccessFromFileURLs = false;
            Control.Settings.AllowUniversalAccessFromFileURLs = false;
            Control.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;
            Control.Settings.SetPluginState(WebSettings.PluginState.On);
        }

        protected override FormsWebChromeClient GetFormsWebChromeClient()
        {
            return new CameraFormsWebChromeClient();
        }
    }
}
