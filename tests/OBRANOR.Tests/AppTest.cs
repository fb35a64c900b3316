/*
 * Gives each test an isolated run of the app. The constructor points HOME at a new temporary
 * folder, clears the AppStatus singleton and removes the MessagingCenter subscriptions of the
 * MainPage from the previous test. Start launches MainActivity and keeps its MainPage for the next
 * constructor to unsubscribe. The other helpers save accounts through CustomersDataAccess, walk
 * from the live MainPage down to the Android WebView, and drive the flyout and buttons. HOME, the
 * singleton and MessagingCenter are process-wide, so tests run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using OBRANOR.Droid;
using OBRANOR.LocalDataAccess;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OBRANOR.Tests
{
    /// <summary>
    /// Each test gets a fresh HOME and a fresh AppStatus; Start launches the app as Android does,
    /// and the helpers act on it as the platform or the person would.
    /// </summary>
    public abstract class AppTest
    {
        protected const string LibrarySelection = "https://portal.readingportal.example/a/lib.aspx?m=y";
        protected const string Lsel = "https://routing/dispatch.php?act=lsel&tid=5&i=12&n=Central%20Library&u=http://central.readingportal.example";
        protected const string Central = "https://central.readingportal.example";
        protected const string East = "https://east.readingportal.example";

        /// <summary>
        /// Static, so it outlives the test-class instance that xUnit creates for each test.
        /// </summary>
        static MainPage previous;
        protected MainActivity activity;

        protected AppTest()
        {
            // Code under test that reads SynchronizationContext.Current finds null rather than a
            // context left by an earlier test.
            SynchronizationContext.SetSynchronizationContext(null);
            // Each test gets a random folder as HOME, with a Documents folder inside it; the tests
            // count on the saved accounts starting empty.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", home);

            // Nulls the private static _instance by reflection, so AppStatus.Instance does not
            // hand back the previous test's status; BrowserPage then shares the same object.
            typeof(AppStatus).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            BrowserPage.Status = AppStatus.Instance;
            // The first test has no previous page. After that, the old MainPage would still react
            // to these messages sent in this test unless all six subscriptions are removed.
            if (previous != null)
            {
                foreach (string message in new[] { "LoadLastOrFirst", "NavToLibrarySelection", "Reload", "NavToPrograms" })
                {
                    MessagingCenter.Unsubscribe<EventArgs>(previous, message);
                }
                MessagingCenter.Unsubscribe<EventArgs, int>(previous, "LaunchLibraryAccount");
                MessagingCenter.Unsubscribe<EventArgs, string>(previous, "OpenBrowserAndGoToUrl");
            }
        }

        protected void Start()
        {
            // Startup reads the saved accounts, so any Save calls the launch should see must come
            // before Start.
            activity = (MainActivity)Android.App.Activity.Launch(typeof(MainActivity).Assembly);
            previous = Main;
        }

        /// <summary>
        /// The key is used as device key and last name and begins the library name, so "east" gives
        /// "east Library" and "Sam east". LastUsed lies minutesAgo in the past, so 5 is more recent
        /// than 60.
        /// </summary>
        protected static Customer Save(string libraryUrl, string key, int minutesAgo)
        {
            Customer account = new Customer { LibraryUrl = libraryUrl, LibraryName = key + " Library", ProgramName = "Summer", FirstName = "Sam", LastName = key, UserDeviceKey = key, TenId = 7, LastUsed = DateTime.Now.AddMinutes(-minutesAgo) };
            new CustomersDataAccess().SaveCustomer(account);
            return account;
        }

        /// <summary>
        /// Expected login address of a saved account, e.g. Login(East, "east") gives the East site
        /// plus /app/app0a.aspx?m=y&amp;tid=7&amp;id=east.
        /// </summary>
        protected static string Login(string libraryUrl, string key) => $"{libraryUrl}/app/app0a.aspx?m=y&tid=7&id={key}";
        /// <summary>
        /// Reads the store again on every access, so it reflects saves and deletes made since.
        /// </summary>
        protected static List<Customer> Saved => new CustomersDataAccess().Customers.ToList();

        /// <summary>
        /// These properties are evaluated anew on each call: MainPage, then the top page of its
        /// NavigationPage detail, then the MyWebView named Browser, then the WebView its renderer
        /// controls.
        /// </summary>
        protected static MainPage Main => (MainPage)Application.Current.MainPage;
        protected static Page Front => ((NavigationPage)Main.Detail).CurrentPage;
        protected static MyWebView Browser => Front.FindByName<MyWebView>("Browser");
        protected static Android.Webkit.WebView View => Platform.GetRenderer(Browser).Control;
        protected static string Url => View.Url;

        /// <summary>
        /// Passing reachable as false makes the load fail as if the device were offline.
        /// </summary>
        protected static void GoTo(string url, bool reachable = true) => View.GoTo(url, reachable);

        /// <summary>
        /// Setting SelectedItem is how a tap on a flyout entry is delivered; Single throws unless
        /// exactly one entry has the title.
        /// </summary>
        protected static void Select(string menuTitle)
        {
            ListView menu = ((FlyoutMenuPage)Main.Flyout).listView;
            menu.SelectedItem = menu.ItemsSource.Cast<FlyoutMenuPageItem>().Single(i => i.Title == menuTitle);
        }

        /// <summary>
        /// Throws unless exactly one Button on the current page has this text.
        /// </summary>
        protected static void Click(string text) => Find<Button>(Front).Single(b => b.Text == text).SendClicked();

        /// <summary>
        /// Depth-first over logical children, yielding the element itself before its descendants.
        /// </summary>
        protected static IEnumerable<T> Find<T>(Element element)
        {
            IEnumerable<T> children = ((IElementController)element).LogicalChildren.SelectMany(Find<T>);
            return element is T found ? new[] { found }.Concat(children) : children;
        }
    }
}
