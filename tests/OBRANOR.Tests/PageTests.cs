/*
 * Checks the pages reached from the flyout menu: My programs, About and Find a library. The static
 * helpers get the single ListView on the current page, the cell built for a row, and a context
 * action of that cell by its text. With them a test can tap a row, choose More or Delete, or pull
 * to refresh as a person would. Accounts saved before Start are listed most recent first, and
 * choosing one opens its login address.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace OBRANOR.Tests
{
    public class PageTests : AppTest
    {
        static ListView Programs => Find<ListView>(Front).Single();
        /// <summary>
        /// The templated cell for that row; its BindingContext is the Customer shown.
        /// </summary>
        static Cell Row(int index) => ((ITemplatedItemsView<Cell>)Programs).TemplatedItems[index];
        /// <summary>
        /// Activate runs the action as the long-press menu would; Single throws unless exactly one
        /// action has that text.
        /// </summary>
        static void Act(int row, string action) => ((IMenuItemController)Row(row).ContextActions.Single(a => a.Text == action)).Activate();

        [Fact]
        public void TheFlyoutFindsALibraryAndOpensMyProgramsAndAbout()
        {
            Save(East, "east", 5);
            Start();

            Select("My programs");
            Assert.IsType<AccountList>(Front);
            Select("About");
            Assert.IsType<AboutPage>(Front);

            Select("Find a library");
            // Find a library clears the selected account before opening library selection.
            Assert.Null(BrowserPage.Status.Account);
            Assert.Equal(LibrarySelection, Url);
        }

        [Fact]
        public void AboutShowsTheVersionAndItsButtonsLeadOn()
        {
            Save(East, "east", 5);
            Start();
            Select("About");

            Assert.Contains("v1.90", Front.FindByName<Label>("AppVersion").Text);
            Click("My programs");
            Assert.IsType<AccountList>(Front);

            Select("About");
            Click("Find a library");
            Assert.Equal(LibrarySelection, Url);
        }

        [Fact]
        public void OpenBrowserAndGoToUrlShowsTheBrowserPageThere()
        {
            Start();
            Select("About");

            // Called while About is showing, to check that the message switches the detail back to
            // the browser page.
            Utilities.OpenBrowserAndGoToUrl(East + "/books.aspx");

            Assert.IsType<BrowserPage>(Front);
            Assert.Equal(East + "/books.aspx", Url);
        }

        [Fact]
        public void MyProgramsListsTheAccountsAndTapOrMoreLogsIntoOne()
        {
            Save(East, "east", 5);
            Save(Central, "central", 60);
            Start();
            Select("My programs");

            // east is 5 minutes old and central 60, so east is row 0; LibraryAndProgramName joins
            // library and program with a comma.
            Assert.Equal(new[] { "east Library, Summer", "central Library, Summer" }, AccountList.Items.Select(c => c.LibraryAndProgramName));
            // Tapping row 1 logs in the central account.
            Programs.NotifyRowTapped(1, Row(1));
            Assert.Equal(Login(Central, "central"), Url);

            Select("My programs");
            Act(0, "More");
            Assert.Equal(Login(East, "east"), Url);
        }

        [Fact]
        public void DeleteAsksThenForgetsTheAccount()
        {
            Save(East, "east", 5);
            Start();
            Select("My programs");

            Act(0, "Delete");
            Assert.Equal("Logout from this program?", activity.Alert.Message);
            // Answering no keeps the account; answering yes below deletes it, and with none left
            // library selection opens.
            activity.AnswerAlert(false);
            Assert.Single(Saved);

            Act(0, "Delete");
            activity.AnswerAlert(true);
            Assert.Empty(Saved);
            Assert.Equal(LibrarySelection, Url);
        }

        [Fact]
        public void AnEmptyListShowsItsMessageAndPullToRefreshShowsNewRows()
        {
            Start();
            Select("My programs");
            Label message = Front.FindByName<Label>("NoProgramsMessage");

            Assert.False(Programs.IsVisible);
            Assert.True(message.IsVisible);

            // The account is saved after the page opened, so only the refresh can make its row
            // appear; FirstLastName joins the names with a space.
            Save(East, "east", 5);
            Programs.SendRefreshing();
            Assert.True(Programs.IsVisible);
            Assert.False(message.IsVisible);
            Assert.Equal("Sam east", ((Customer)Row(0).BindingContext).FirstLastName);

            Click("Find a library");
            Assert.IsType<BrowserPage>(Front);
        }
    }
}
