/*
 * Creates the main page and records when the app goes to sleep; on resume it publishes a Reload
 * message once at least 15 minutes have passed.
 */
using System;

using Xamarin.Forms;

namespace OBRANOR
{
    public partial class App : Application
{
        public DateTime SleepTime = DateTime.Now;

        public App ()
		{
			InitializeComponent();
      
			MainPage = new MainPage();
        }

        protected override void OnStart()
        {
            
        }

        protected override void OnSleep()
        {
            //save time when app was put to sleep
            SleepTime = DateTime.Now;
           
        }

        protected override void OnResume()
        {
            //reload if 15 minutes or longer 
            if (SleepTime.AddMinutes(15) <= DateTime.Now)
            {
                MessagingCenter.Send(EventArgs.Empty, "Reload");
                
            }
        }
    }
}
