/*
 * Keeps library accounts as Customer rows in a SQLite file in the Personal folder, creating the
 * table on first use. The constructor loads every row into Customers once; later saves and deletes
 * change only the database, not that collection.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using SQLite;

namespace OBRANOR.LocalDataAccess
{
    /// <summary>
    /// The saved library accounts, in the sqlite-net file under the Personal folder.
    /// </summary>
    public class CustomersDataAccess
    {
        private readonly SQLiteConnection database;

        public ObservableCollection<Customer> Customers { get; set; }

        public CustomersDataAccess()
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            database = new SQLiteConnection(Path.Combine(folder, "Customers.db3"));
            database.CreateTable<Customer>();
            Customers = new ObservableCollection<Customer>(database.Table<Customer>());
        }

        public Customer GetCustomer(int id)
        {
            // sqlite-net's Find gives null when no row has that key.
            return database.Find<Customer>(id);
        }

        public Customer GetLastUsedOrFirstCustomer()
        {
            // Most recent LastUsed first; null when the table is empty.
            return database.Table<Customer>().OrderByDescending(c => c.LastUsed).FirstOrDefault();
        }

        /// <summary>
        /// Inserts a new account (Id 0), else updates it; returns the row's Id.
        /// </summary>
        public int SaveCustomer(Customer customer)
        {
            if (customer.Id != 0)
            {
                database.Update(customer);
            }
            else
            {
                database.Insert(customer);
            }
            return customer.Id;
        }

        public void DeleteCustomer(Customer customer)
        {
            database.Delete(customer);
        }
    }
}
