/*
 * Checks the Android web view as the app sets it up. It covers which addresses stay in the app and
 * which go to the phone's browser. It also covers the offline panel shown when a page fails, with
 * its Try again button, and the settings and permission handling of the renderer registered for
 * MyWebView.
 */
using System;
using Android.Webkit;
using R2App.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace OBRANOR.Tests
{
    public class WebViewTests : AppTest
    {
        [Fact]
        public void AddressesOutsideTheLibraryOpenInThePhonesBrowser()
        {
            Save(East, "east", 5);
            Start();
            ((BrowserPage)Front).DomainsToIgnoreForExternalBrowserOpen.Add("partner.example", "partner.example");

            GoTo("https://www.elsewhere.example/a");
            // The outside address is handed to the phone's browser once, and the web view stays on
            // the account's login address.
            Assert.Equal(new Uri("https://www.elsewhere.example/a"), Assert.Single(activity.OpenedUris));
            Assert.Equal(Login(East, "east"), Url);

            // Each of these stays in the web view: the library's own site, a video-site address
            // and the added partner domain. So do an address naming its domain in ignoredom, a
            // later page on that domain, and a video address with a command in its query.
            foreach (string stay in new[] { East + "/b.aspx", "https://www.youtube.com/watch?v=1", "https://partner.example/c", "https://sso.example/in?ignoredom=sso.example", "https://sso.example/next", "https://www.youtube.com/watch?v=1&r=https://routing/dispatch.php?&act=dma" })
            {
                GoTo(stay);
                Assert.Equal(stay, Url);
            }
            // Still a single entry, so none of the loop's addresses went out.
            Assert.Single(activity.OpenedUris);
        }

        [Fact]
        public void AFailedPageShowsTheOfflinePanelWhoseButtonReopensTheAccount()
        {
            Save(East, "east", 5);
            Start();
            StackLayout panel = Front.FindByName<StackLayout>("NoConnectivity");

            // A failed load hides the browser, shows the panel and writes the not-reachable
            // message into the WebView.
            GoTo(East + "/books.aspx", false);
            Assert.True(panel.IsVisible);
            Assert.False(Browser.IsVisible);
            Assert.Contains("Internet was not reachable", View.Html);

            // This machine is online, so the check finds the network and reopens the account.
            Click("Try again");
            Assert.False(panel.IsVisible);
            Assert.True(Browser.IsVisible);
            // Html is null again once the message page has been replaced by a real load.
            Assert.Null(View.Html);
            Assert.Equal(Login(East, "east"), Url);
        }

        [Fact]
        public void TheRegisteredRendererSetsUpTheWebViewAndGrantsOnlyTheCamera()
        {
            Start();
            WebViewRenderer renderer = Platform.GetRenderer(Browser);
            WebSettings settings = renderer.Control.Settings;

            Assert.IsType<MyWebViewRenderer>(renderer);
            Assert.True(settings.JavaScriptEnabled && settings.AllowFileAccess && settings.AllowContentAccess);
            // File URLs get no cross-origin access, and new windows are not supported.
            Assert.False(settings.AllowFileAccessFromFileURLs || settings.AllowUniversalAccessFromFileURLs || settings.SupportMultipleWindows());
            Assert.Equal((MixedContentHandling.CompatibilityMode, WebSettings.PluginState.On), (settings.MixedContentMode, settings.GetPluginState()));

            PermissionRequest camera = new PermissionRequest(PermissionRequest.ResourceVideoCapture);
            PermissionRequest microphone = new PermissionRequest(PermissionRequest.ResourceAudioCapture);
            // Of the two requests, only video capture is granted; the audio capture request is
            // granted nothing.
            renderer.Control.WebChromeClient.OnPermissionRequest(camera);
            renderer.Control.WebChromeClient.OnPermissionRequest(microphone);
            Assert.Equal(new[] { PermissionRequest.ResourceVideoCapture }, camera.Granted);
            Assert.Empty(microphone.Granted);
        }
    }
}
