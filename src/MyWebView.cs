using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
#if __ANDROID_29__
using AWebView = Android.Webkit.WebView;
#else
using AWebView = Android.Webkit.WebView;
#endif

namespace OBRANOR
{
    public class MyWebView : WebView { 
    }
}
