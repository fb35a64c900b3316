/*
 * Holds the currently selected account in a single lazily created instance reached through
 * Instance. Assigning Account copies the customer's fields into flat public fields and derives
 * AccessDomain from its URL; assigning null clears part of them.
 */
using System;

namespace OBRANOR
{
    public sealed class AppStatus
    {
        private static AppStatus _instance;

        /// <returns>Instance of the object.</returns>
        public static AppStatus Instance
        {
            get
            {
                // Created on the first read and reused afterwards; the private constructor blocks
                // any other instance.
                _instance = _instance ?? new AppStatus();

                return _instance;
            }
        }

        private AppStatus() { }

        public string UserDeviceKey = "";
        public string FirstName = "";
        public string LastName = "";
        public string Username = "";
        public string ProgramName = "";
        public int TenID = -1;
        public int LibID = -1;
        public string LibName = "";
        public string AccessURL = "";
        public string AccessDomain = "";
        public bool AccountsSetUp = false;
        public bool AccountSelected = false;
        public int Workflow = 0;
        private Customer _account = null;


        /// <summary>
        /// Store Information About Account
        /// </summary>
        public Customer Account
        {
            get
            {
                return _account;
            }

            set
            {
                //clear all info if it is null
                if (value == null)
                {
                    // Only these fields and AccountSelected are reset; Username, TenID, LibID,
                    // LibName and ProgramName keep their last values.
                    UserDeviceKey = AccessURL = AccessDomain = FirstName = LastName = "";
                    AccountSelected = false;
                    _account = null;
                }
                //otherwise set info
                else
                {
                    _account = value;
                    UserDeviceKey = value.UserDeviceKey;
                    FirstName = value.FirstName;
                    LastName = value.LastName;
                    Username = value.Username;
                    TenID = value.TenId;
                    LibID = value.LibraryId;
                    LibName = value.LibraryName;
                    AccessURL = value.LibraryUrl;
                    string temp = AccessURL.Replace("https://", "").Replace("http://", "").Replace("/", "");
                    AccessDomain = temp.Substring(temp.IndexOf('.') + 1);
                    AccountSelected = true;
                }
            }
        }
    }
}
