/*
 * Builds a static About screen: the constructor styles two labels as HTML, one carrying the
 * Version constant in its heading, and keeps the scroll bar visible. The two button handlers don't
 * navigate themselves; they publish MessagingCenter messages for a subscriber to act on.
 */
using System;

using Xamarin.Forms;

namespace OBRANOR
{
    public partial class AboutPage : ContentPage
    {
        /// <summary>
        /// Appended to the welcome heading, so changing it changes only that shown text.
        /// </summary>
        const string Version = "v1.90";

        public AboutPage()
        {            
            InitializeComponent();

            Title = "About TalnoLix";


            AboutLayout.IsVisible = true;
            // TextType must be Html for the span markup in Text to render as colored text rather
            // than literal tags.
            AppVersion.TextType = TextType.Html;
            AppVersion.FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)) * 1.0;
            AppVersion.Text = "Welcome to <span style=\"color: #375517;\">READ</span><span style=\"color: #ba1615;\">squared</span> " + Version;


            AboutInfo.TextType = TextType.Html;
            AboutInfo.FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label));
            AboutInfo.Text = "TalnoLix offers libraries and schools a platform for patrons and students to securely log their reading, participate in library events and activities, and keep a record of reading program participation, either as an individual or a family.<br>" +
                             "<br>Every library is unique and program offerings can vary. These programs can be accessed in a web browser or with this app. You can participate in programs offered by multiple libraries or schools at the same time, if they allow you to do so. For more information contact your participating library or school. <br>";

            ScrollViewContainer.VerticalScrollBarVisibility = ScrollBarVisibility.Always;
        }

        /// <summary>
        /// Send to the library selection
        /// </summary>
        void FindClicked(object sender, EventArgs e)
        {
            MessagingCenter.Send(EventArgs.Empty, "NavToLibrarySelection");
        }

        void ProgramsClicked(object sender, EventArgs e)
        {
            // As in FindClicked, the sender object is EventArgs.Empty, so TSender is EventArgs and
            // subscribers must subscribe with that type under this message name.
            MessagingCenter.Send(EventArgs.Empty, "NavToPrograms");
        }

    }
}
