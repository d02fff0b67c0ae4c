/*
 * Opens one SQLite connection to a database file in the documents folder and offers the few reads
 * and writes the app needs. initialize must be awaited first, since every other method uses
 * dbConnection, and close releases the connection. The user and the keys are read as the first row
 * of their tables, so each table acts as a single configuration record.
 */
using PrivateMessaging.Models.Database;
using PrivateMessaging.Models.WebApi;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace PrivateMessaging.Controllers
{
    public class DatabaseController
    {
        string applicationRootPath = Environment.GetFolderPath(
            Environment.SpecialFolder.MyDocuments);

        string dbName = "PrivateMessaging.db";

        private SQLite.SQLiteConnection dbConnection;

        public async Task<bool> initialize()
        {
            // The connection is opened on a worker thread. A failure yields null, so initialize
            // returns false rather than throwing.
            dbConnection = await Task.Run(()=> {

                try
                {
                    return new SQLite.SQLiteConnection(
                        Path.Combine(applicationRootPath, dbName), true);

                }
                catch (Exception ex)
                {
                    return null;
                }

            });
            
            if(dbConnection == null)
            {
                return false;
            }
            return true;
        }

        public bool createTable<TableType>()
        {
            try
            {
                dbConnection.CreateTable<TableType>();
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        public Key getConfiguredKeys()
        {
            return getFirstRowFromTable<Key>();
        }

        public User getConfiguredUser()
        {
            return getFirstRowFromTable<User>();
        }

        public void setFirstTableValues<tableType>(tableType tableInstance)
        {
            dbConnection.Insert(tableInstance);
        }

        /// <summary>
        /// An empty table and a failed query both give default(tableType), which is null for these
        /// classes, so callers cannot tell the two apart.
        /// </summary>
        tableType getFirstRowFromTable<tableType>()
            where tableType: new()
        {
            try
            {
                if (dbConnection.Table<tableType>().Count() == 0)
                {
                    return default(tableType);
                }

                return dbConnection.Table<tableType>().First();
            }
            catch (Exception ex)
            {
                return default(tableType);
            }
        }

        public void createUserAccount(WebApiAuthRegisterModel registrationModel, int userId)
        {
            // Id is left to SQLite's auto-increment, and ServerId stores the id the caller passes
            // in.
            dbConnection.Insert(new User
            {
                ServerId = userId,
                Username = registrationModel.Username
            });
        }

        public void close()
        {
            dbConnection.Close();
        }

    }
}
