// Stand-in for the parts of Xamarin.Forms.Platform.Android that the app calls: Forms.Init with
// the platform services that Xamarin.Forms needs, the activity that loads the app, and the web
// view's renderer. Only web views get a renderer; alerts and the addresses sent to the phone's
// browser are kept for the phone (stubs/Phone) and the tests.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Webkit;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AWebView = Android.Webkit.WebView;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(WebViewRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo();
            // Always the phone idiom here, whereas Xamarin.Forms on Android picks Phone or Tablet
            // from the device's screen.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes; on a device these come from its display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The services Xamarin.Forms asks of its platform. RuntimePlatform is settable so that a test
    /// can run the app's iOS branch.
    /// </summary>
    public class AndroidPlatformServices : IPlatformServices
    {
        readonly Context context;

        public AndroidPlatformServices(Context context)
        {
            this.context = context;
        }

        public string RuntimePlatform { get; set; } = Device.Android;
        public bool IsInvokeRequired => false;
        /// <summary>
        /// Always Light, whereas on Android this follows the system's dark-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        // There is one thread, and it is the main one.
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new StillTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
        /// <summary>
        /// Throws, whereas Xamarin.Forms on Android gives an isolated store.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        /// <summary>
        /// Only recorded, whereas on Android this starts an activity to view the address.
        /// </summary>
        public void OpenUriAction(Uri uri) => context.OpenedUris.Add(uri);
        public void QuitApplication() { }
        /// <summary>
        /// Every view measures 360 by 40 here, whereas the real renderers measure the native view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(360, 40));

        public async void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            do
            {
                await Task.Delay(interval);
            }
            while (callback());
        }

        // Nothing is drawn, so animations don't run.
        class StillTicker : Ticker
        {
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class FormsWebChromeClient : WebChromeClient
    {
    }

    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// The open alert, or null.
        /// </summary>
        public AlertArguments Alert { get; private set; }

        protected void LoadApplication(Application application)
        {
            // Alerts are kept in Alert until AnswerAlert answers them, whereas Xamarin.Forms shows
            // an Android dialog.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Alert = alert);
            // Only web views get a native renderer here, whereas Xamarin.Forms builds one for
            // every visual element.
            application.DescendantAdded += (s, e) => Platform.Attach(e.Element, this);
            Platform.Attach(application, this);
            application.SendStart();
        }

        public void AnswerAlert(bool accept)
        {
            AlertArguments alert = Alert;
            Alert = null;
            alert.SetResult(accept);
        }
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, WebViewRenderer> renderers = new ConditionalWeakTable<VisualElement, WebViewRenderer>();

        public static WebViewRenderer GetRenderer(VisualElement element)
        {
            return renderers.TryGetValue(element, out WebViewRenderer renderer) ? renderer : null;
        }

        internal static void Attach(Element element, Context context)
        {
            if (element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }
            if (element is Xamarin.Forms.WebView web && GetRenderer(web) == null)
            {
                WebViewRenderer renderer = Registrar.Registered.GetHandlerForObject<WebViewRenderer>(web, context);
                renderers.Add(web, renderer);
                renderer.SetElement(web);
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                Attach(child, context);
            }
        }
    }

    /// <summary>
    /// Shows a Forms WebView in an Android web view. Loads of its Source and the page's own moves
    /// reach the element as Navigating, then Navigated: Cancel when cancelled, else Success, or
    /// Failure when the page can't be reached.
    /// </summary>
    public class WebViewRenderer : IRegisterable, IWebViewDelegate
    {
        readonly Context context;

        public WebViewRenderer(Context context)
        {
            this.context = context;
        }

        public Xamarin.Forms.WebView Element { get; private set; }
        public AWebView Control { get; private set; }

        public void SetElement(Xamarin.Forms.WebView element)
        {
            Xamarin.Forms.WebView oldElement = Element;
            Element = element;
            OnElementChanged(new ElementChangedEventArgs<Xamarin.Forms.WebView>(oldElement, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            if (Control == null)
            {
                Control = new AWebView(context);
                Control.SetWebViewClient(new FormsWebViewClient(this));
                Control.SetWebChromeClient(GetFormsWebChromeClient());
            }
            e.NewElement.PropertyChanged += (s, a) =>
            {
                if (a.PropertyName == Xamarin.Forms.WebView.SourceProperty.PropertyName)
                {
                    Element.Source?.Load(this);
                }
            };
            Element.Source?.Load(this);
        }

        protected virtual FormsWebChromeClient GetFormsWebChromeClient()
        {
            return new FormsWebChromeClient();
        }

        public void LoadHtml(string html, string baseUrl)
        {
            Control.LoadDataWithBaseURL(baseUrl, html, "text/html", "UTF-8", null);
        }

        public void LoadUrl(string url)
        {
            if (!SendNavigatingCanceled(url))
            {
                Control.LoadUrl(url);
            }
        }

        bool SendNavigatingCanceled(string url)
        {
            WebNavigatingEventArgs args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)Element).SendNavigating(args);
            if (args.Cancel)
            {
                SendNavigated(url, WebNavigationResult.Cancel);
            }
            return args.Cancel;
        }

        void SendNavigated(string url, WebNavigationResult result)
        {
            ((IWebViewController)Element).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url, result));
        }

        class FormsWebViewClient : WebViewClient
        {
            readonly WebViewRenderer renderer;

            public FormsWebViewClient(WebViewRenderer renderer)
            {
                this.renderer = renderer;
            }

            public override bool ShouldOverrideUrlLoading(AWebView view, string url) => renderer.SendNavigatingCanceled(url);
            public override void OnPageFinished(AWebView view, string url) => renderer.SendNavigated(url, WebNavigationResult.Success);
            public override void OnReceivedError(AWebView view, string url) => renderer.SendNavigated(url, WebNavigationResult.Failure);
        }
    }
}
