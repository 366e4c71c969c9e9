/*
 * Keeps one account's profile on disk: a directory holding the account serialized as JSON and a
 * LiteDB store file. Create goes through the private constructor, which writes the given account's
 * JSON and opens its store. The public constructor instead reads that JSON back by id and opens
 * the same store. Close disposes the store and clears both properties, after which ProfilePath
 * throws, so the store has to be closed before another instance opens it.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using LiteDB;
using LANVERIX.Server.Config;
using LANVERIX.Models;
using LANVERIX.Server.Validation;

namespace LANVERIX.Server.Profile
{
    public class AccountProfile
    {
        /// <summary>
        /// Throws once Close has cleared Account, rather than building a path from a missing id.
        /// </summary>
        public string ProfilePath
        {
            get
            {
                if (this.Account == null)
                {
                    throw new Exception("Account object has not been set");
                }
                return GetProfilePath(Account.AccountId);
            }
        }
        public Models.Account Account { get; private set; }

        public LiteDatabase Database { get; private set; }

        /// <summary>
        /// A failure while disposing is only logged; the finally block still clears Account and
        /// Database, so a second Close does nothing.
        /// </summary>
        public void Close()
        {
            try
            {
                this.Database?.Dispose();
            }
            catch (Exception x)
            {
                LoggingContext.Current.Error("Failed to close AccountProfile: " + x.Message);
            }
            finally
            {
                this.Account = null;
                this.Database = null;
            }
        }

        #region statics

        public static string GetProfilePath(int accountId)
        {
            return LANVERIXServerPaths.AccountData(accountId);
        }

        public static string GetDataFilePath(int accountId)
        {
            return Path.Combine(GetProfilePath(accountId), "accountdata.json");
        }

        public static string GetDBFilePath(int accountId)
        {
            return Path.Combine(GetProfilePath(accountId), "state.db");
        }

        /// <summary>
        /// A profile counts as existing only when both the directory and accountdata.json are
        /// present; state.db is not checked.
        /// </summary>
        public static bool Exists(int accountId)
        {
            return (Directory.Exists(GetProfilePath(accountId)) && File.Exists(GetDataFilePath(accountId)));
        }
        
        /// <summary>
        /// Overwrites any saved accountdata.json for this id with the given account, while a
        /// state.db already present is opened and kept.
        /// </summary>
        private AccountProfile(LANVERIX.Models.Account account)
        {
            Account = account;
            Database = new LiteDatabase(GetDBFilePath(account.AccountId));
            Save();
        }

        public static AccountProfile Create(Models.Account account)
        {
            return new AccountProfile(account);
        }

        /// <summary>
        /// Reads and deserializes the saved account without opening the store; File.ReadAllText
        /// throws when the data file is missing.
        /// </summary>
        public static LANVERIX.Models.Account CreateAccount(int accountid)
        {
            var str = File.ReadAllText(GetDataFilePath(accountid));
            return LANVERIXSerialize.Deserialize<LANVERIX.Models.Account>(str);
        }

        /// <summary>
        /// Loads an existing profile and writes nothing, so it depends on an earlier Create for the
        /// same id.
        /// </summary>
        public AccountProfile(int accountid)
        {
            Account = CreateAccount(accountid);
            Database = new LiteDatabase(GetDBFilePath(accountid));
        }
        #endregion

        private void Save()
        {
            string txt = LANVERIXSerialize.Serialize(Account);
            File.WriteAllText(GetDataFilePath(Account.AccountId), txt);
        }
    }
}
