/*
 * Hosts the portal web view (Browser) and a no-connectivity panel (NoConnectivity), showing one or
 * the other based on connectivity and navigation results. While pages load, URLs on the routing
 * dispatch endpoint are treated as app commands: the "act" query value picks a handler that
 * updates the shared static AppStatus and stores or deletes Customer records through
 * CustomersDataAccess, and the web view is then sent to the matching portal page. On iOS, commands
 * are cancelled and handled in WebOnNavigating. On Android, WebOnNavigating cancels them and
 * WebOnNavigated parses them, and Android also sends links outside the allowed domains to the
 * system browser. Account relaunches are requested through Utilities messages, which land back in
 * TryAccountLogin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Connectivity.Abstractions;

namespace OBRANOR
{
    public partial class BrowserPage : ContentPage
    {
        public class ConnectivityChangedEventArgs : EventArgs
        {
            public bool IsConnected { set; get; }
        }

        public delegate void ConnectivityChangedEventHandler(object sender, ConnectivityChangedEventArgs e);

        /// <summary>
        /// True only when the connectivity plugin currently reports a connection; it does not tell
        /// whether the portal itself answers, which WebOnNavigated detects from failed navigations.
        /// </summary>
        public bool IsInternetAvailable()
        {

            var connection = Plugin.Connectivity.CrossConnectivity.Current;
            if (!connection.IsConnected) {
                return false;
            }


            return true;

        }

        /// <summary>
        /// Shared static state that every command handler reads and writes; MainPage also resets
        /// its fields directly when the user picks a new library.
        /// </summary>
        public static AppStatus Status = AppStatus.Instance;
        /// <summary>
        /// Any navigation URL containing this substring stays in the web view; on Android a page's
        /// "ignoredom" query parameter replaces it, otherwise it keeps its initial value.
        /// </summary>
        public string SSOUrl = "nossourl";

        /// <summary>
        /// Only the keys are read, as substrings matched against lowercased URLs in
        /// ShouldOpenInBrowser; TryAccountLogin replaces the whole dictionary on every non-null
        /// login.
        /// </summary>
        public Dictionary<string, string> DomainsToIgnoreForExternalBrowserOpen = new Dictionary<string, string>();

        /// <summary>
        /// Navigation handlers are attached before any Source is set, so the first page load is
        /// already intercepted; the browser starts hidden until connectivity is known.
        /// </summary>
        public BrowserPage()
        {
            InitializeComponent();

            Title = "TalnoLix";

            Browser.Navigating += WebOnNavigating;
            Browser.Navigated += WebOnNavigated;

            Browser.HorizontalOptions = LayoutOptions.Fill;
            Browser.VerticalOptions = LayoutOptions.StartAndExpand;
            Browser.IsVisible = false;

            // On every change the views are switched, and on reconnect the last or first saved
            // account is relaunched via the "LoadLastOrFirst" message, which ends in
            // TryAccountLogin again.
            Plugin.Connectivity.CrossConnectivity.Current.ConnectivityChanged += (s, a) => {
                ShowInternetAvailableView(a.IsConnected);
                if (a.IsConnected)
                {
                    Utilities.LaunchFirstOrLastLibraryAccount();
                }
            };

            // Sets the initial visible view from the connectivity state at construction time.
            var online = IsInternetAvailable();
            ShowInternetAvailableView(online);
        }

        /// <summary>
        /// Reassigning the current URL forces the web view to load it again; an HtmlWebViewSource
        /// such as the offline message page is left unchanged.
        /// </summary>
        public void ReloadBrowser()
        {
            if (Browser.Source is UrlWebViewSource source)
            {
                Browser.Source = source.Url;
            }

        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it neither pops this page nor steps
        /// back through web history.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {

            return true;
        }

        /// <summary>
        /// Keeps the two views mutually exclusive: true shows the browser, false shows the
        /// no-connectivity panel.
        /// </summary>
        public void ShowInternetAvailableView(bool status)
        {
            if (status)
            {
                Browser.IsVisible = true;
                NoConnectivity.IsVisible = false;
            }
            else
            {
                Browser.IsVisible = false;
                NoConnectivity.IsVisible = true;
            }
        }

        /// <summary>
        /// Same visual state as being offline; WebOnNavigated uses it when a navigation times out
        /// or fails.
        /// </summary>
        public void ShowSiteNotReachableView()
        {
            Browser.IsVisible = false;
            NoConnectivity.IsVisible = true;
        }

        void BtnReCheckConnectivityClick(object sender, EventArgs e)
        {
            // Both views are hidden first, so neither stale view stays on screen while the check
            // runs.
            Browser.IsVisible = false;
            NoConnectivity.IsVisible = false;
            var online = IsInternetAvailable();
            ShowInternetAvailableView(online);
            if (online)
            {
                Utilities.LaunchFirstOrLastLibraryAccount();
            }
        }

        /// <summary>
        /// With no saved account, library selection starts instead; otherwise the external-browser
        /// exception list is refreshed and the account's login URL is loaded.
        /// </summary>
        public void TryAccountLogin(Customer acct)
        {
            if (acct == null)
            {
                Utilities.StartLibrarySelection();
                Browser.IsVisible = true;
            }
            else
            {

                // Reset before downloading, so a failed download leaves the list empty rather than
                // keeping the previous account's domains.
                DomainsToIgnoreForExternalBrowserOpen = new Dictionary<string, string>();
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        string result = client.DownloadString("https://www.readingportal.example/DomainList.html");
                        // The response is split on commas and each piece is used as-is without
                        // trimming; duplicate entries simply overwrite the same key.
                        foreach(string dom in result.Split(','))
                        {
                            DomainsToIgnoreForExternalBrowserOpen[dom] = dom;
                        }
                    }
                }
                catch { }

                //if the last used account is for a library, just go directly there and log them in with the one they used last
                Status.Account = acct;

                // The login URL is built from Status.AccessURL, Status.TenID and
                // Status.UserDeviceKey, not from the fields of acct itself.
                Browser.Source = Utilities.BuildCommandUrl(CommandUrl.UserLogin, Status);

                Browser.IsVisible = true;
            }
        }


        public void NavToUri(string Uri)
        {
            Browser.Source = Uri.Replace("http://", "https://");
        }

        //return true if the Url is a command (and the app should handle it)
        public bool IsCommandUrl(string Url)
        {
            // Callers pass the lowercased URL, so this prefix match is effectively
            // case-insensitive.
            return Url.StartsWith("https://routing/dispatch.php?") || Url.StartsWith("http://routing/dispatch.php?");
        }

        public bool WebTimedOut(string Url)
        {


            // A URL containing a login, logout or timeout page is treated as an ended session, and
            // callers then relaunch the saved account.
            return (Url.ToLower().Contains("/login.aspx") || Url.ToLower().Contains("/logout.aspx") || Url.ToLower().Contains("/timeout.aspx"));
        }

        /// <summary>
        /// Copies the identity fields from the query into Status, then saves them as a new Customer
        /// record and makes it the current account.
        /// </summary>
        public void FirstMobileLoginCommand(Dictionary<string, string> query)
        {
    
            LocalDataAccess.CustomersDataAccess CDA = new LocalDataAccess.CustomersDataAccess();

            string id = Utilities.GetStrDictValue(query, "id");
            string fn = Utilities.GetStrDictValue(query, "fn");
            string ln = Utilities.GetStrDictValue(query, "ln");
            string un = Utilities.GetStrDictValue(query, "un");
            string pgm = Utilities.GetStrDictValue(query, "pgm");
            int tid = Utilities.GetIntDictValue(query, "tid");

            int libid = Utilities.GetIntDictValue(query, "i");
            string libname = Utilities.GetStrDictValue(query, "n");
            string liburl = Utilities.GetStrDictValue(query, "u");
            Status.UserDeviceKey = id;
            Status.FirstName = fn;
            Status.LastName = ln;
            Status.Username = un;
            Status.ProgramName = pgm;
            Status.TenID = tid;

            // Library id, name and URL come from Status, so they reflect whatever
            // LibrarySelectionCommand stored earlier.
            Customer acct = new Customer
            {
                Id = 0,
                UserDeviceKey = Status.UserDeviceKey,
                FirstName = Status.FirstName,
                LastName = Status.LastName,
                Username = Status.Username,
                ProgramName = Status.ProgramName,
                TenId = Status.TenID,
                LibraryId = Status.LibID,
                LibraryName = Status.LibName,
                LibraryUrl = Status.AccessURL,
                LastUsed = DateTime.Now
            };
            // Stores the id SaveCustomer returns, so later updates and deletes of Status.Account
            // refer to the saved record.
            acct.Id = CDA.SaveCustomer(acct);
            Status.Account = acct;
        }

        /// <summary>
        /// Updates the current account in place, keeping its id, device key, tenant and library
        /// fields; Status.Account must already be set or the field assignments throw.
        /// </summary>
        public void MobileLoginCommand(Dictionary<string, string> query)
        {
            LocalDataAccess.CustomersDataAccess CDA = new LocalDataAccess.CustomersDataAccess();

            string fn = Utilities.GetStrDictValue(query, "fn");
            string ln = Utilities.GetStrDictValue(query, "ln");
            string un = Utilities.GetStrDictValue(query, "un");
            string pgm = Utilities.GetStrDictValue(query, "pgm");

            Status.FirstName = fn;
            Status.LastName = ln;
            Status.Username = un;
            Status.ProgramName = pgm;

            Customer acct = Status.Account;
            acct.FirstName = Status.FirstName;
            acct.LastName = Status.LastName;
            acct.Username = Status.Username;
            acct.ProgramName = Status.ProgramName;
            acct.LastUsed = DateTime.Now;
            CDA.SaveCustomer(acct);
            Status.Account = acct;
        }

        /// <summary>
        /// Builds and saves a new Customer from the query's identity fields in the same way as
        /// FirstMobileLoginCommand, with library fields again taken from Status.
        /// </summary>
        public void MobileRegistrationCommand(Dictionary<string, string> query)
        {
            LocalDataAccess.CustomersDataAccess CDA = new LocalDataAccess.CustomersDataAccess();

            string id = Utilities.GetStrDictValue(query, "id");
            string fn = Utilities.GetStrDictValue(query, "fn");
            string ln = Utilities.GetStrDictValue(query, "ln");
            string un = Utilities.GetStrDictValue(query, "un");
            string pgm = Utilities.GetStrDictValue(query, "pgm");
            int tid = Utilities.GetIntDictValue(query, "tid");

            Status.UserDeviceKey = id;
            Status.FirstName = fn;
            Status.LastName = ln;
            Status.Username = un;
            Status.ProgramName = pgm;
            Status.TenID = tid;

            Customer acct = new Customer
            {
                Id = 0,
                UserDeviceKey = Status.UserDeviceKey,
                FirstName = Status.FirstName,
                LastName = Status.LastName,
                Username = Status.Username,
                ProgramName = Status.ProgramName,
                TenId = Status.TenID,
                LibraryId = Status.LibID,
                LibraryName = Status.LibName,
                LibraryUrl = Status.AccessURL,
                LastUsed = DateTime.Now
            };
            acct.Id = CDA.SaveCustomer(acct);
            Status.Account = acct;
        }

        /// <summary>
        /// Deletes the current account's record and resets Status to the same no-library state that
        /// MainPage's first menu item sets, using -1 and "" as the unset values.
        /// </summary>
        public void DeleteCachedLoginCommand(Dictionary<string, string> query)
        {
            LocalDataAccess.CustomersDataAccess CDA = new LocalDataAccess.CustomersDataAccess();

            Customer acct = Status.Account;
            CDA.DeleteCustomer(acct);

            Status.Account = null;
            Status.TenID = -1;
            Status.LibID = -1;
            Status.LibName = "";
            Status.AccessURL = "";
            Status.AccessDomain = "";

        }

        /// <summary>
        /// Stores the chosen tenant and library in Status and derives the access domain from the
        /// library URL; missing numeric parameters become -1.
        /// </summary>
        public void LibrarySelectionCommand(Dictionary<string, string> query)
        {
            int tid = Utilities.GetIntDictValue(query, "tid");
            int libid = Utilities.GetIntDictValue(query, "i");
            string libname = Utilities.GetStrDictValue(query, "n");
            string liburl = Utilities.GetStrDictValue(query, "u");

            Status.TenID = tid;
            Status.LibID = libid;
            Status.LibName = libname;
            Status.AccessURL = liburl.Replace("http://", "https://");
            string url = Status.AccessURL.Replace("https://", "").Replace("https://", "").Replace("/", "");
            // Keeps everything after the first dot of the bare host: for example, a URL whose host
            // is a.b.c becomes "a.b.c" after the scheme and slashes are removed, and the domain is
            // "b.c".
            Status.AccessDomain = url.Substring(url.IndexOf('.') + 1);
            Status.Workflow = 1;

        }


        //####################################
        //######### WEB VIEW EVENT HANDLING
        //####################################

        void WebOnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // The Uri is built from the original string so query values keep their case; a
            // relative or malformed URL makes this constructor throw.
            var uri = new Uri(e.Url);
            string lwrUrl = e.Url.ToLower();




            //Platform specific oddities
            if(Device.RuntimePlatform== Device.Android)
            {
                if (IsCommandUrl(lwrUrl))
                {
                    // On Android the command URL is only cancelled here; its parameters are read
                    // and dispatched in WebOnNavigated.
                    e.Cancel = true;


                    return;
                }

                var query = Utilities.DecodeQueryParameters(uri);

                // Any page can widen the in-app allowance by passing "ignoredom"; an empty or
                // missing value leaves SSOUrl unchanged.
                string ignoreDom = Utilities.GetStrDictValue(query, "ignoredom");

                if (ignoreDom != null && ignoreDom != "")
                {
                    SSOUrl = ignoreDom;
                }


                // Both sides are lowercased before matching; the in-app navigation is cancelled
                // whether or not the system browser could be opened.
                if (ShouldOpenInBrowser(lwrUrl, Status.AccessDomain.ToLower())) 
                {
                    //try to launch the browser here
                    try
                    {
                        Device.OpenUri(uri);
                    }
                    catch (Exception)
                    {

                    }

                    //don't navigate in the local web view
                    e.Cancel = true;
                }
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the command is cancelled and fully handled here; a command code that maps
                // to Unknown is only cancelled.
                if (IsCommandUrl(lwrUrl))
                {
                    e.Cancel = true;
                    var query = Utilities.DecodeQueryParameters(uri);
                    var act = Utilities.GetStrDictValue(query, "act");
                    var cmd = Utilities.GetMobileCommand(act);
                    switch (cmd)
                    {
                        case MobileCommands.FirstMobileLogin:
                            FirstMobileLoginCommand(query);

                            // Status.AccessURL must already hold the library URL, set by
                            // LibrarySelectionCommand, for the dashboard address to be valid.
                            Browser.Source = Status.AccessURL + "/MyDashboard.aspx";
                            break;


                        case MobileCommands.MobileLogin:
                            MobileLoginCommand(query);

                            Browser.Source = Status.AccessURL + "/MyDashboard.aspx";
                            break;


                        case MobileCommands.MobileRegistration:
                            MobileRegistrationCommand(query);

                            Browser.Source = Status.AccessURL + "/MyDashboard.aspx";
                            break;

                        case MobileCommands.DeleteCachedLogin:
                            DeleteCachedLoginCommand(query);

                            // After the cached login is removed, the next saved account is
                            // launched, or library selection opens if none remains.
                            Utilities.LaunchFirstOrLastLibraryAccount();
                            break;

                        case MobileCommands.LibrarySelection:

                            LibrarySelectionCommand(query);

                            // Loads the selected library's app selection page under the new
                            // AccessURL.
                            Browser.Source = Utilities.BuildCommandUrl(CommandUrl.LibrarySelect, Status);


                           break;
                    }
                }

                //use this to take us back to the start if the site has timed out
                else if (WebTimedOut(lwrUrl))
                {
                    // Restarts from the saved account so its login URL runs again.
                    Utilities.LaunchFirstOrLastLibraryAccount();
                }

            }
        }

        /// <summary>
        /// Returns true only when none of the in-app rules match, checking in order: the current
        /// access domain, the downloaded domain list, SSOUrl, then the fixed media and service
        /// hosts.
        /// </summary>
        public bool ShouldOpenInBrowser(string pageUrl, string accessDomain)
        {
            if (accessDomain == "")
            {
                // With no library selected, the portal's shared domain fragment is used, so portal
                // pages stay in-app during library selection.
                accessDomain = ".readingportal.";
            }
            // This is a plain substring test, so the domain also matches when it appears in a path
            // or query.
            if (pageUrl.Contains(accessDomain))
            {
                //Stay here if this is one of our domains
                return false;
            }

            //keep these links in the local web view
            foreach (string dom in DomainsToIgnoreForExternalBrowserOpen.Keys)
            {
                if (pageUrl.Contains(dom))
                {
                    return false;
                }
            }

            if (pageUrl.Contains(SSOUrl))
            {
                return false;
            }
            if (pageUrl.Contains(".goodreads.com"))
            {
                return false;
            }
            if (pageUrl.Contains(".youtube.com"))
            {
                return false;
            }
            if (pageUrl.Contains(".vimeo.com"))
            {
                return false;
            }
            if (pageUrl.Contains(".youtu.be"))
            {
                return false;
            }
            if (pageUrl.Contains(".openbadges.org"))
            {
                return false;
            }
            if (pageUrl.Contains("clever."))
            {
                return false;
            }
            if (pageUrl.Contains("arenaservices.cdn.arkadiumhosted.com"))
            {
                return false;
            }

            return true;
        }


        void WebOnNavigated(object sender, WebNavigatedEventArgs e)
        {
            var uri = new Uri(e.Url);
            string lwrUrl = e.Url.ToLower();

            //Platform specific oddities
            if (Device.RuntimePlatform == Device.Android)
            {
                if (IsCommandUrl(lwrUrl))
                {
                    // Mirrors the iOS dispatch in WebOnNavigating; each login command loads the
                    // dashboard, deletion relaunches an account, and library selection loads the
                    // selection page.
                    var query = Utilities.DecodeQueryParameters(uri);
                    var act = Utilities.GetStrDictValue(query, "act");
                    var cmd = Utilities.GetMobileCommand(act);
                    switch (cmd)
                    {
                        case MobileCommands.FirstMobileLogin:
                            FirstMobileLoginCommand(query);
                            Browser.Source = Status.AccessURL + "/MyDashboard.aspx";
                            break;
                        case MobileCommands.MobileLogin:
                            MobileLoginCommand(query);
                            Browser.Source = Status.AccessURL + "/MyDashboard.aspx";
                            break;
                        case MobileCommands.MobileRegistration:
                            MobileRegistrationCommand(query);
                            Browser.Source = Status.AccessURL + "/MyDashboard.aspx";
                            break;
                        case MobileCommands.DeleteCachedLogin:
                            DeleteCachedLoginCommand(query);
                            Utilities.LaunchFirstOrLastLibraryAccount();
                            break;
                        case MobileCommands.LibrarySelection:
                            LibrarySelectionCommand(query);
                            Browser.Source = Utilities.BuildCommandUrl(CommandUrl.LibrarySelect, Status);
                            break;
                    }

                }

                //use this to take us back to the start if the site has timed out
                else if (WebTimedOut(lwrUrl))
                {
                    // Restarts from the saved account after a session-ending page loads.
                    Utilities.LaunchFirstOrLastLibraryAccount();
                }
            }


            // Runs on every platform after the command handling: a timeout or failure hides the
            // browser and replaces its content with an inline offline message.
            if (e.Result == WebNavigationResult.Timeout || e.Result == WebNavigationResult.Failure)
            {
                ShowSiteNotReachableView();
                Browser.Source = new HtmlWebViewSource { Html = "<html><body><b>Internet was not reachable - poor or no internet connection - try later.</b></body></html>" };
            }
            else
            {
                // Any other result, including a cancelled navigation, shows the browser.
                Browser.IsVisible = true;
            }
        }
    }
}
