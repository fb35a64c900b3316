/*
 * Sends the routing command URLs through the web view and checks what they do to the saved
 * accounts and the shown address. lsel picks a library, fml and mr save an account for it, uml
 * updates the saved names and program, and dma deletes the current account. After dma the app
 * opens the next saved account, or library selection if none is left. The iOS test reads the
 * address from Browser.Source instead of the Android WebView's Url.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace OBRANOR.Tests
{
    public class CommandTests : AppTest
    {
        /// <summary>
        /// Each test appends a command name and its query to this prefix.
        /// </summary>
        const string Command = "https://routing/dispatch.php?act=";

        [Fact]
        public void OnAndroidLselFmlUmlAndDmaAreReadOnNavigated()
        {
            Start();

            GoTo(Lsel);
            // lsel redirects to the chosen library's app0 page. Its i, n and u values reappear in
            // the account that fml saves below: id 12, Central Library, Central.
            Assert.Equal(Central + "/app/app0.aspx?m=y", Url);

            GoTo(Command + "fml&id=key1&fn=Sam&ln=Ray&un=sray&pgm=Summer&tid=5");
            Assert.Equal(Central + "/MyDashboard.aspx", Url);
            Customer saved = Saved.Single();
            Assert.Equal((12, "Central Library", Central, "key1", "Sam", 5), (saved.LibraryId, saved.LibraryName, saved.LibraryUrl, saved.UserDeviceKey, saved.FirstName, saved.TenId));

            GoTo(Command + "uml&fn=Samuel&ln=Ray&un=sray&pgm=Winter");
            Customer updated = Saved.Single();
            Assert.Equal(("Samuel", "Winter"), (updated.FirstName, updated.ProgramName));
            // uml also refreshes LastUsed, besides changing the names.
            Assert.True(updated.LastUsed > saved.LastUsed);

            GoTo(Command + "dma");
            Assert.Empty(Saved);
            Assert.Equal(LibrarySelection, Url);
        }

        [Fact]
        public void MrSavesAnAccountAndDmaThenOpensTheNextSavedOne()
        {
            // East is saved an hour old before Start, so once dma deletes the Central account,
            // East is the only one left to open.
            Save(East, "east", 60);
            Start();

            GoTo(Lsel);
            GoTo(Command + "mr&id=key2&fn=Ann&ln=Lee&un=alee&pgm=Teens&tid=5");
            Assert.Equal(Central + "/MyDashboard.aspx", Url);
            Assert.Equal("key2", Saved.Single(c => c.LibraryId == 12).UserDeviceKey);

            GoTo(Command + "dma");
            Assert.Equal(Login(East, "east"), Url);
            Assert.Equal("east", Saved.Single().UserDeviceKey);
        }

        [Fact]
        public void OnIOSTheCommandsAreReadOnNavigating()
        {
            Start();
            ((AndroidPlatformServices)Device.PlatformServices).RuntimePlatform = Device.iOS;

            GoTo(Lsel);
            Assert.Equal(Central + "/app/app0.aspx?m=y", ((UrlWebViewSource)Browser.Source).Url);

            GoTo(Command + "fml&id=key1&fn=Sam&ln=Ray&un=sray&pgm=Summer&tid=5");
            Assert.Equal(Central + "/MyDashboard.aspx", ((UrlWebViewSource)Browser.Source).Url);
            Assert.Equal("key1", Saved.Single().UserDeviceKey);

            GoTo(Command + "dma");
            Assert.Empty(Saved);
            Assert.Equal(LibrarySelection, ((UrlWebViewSource)Browser.Source).Url);
        }

        [Fact]
        public void ATimedOutPageGoesBackToTheLastAccount()
        {
            Save(East, "east", 5);
            Start();

            // Each page is opened from books.aspx inside the library, and each must send the app
            // back to the saved account's login address.
            foreach (string page in new[] { "/login.aspx", "/Logout.aspx", "/timeout.aspx?r=1" })
            {
                GoTo(East + "/books.aspx");
                GoTo(East + page);
                Assert.Equal(Login(East, "east"), Url);
            }
        }
    }
}
