/*
 * Lists the saved program accounts from local storage and lets the user open or remove them. The
 * page loads the list into the static Items and LstView on construction and on pull-to-refresh,
 * and shows either the list or an empty-list message. Each row is a TextViewCell whose More and
 * Delete actions exist both as context menu items and as buttons, all carrying the row's Id.
 * Delete asks for confirmation, then calls back into the page, which removes the record, reloads
 * the list and publishes a navigation message when no accounts remain.
 */
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace OBRANOR
{
    public partial class AccountList : ContentPage
    {
        private Label NoProgramsLabel;

        public AccountList()
        {
            InitializeComponent();

            // LstView is static, so it must be set here before OnRefresh or DeleteLibraryAccount
            // use it; the most recently constructed page's list is the one they update.
            LstView = ProgramsList;
            NoProgramsLabel = NoProgramsMessage;
            // The list itself is passed as sender because OnRefresh casts its sender to ListView
            // to stop the refresh indicator.
            OnRefresh(LstView, EventArgs.Empty);
        }

        void FindLibraryClicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(EventArgs.Empty, "NavToLibrarySelection");
        }



        public static ObservableCollection<Customer> Items
        {
            get; set;
        }
        public static ListView LstView
        {
            get; set;
        }

        /// <summary>
        /// Gets called when a library row is tapped
        /// </summary>
        public void OnTap(Object sender, ItemTappedEventArgs e)
        {
            // The cast holds while ItemsSource is the Customers collection set in OnRefresh or
            // DeleteLibraryAccount.
            Customer customer = (Customer)e.Item;
            Utilities.LaunchLibraryAccount(customer.Id);
        }

        /// <summary>
        /// Removes the selected library from the list of saved accounts
        /// </summary>
        public void DeleteLibraryAccount(int id)
        {

            LocalDataAccess.CustomersDataAccess dataAccess = new LocalDataAccess.CustomersDataAccess();
            Customer account = dataAccess.GetCustomer(id);
            dataAccess.DeleteCustomer(account);

            //refresh account list
            dataAccess = new LocalDataAccess.CustomersDataAccess();
            // Items and ItemsSource are replaced with the collection from a new
            // CustomersDataAccess after the delete rather than edited in place.
            Items = dataAccess.Customers;
            LstView.ItemsSource = Items;

            // Reset on every delete, whether or not the deleted account was the one held there.
            BrowserPage.Status.Account = null;
            //if no libraries or programs are saved then go to the libraries
            if (Items.Count==0)
            {
                MessagingCenter.Send(EventArgs.Empty, "NavToLibrarySelection");             
            }
        }

        /// <summary>
        /// Refresh the account list
        /// </summary>
        void OnRefresh(object sender, EventArgs e)
        {
            LocalDataAccess.CustomersDataAccess dataAccess = new LocalDataAccess.CustomersDataAccess();
            Items = dataAccess.Customers;
            LstView.ItemsSource = Items;
            ListView lst = (ListView)sender;
            lst.IsRefreshing = false;

            if (Items.Count==0)
            {
                LstView.IsVisible = false;
                NoProgramsLabel.IsVisible = true;
            }
            else
            {
                LstView.IsVisible = true;
                NoProgramsLabel.IsVisible = false;
            }
        }
    }
    public class TextViewCell : ViewCell
    {
        public TextViewCell()
        {
            Label name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, "LibraryAndProgramName");
            Label person = new Label();
            person.SetBinding(Label.TextProperty, "FirstLastName");
            StackLayout buttons = new StackLayout { Orientation = StackOrientation.Horizontal };

            // Two actions, More and Delete, are built; IsDestructive picks the handler, and each
            // is added twice, as a context menu item and as a visible button, both bound to the
            // row's Id.
            foreach (MenuItem action in new[] { new MenuItem { Text = "More" }, new MenuItem { Text = "Delete", IsDestructive = true } })
            {
                EventHandler handler = action.IsDestructive ? OnDelete : (EventHandler)OnMore;
                action.SetBinding(MenuItem.CommandParameterProperty, "Id");
                action.Clicked += handler;
                ContextActions.Add(action);

                Button button = new Button { Text = action.Text };
                button.SetBinding(Button.CommandParameterProperty, "Id");
                button.Clicked += handler;
                buttons.Children.Add(button);
            }

            View = new StackLayout { Padding = 5, Children = { name, person, buttons } };
        }


        void OnMore(object sender, EventArgs e)
        {
            int Id;
            try
            {
                // The handler is shared: the MenuItem cast throws for a Button sender, and the
                // catch reads the same CommandParameter from the Button instead.
                MenuItem item = (MenuItem)sender;
                 Id = Convert.ToInt32(item.CommandParameter.ToString());
            }
            catch
            {
                Button item = (Button)sender;
                Id = Convert.ToInt32(item.CommandParameter.ToString());
               
            }
            // Only a positive Id opens an account; zero or less does nothing.
            if (Id > 0)
            {
                Utilities.LaunchLibraryAccount(Id);
            }

        }


        void OnDelete(object sender, EventArgs e)
        {
            int Id = -1;
            try
            {
                MenuItem item = (MenuItem)sender;
                Id = Convert.ToInt32(item.CommandParameter.ToString());
            }
            catch
            {
                Button item = (Button)sender;
                Id = Convert.ToInt32(item.CommandParameter.ToString());

            }

            if (Id > 0)
            {
                

                //show alert and get response. METhOD MUST BE RUN IN MAIN THREAD TO WOrK
                Device.BeginInvokeOnMainThread(async () =>
                {
                    // The page is found by walking three Parent levels up from the cell and
                    // casting, so the cell must sit exactly that deep under an AccountList or the
                    // cast throws.
                    var answer = await ((AccountList)this.Parent.Parent.Parent).DisplayAlert("Alert!", "Logout from this program?", "Yes", "No");

                    //yes
                    if (answer == true)
                    {
                        ((AccountList)this.Parent.Parent.Parent).DeleteLibraryAccount(Id);
                    }
                });

            }
        }

    }
    
}
