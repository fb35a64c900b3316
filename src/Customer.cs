/*
 * Describes one saved program account as a row of the SQLite table Customers, keyed by an
 * auto-increment Id. Each stored property raises PropertyChanged with its own name when set, so
 * bound list cells update. Three read-only properties build display text from the stored fields.
 */
using System;
using System.ComponentModel;

namespace OBRANOR
{
    [SQLite.Table("Customers")]
    public class Customer : INotifyPropertyChanged
    {

        private int _id;
        private int _libraryId;
        private string _libraryName;
        private string _libraryUrl;

        private string _ProgramName;
        private string _UserDeviceKey;
        private string _FirstName;
        private string _LastName;
        private string _Username;
        private int _TenId;
        private DateTime _lastUsed;


        /// <summary>
        /// Assigned by SQLite on insert; the list cells bind their More and Delete actions to it
        /// and act only on positive values.
        /// </summary>
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id
        {
            get { return _id; }

            set
            {

                _id = value;
                OnPropertyChanged("Id");
            }
        }

        public int LibraryId
        {
            get { return _libraryId; }

            set
            {

                _libraryId = value;

                OnPropertyChanged("LibraryId");
            }
        }

        public string LibraryName
        {
            get { return _libraryName; }

            set
            {

                _libraryName = value;

                OnPropertyChanged("LibraryName");
            }
        }

        public string LibraryUrl
        {
            get { return _libraryUrl; }

            set
            {

                _libraryUrl = value;

                OnPropertyChanged("LibraryUrl");
            }
        }

        public string ProgramName
        {
            get
            {
                return _ProgramName;
            }
            set
            {
                _ProgramName = value;
                OnPropertyChanged("ProgramName");
            }
        }

        public string UserDeviceKey
        {
            get
            {
                return _UserDeviceKey;
            }
            set
            {
                _UserDeviceKey = value;
                OnPropertyChanged("UserDeviceKey");
            }
        }

        public string FirstName
        {
            get
            {
                return _FirstName;
            }
            set
            {
                _FirstName = value;
                OnPropertyChanged("FirstName");
            }
        }

        public string LastName
        {
            get
            {
                return _LastName;
            }
            set
            {
                _LastName = value;
                OnPropertyChanged("LastName");
            }
        }

        /// <summary>
        /// Computed on each read and never raised through PropertyChanged, so a bound label keeps
        /// its old text after FirstName or LastName changes until the cell rebinds. A null part
        /// concatenates as empty, so a null FirstName leaves a leading space.
        /// </summary>
        public string FirstLastName
        {
            get
            {
                return FirstName + " " + LastName;

            }
        }

        /// <summary>
        /// LibraryName "Central" and ProgramName "Summer" give "Central, Summer"; like
        /// FirstLastName it raises no change notification.
        /// </summary>
        public string LibraryAndProgramName
        {
            get
            {
                return LibraryName+", "+ProgramName;

            }
        }
        /// <summary>
        /// Keeps the trailing comma and space even when LibraryName is null or empty, giving just
        /// ", ".
        /// </summary>
        public string LibraryNameWithComma
        {
            get
            {
                return LibraryName + ", ";

            }
        }

        public string Username
        {
            get
            {
                return _Username;
            }
            set
            {
                _Username = value;
                OnPropertyChanged("Username");
            }
        }

        public int TenId
        {
            get
            {
                return _TenId;
            }
            set
            {
                _TenId = value;
                 OnPropertyChanged("TenId");
            }
        }

        public DateTime LastUsed
        {
            get
            {
                return this._lastUsed;
            }

            set
            {
                this._lastUsed = value;
                OnPropertyChanged("LastUsed");
            }
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no subscribers the null check makes this a no-op; the name passed must match the
        /// property name for bindings to pick up the change.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
