/*
 * Static helpers shared by the pages. They cover: cover-image paths under the app's Library
 * folder; parsing and typed lookup of URL query parameters; building portal command URLs from
 * AppStatus; and mapping "act" codes to MobileCommands. The launch and navigation methods only
 * send MessagingCenter messages, which MainPage subscribes to and turns into BrowserPage calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Xamarin.Forms;

namespace OBRANOR
{
    public class Utilities
    {
        public static string CoversLocation()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Steps up from the Personal folder to its sibling "Library" folder.
            string libFolder = Path.Combine(folder, "..", "Library");

            string coversFolder = Path.Combine(libFolder, "Covers");
            if (!Directory.Exists(coversFolder))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(coversFolder);

            }
            return coversFolder;


        }

        /// <summary>
        /// Appends ".jpg" to the name; by default an existing file is deleted so the caller writes
        /// a fresh image, and passing false keeps it.
        /// </summary>
        public static string CoverImageLocation(string filename, bool delete = true)
        {

            string HomeLibDir = CoversLocation();

            string filePath = Path.Combine(HomeLibDir, filename + ".jpg");

            if (File.Exists(filePath) && delete)
            {
                File.Delete(filePath);
            }

            return filePath;

        }

        /// <summary>
        /// For "?a=1&amp;b=x=y&amp;a=2;c" this gives a "1,2", b "x=y", c "": both &amp; and ;
        /// separate pairs, text after the first "=" is kept whole, repeated keys are joined with
        /// commas, and keys are case-sensitive.
        /// </summary>
        public static Dictionary<string, string> DecodeQueryParameters(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException("uri");

            if (uri.Query.Length == 0)
                return new Dictionary<string, string>();

            return uri.Query.TrimStart('?')
                            .Split(new[] { '&', ';' }, StringSplitOptions.RemoveEmptyEntries)
                            .Select(parameter => parameter.Split(new[] { '=' }, StringSplitOptions.None))
                            .GroupBy(parts => parts[0],
                                     parts => parts.Length > 2 ? string.Join("=", parts, 1, parts.Length - 1) :
                                                                  (parts.Length > 1 ? parts[1] : ""))
                            .ToDictionary(grouping => grouping.Key, grouping => string.Join(",", grouping));
        }

        /// <summary>
        /// Returns -1 both when the key is missing and when its value is not an integer.
        /// </summary>
        public static int GetIntDictValue(Dictionary<string, string> d, string key)
        {
            if (d.ContainsKey(key))
            {
                string value = d[key];
                int retval;

                return int.TryParse(value, out retval) ? retval : -1;
            }

            return -1;
        }

        /// <summary>
        /// HTML entities are decoded before URL escapes; a missing key returns "" rather than null.
        /// </summary>
        public static string GetStrDictValue(Dictionary<string, string> d, string key)
        {
            if (d.ContainsKey(key))
            {
                string val = WebUtility.HtmlDecode(d[key]);
                val = WebUtility.UrlDecode(val);
                return val;
            }
            return "";
        }

        public static void OpenBrowserAndGoToUrl(string navUrl)
        {
            MessagingCenter.Send(EventArgs.Empty, "OpenBrowserAndGoToUrl", navUrl);

        }


        public static void LaunchLibraryAccount(int id)
        {
            MessagingCenter.Send(EventArgs.Empty, "LaunchLibraryAccount", id);

        }

        public static void LaunchFirstOrLastLibraryAccount()
        {
            MessagingCenter.Send(EventArgs.Empty, "LoadLastOrFirst");

        }

        public static void StartLibrarySelection()
        {
            MessagingCenter.Send(EventArgs.Empty, "NavToLibrarySelection");

        }

        /// <summary>
        /// An unhandled CommandUrl value returns "".
        /// </summary>
        public static string BuildCommandUrl(CommandUrl cmd, AppStatus Status)
        {
            string url = "";
            switch (cmd)
            {
                case CommandUrl.UserLogin:
                    url = string.Format("{0}/app/app0a.aspx?m=y&tid={1}&id={2}", Status.AccessURL, Status.TenID, Status.UserDeviceKey);
                    break;


                case CommandUrl.LibrarySelect:
                    url = Status.AccessURL + "/app/app0.aspx?m=y";
                    break;


            }
            return url;
        }

        /// <summary>
        /// Exact, case-sensitive match on the "act" code; anything else, including "", gives
        /// Unknown.
        /// </summary>
        public static MobileCommands GetMobileCommand(string cmd)
        {
            switch (cmd)
            {
                case "fml":
                    return MobileCommands.FirstMobileLogin;
                case "uml":
                    return MobileCommands.MobileLogin;
                case "mr":
                    return MobileCommands.MobileRegistration;
                case "dma":
                    return MobileCommands.DeleteCachedLogin;
                case "lsel":
                    return MobileCommands.LibrarySelection;
            }
            return MobileCommands.Unknown;
        }

    }
}
