/*
 * Checks launching and resuming. With no saved account, the camera permission is requested and
 * library selection opens; with saved accounts, the most recently used one is logged in. Resuming
 * after fifteen minutes asleep reloads the web view, except when it shows the not-reachable page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace OBRANOR.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void WithNoSavedAccountTheCameraIsAskedAndTheLibrarySelectionShows()
        {
            Start();

            Assert.Equal(new[] { "android.permission.CAMERA" }, activity.PermissionPrompt);
            Assert.IsType<BrowserPage>(Front);
            Assert.Equal(LibrarySelection, Url);
        }

        [Fact]
        public void TheMostRecentlyUsedAccountIsLoggedIn()
        {
            Save(East, "east", 60);
            // central is 5 minutes old, newer than east at 60 and older at 120, so it is logged
            // in.
            Save(Central, "central", 5);
            Save(East, "older", 120);

            Start();

            Assert.Equal(Login(Central, "central"), Url);
        }

        [Fact]
        public void ResumingAfterFifteenMinutesAsleepReloadsTheWebView()
        {
            Start();
            App app = (App)Application.Current;
            WebViewSource shown = Browser.Source;

            app.SendSleep();
            app.SendResume();
            // A resume right after sleeping keeps the same source object.
            Assert.Same(shown, Browser.Source);

            app.SendSleep();
            // Moving SleepTime back fifteen minutes makes the sleep count as that long without
            // waiting.
            app.SleepTime = app.SleepTime.AddMinutes(-15);
            app.SendResume();
            Assert.NotSame(shown, Browser.Source);
            Assert.Equal(LibrarySelection, Url);

            // The not-reachable page has no address to reload; it stays on show.
            GoTo(LibrarySelection, false);
            app.SendSleep();
            app.SleepTime = app.SleepTime.AddMinutes(-15);
            app.SendResume();
            Assert.Contains("Internet was not reachable", View.Html);
        }
    }
}
