using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;

namespace OBRANOR
{
    public partial class MainPage : FlyoutPage
    {
        Page WebViewPage;

        /// <summary>
        /// Attempts to retrieve the Camera permission status and then requests it if not granted.
        /// </summary>
        public Task<PermissionStatus> CheckAndRequestCameraPermission()
        {

            Task<PermissionStatus> perm = Permissions.CheckStatusAsync<Permissions.Camera>();
            // Result waits for the status check to finish. The returned task is the request when
            // permission is missing, otherwise the check itself.
            if (perm.Result != PermissionStatus.Granted)
            {
                perm = Permissions.RequestAsync<Permissions.Camera>();
            }


            return perm;

        }


        public MainPage()
            
        {
            InitializeComponent();

            //Don't recreate the webpage every time we choose 'Home'. This just preserves what's displayed there and allows the back button to keep browsing...
            if (WebViewPage == null)
            {
                WebViewPage = (Page)Activator.CreateInstance(typeof(BrowserPage));
            }

            // Must run before LaunchFirstOrLastLibraryAccount below sends LoadLastOrFirst, or that
            // message has no subscriber to receive it.
            MessagingCenterSubscriptions();

            //ask for camera permission
            this.CheckAndRequestCameraPermission();

            flyoutMenuPage.listView.ItemSelected += OnItemSelected;

            this.FlyoutLayoutBehavior = FlyoutLayoutBehavior.Popover;

            Flyout = flyoutMenuPage;

            //Attempts to launch the first or last used library account.

            Utilities.LaunchFirstOrLastLibraryAccount();
        }

        private void MessagingCenterSubscriptions()
        {

            //Messages from the Browser page to load cached Library Account
            MessagingCenter.Subscribe<EventArgs, int>(this, "LaunchLibraryAccount", (sender, args) =>
            {
                int id = args;

                LocalDataAccess.CustomersDataAccess DA = new LocalDataAccess.CustomersDataAccess();

                // If no customer is returned, TryAccountLogin treats null as a request to choose a
                // library.
                Customer acct = DA.GetCustomer(id);

                //Don't recreate the webpage every time we choose 'Home'. This just preserves what's displayed there and allows the back button to keep browsing...
                if (WebViewPage == null)
                {
                    WebViewPage = (Page)Activator.CreateInstance(typeof(BrowserPage));
                }
                Detail = new NavigationPage(WebViewPage);

                (WebViewPage as BrowserPage).TryAccountLogin(acct);

                flyoutMenuPage.listView.SelectedItem = null;
                IsPresented = false;

            }, null);


            MessagingCenter.Subscribe<EventArgs>(this, "LoadLastOrFirst", (args) =>
            {


                LocalDataAccess.CustomersDataAccess DA = new LocalDataAccess.CustomersDataAccess();

                Customer acct = DA.GetLastUsedOrFirstCustomer();

                if (acct == null)
                {
                    MessagingCenter.Send(EventArgs.Empty, "NavToLibrarySelection");
                }
                else
                {

                    //Don't recreate the webpage every time we choose 'Home'. This just preserves what's displayed there and allows the back button to keep browsing...
                    if (WebViewPage == null)
                    {
                        WebViewPage = (Page)Activator.CreateInstance(typeof(BrowserPage));
                    }
                    Detail = new NavigationPage(WebViewPage);

                    (WebViewPage as BrowserPage).TryAccountLogin(acct);

                    flyoutMenuPage.listView.SelectedItem = null;
                    IsPresented = false;
                }


            }, null);

            //Messages from the Browser page to Select a Library
            MessagingCenter.Subscribe<EventArgs>(this, "NavToLibrarySelection", (args) =>
            {

                string url = "https://portal.readingportal.example/a/lib.aspx?m=y";

                //Don't recreate the webpage every time we choose 'Home'. This just preserves what's displayed there and allows the back button to keep browsing...
                if (WebViewPage == null)
                {
                    WebViewPage = (Page)Activator.CreateInstance(typeof(BrowserPage));
                }
                Detail = new NavigationPage(WebViewPage);

                (WebViewPage as BrowserPage).NavToUri(url);

                IsPresented = false;

            }, null);


            //Messages from the Browser page to Reload itself
            MessagingCenter.Subscribe<EventArgs>(this, "Reload", (args) =>
            {
                (WebViewPage as BrowserPage).ReloadBrowser();

            }, null);

            //Messages from the Browser page to display the list of Programs
            MessagingCenter.Subscribe<EventArgs>(this, "NavToPrograms", (args) =>
            {


                // Unlike the browser page, the account list is created fresh each time.
                Page accountsPage = (Page)Activator.CreateInstance(typeof(AccountList));

                Detail = new NavigationPage(accountsPage);
                IsPresented = false;


            }, null);


            //Messages from the AccountsList page to launch browser and nav to url
            MessagingCenter.Subscribe<EventArgs, string>(this, "OpenBrowserAndGoToUrl", (sender, args) =>

            {
                string url = args;

                //Don't recreate the webpage every time we choose, through the 'Menu'. This just preserves what's displayed there and allows the back button to keep browsing...
                if (WebViewPage == null)
                {
                    WebViewPage = (Page)Activator.CreateInstance(typeof(BrowserPage));
                }
                Detail = new NavigationPage(WebViewPage);

                (WebViewPage as BrowserPage).NavToUri(url);

                IsPresented = false;

            }, null);

        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {

            var item = e.SelectedItem as FlyoutMenuPageItem;
            if (item != null)
            {
                Page page = null;

                switch (item.ID)
                {
                    case 0:
                        // Clears the current library selection but leaves the stored account in
                        // the database.
                        BrowserPage.Status.Account = null;
                        BrowserPage.Status.TenID = -1;
                        BrowserPage.Status.LibID = -1;
                        BrowserPage.Status.LibName = "";
                        BrowserPage.Status.AccessURL = "";
                        BrowserPage.Status.AccessDomain = "";

                        MessagingCenter.Send(EventArgs.Empty, "NavToLibrarySelection");

                        break;

                    case 1:
                        // TargetType must be a Page with a public parameterless constructor for
                        // Activator.CreateInstance to succeed.
                        page = (Page)Activator.CreateInstance(item.TargetType);

                        Detail = new NavigationPage(page);
                        break;
                    case 2:
                        page = (Page)Activator.CreateInstance(item.TargetType);

                        Detail = new NavigationPage(page);
                        break;
                    case 3:
                        page = (Page)Activator.CreateInstance(item.TargetType);

                        Detail = new NavigationPage(page);
                        break;
                }


                // Clearing the selection lets the same item be chosen again, since ItemSelected
                // fires only on a change.
                flyoutMenuPage.listView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
