// Stand-in for the parts of Mono.Android that the app calls. There is no Android here: the
// activity, the permission prompt and the web view keep their state for the phone
// (stubs/Phone) to show and answer, and for a test to read or answer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        // The permissions that the person allowed, as the system keeps them for the app.
        internal readonly HashSet<string> granted = new HashSet<string>();

        /// <summary>
        /// The addresses sent to the phone's browser.
        /// </summary>
        public readonly List<Uri> OpenedUris = new List<Uri>();

        public Permission CheckSelfPermission(string permission)
        {
            return granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
    }

    public class Activity : Context
    {
        int permissionRequestCode;

        /// <summary>
        /// The permissions of the open prompt, or null.
        /// </summary>
        public string[] PermissionPrompt { get; private set; }

        /// <summary>
        /// Starts the app as Android does: the activity marked MainLauncher, then its OnCreate.
        /// </summary>
        public static Activity Launch(Assembly app)
        {
            Type main = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            Activity activity = (Activity)Activator.CreateInstance(main);
            activity.OnCreate(null);
            return activity;
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            PermissionPrompt = permissions;
            permissionRequestCode = requestCode;
        }

        /// <summary>
        /// The person's answer to the open prompt, handed to the activity as Android does.
        /// </summary>
        public void AnswerPermissionPrompt(bool allow)
        {
            string[] permissions = PermissionPrompt;
            PermissionPrompt = null;
            if (allow)
            {
                granted.UnionWith(permissions);
            }
            OnRequestPermissionsResult(permissionRequestCode, permissions, permissions.Select(p => CheckSelfPermission(p)).ToArray());
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }
    }
}

namespace Android.Webkit
{
    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2
    }

    public class WebSettings
    {
        public enum PluginState
        {
            On,
            OnDemand,
            Off
        }

        bool supportMultipleWindows;
        PluginState pluginState = PluginState.Off;

        public bool JavaScriptEnabled { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowContentAccess { get; set; } = true;
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;

        public void SetSupportMultipleWindows(bool support) => supportMultipleWindows = support;
        public bool SupportMultipleWindows() => supportMultipleWindows;
        public void SetPluginState(PluginState state) => pluginState = state;
        public PluginState GetPluginState() => pluginState;
    }

    public class PermissionRequest
    {
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";
        public const string ResourceAudioCapture = "android.webkit.resource.AUDIO_CAPTURE";

        readonly string[] resources;

        public PermissionRequest(params string[] resources)
        {
            this.resources = resources;
        }

        /// <summary>
        /// What was granted: null while unanswered, empty when denied.
        /// </summary>
        public string[] Granted { get; private set; }

        public string[] GetResources() => resources;
        public void Grant(string[] resources) => Granted = resources;
        public void Deny() => Granted = new string[0];
    }

    public class WebChromeClient
    {
        public virtual void OnPermissionRequest(PermissionRequest request)
        {
            request.Deny();
        }
    }

    public class WebViewClient
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, string url) { }
    }

    public class WebView
    {
        public WebView(Context context)
        {
        }

        public WebSettings Settings { get; } = new WebSettings();
        public WebChromeClient WebChromeClient { get; private set; }
        public WebViewClient WebViewClient { get; private set; }
        public string Url { get; private set; }

        /// <summary>
        /// The HTML text on show, or null when a page is.
        /// </summary>
        public string Html { get; private set; }

        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;

        public void ClearCache(bool includeDiskFiles)
        {
        }

        public void LoadUrl(string url)
        {
            Url = url;
            Html = null;
            WebViewClient?.OnPageFinished(this, url);
        }

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Html = data;
        }

        /// <summary>
        /// The page goes to an address (a link, or the site's redirect); an unreachable one fails.
        /// </summary>
        public void GoTo(string url, bool reachable = true)
        {
            if (WebViewClient?.ShouldOverrideUrlLoading(this, url) == true)
            {
                return;
            }
            if (reachable)
            {
                LoadUrl(url);
            }
            else
            {
                WebViewClient?.OnReceivedError(this, url);
            }
        }
    }
}
