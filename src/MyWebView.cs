using Xamarin.Forms;
#if __ANDROID__
using Xamarin.Forms.Platform.Android;
#if __ANDROID_29__
using AWebView = Android.Webkit.WebView;
#else
using AWebView = Android.Webkit.WebView;
#endif
#endif

namespace OBRANOR
{
    public class MyWebView : WebView { 
    }
}
