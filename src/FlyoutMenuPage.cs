/*
 * Builds the flyout's menu as a ListView of three FlyoutMenuPageItems, each drawn as a TextCell.
 * listView is public so that the selection can be read from outside the page.
 */
using Xamarin.Forms;

namespace OBRANOR
{
    /// <summary>
    /// The flyout's menu; MainPage.OnItemSelected acts on the item's ID.
    /// </summary>
    public class FlyoutMenuPage : ContentPage
    {
        public ListView listView;

        public FlyoutMenuPage()
        {
            Title = "Menu";

            listView = new ListView
            {
                ItemsSource = new[]
                {
                    new FlyoutMenuPageItem { ID = 0, Title = "Find a library" },
                    new FlyoutMenuPageItem { ID = 1, Title = "My programs", TargetType = typeof(AccountList) },
                    new FlyoutMenuPageItem { ID = 2, Title = "About", TargetType = typeof(AboutPage) }
                },
                ItemTemplate = new DataTemplate(typeof(TextCell))
            };
            // Each TextCell shows only its item's Title; ID and TargetType are not bound, and the
            // first item's TargetType stays null.
            listView.ItemTemplate.SetBinding(TextCell.TextProperty, "Title");

            Content = listView;
        }
    }
}
