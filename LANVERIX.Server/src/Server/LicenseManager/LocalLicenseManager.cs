using LANVERIX.Models;
using LANVERIX.Server.DbAbstractions;
using LANVERIX.Server.Profile;
using LANVERIX.Server.Service.LicenseManager;
using Jalnerel.General.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace LANVERIX.Server.LicenseManager
{
    /// <summary>
    /// Provides a local license manager for the system
    /// </summary>
    public class LocalLicenseManager : ILicenseManager, INotifyPropertyChanged
    {
        /*
         * Fields
         */

        /// <summary>
        /// The database
        /// </summary>
        private IModelDBAbstraction db;

        /*
         * Properties
         */

        /// <summary>
        /// Collection of product keys
        /// </summary>
        public ObservableCollection<ProductKey> ProductKeys { get; private set; } = new ObservableCollection<ProductKey>();

        /// <summary>
        /// Collection of sessions
        /// </summary>
        public ObservableCollection<Session> Sessions { get; private set; } = new ObservableCollection<Session>();

        /// <summary>
        /// Collection of products
        /// </summary>
        public ObservableCollection<Product> Products { get; private set; } = new ObservableCollection<Product>();

        /// <summary>
        /// Collection of groups
        /// </summary>
        public ObservableCollection<Group> Groups { get; private set; } = new ObservableCollection<Group>();

        /// <summary>
        /// Collection of check outs
        /// </summary>
        public ObservableCollection<CheckOut> CheckOuts { get; private set; } = new ObservableCollection<CheckOut>();

        /*
         * Events
         */

        /// <summary>
        /// Called when a property has changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /*
         * Methods
         */

        /// <summary>
        /// Sets the database that this license manager is using to store information
        /// </summary>
        /// <param name="db">Database</param>
        public void SetDatabase(IModelDBAbstraction db)
        {
            this.db = db;
        }

        public void SetDatabase(AccountProfile profile)
        {
            var db = new LiteDBModelDBAbstraction(profile.Database);
            SetDatabase(db);
        }

        /// <summary>
        /// Add an entry to the license manager log
        /// </summary>
        /// <param name="action">Action taken</param>
        /// <param name="message">Message</param>
        public virtual void AddLog(LogAction action, string message)
        {
            db.AddLog(new LogEntry(action, message));
        }

        /// <summary>
        /// Renew a given checkout
        /// </summary>
        /// <param name="checkOut"></param>
        /// <returns></returns>
        public virtual CheckOutRenewal Renew(CheckOut checkOut)
        {
            // The new expiry is always 10 minutes from the moment of renewal, not from the
            // previous ValidTo. For example, a renewal made 3 minutes before expiry gives 10 fresh
            // minutes, not 13.
            var renewal = new CheckOutRenewal()
            {
                RenewalTime = DateTime.UtcNow,
                ValidTo = DateTime.UtcNow.AddMinutes(10)
            };
            // The checkout's ValidTo always matches its latest renewal. Renews gains one entry per
            // call. Both are set before the database update so the stored record includes them.
            checkOut.ValidTo = renewal.ValidTo;
            checkOut.Renews.Add(renewal);
            db.UpdateCheckOut(checkOut);
            return renewal;
        }

        /// <summary>
        /// Add a new product key
        /// </summary>
        /// <param name="pk">Product key string</param>
        public virtual void AddProductKey(ProductKey pk)
        {
            // The duplicate check is case-insensitive, but it only sees keys already in memory, so
            // Populate should have run first.
            if (ProductKeys.Any(x => x.KeyString.Equals(pk.KeyString, StringComparison.CurrentCultureIgnoreCase)))
            {
                // Note: We have this constraint to avoid a complex situation around adding more seats
                // to a license. There are cases where the key will have to be entered multiple times
                // and some log fiddling would be required. There is no reason for a user to 
                // purposefully add the same key string.
                throw new DuplicateProductKeyException(pk.KeyString);
            }
            // Each mutation writes the database first, then memory, then the log. If the database
            // call throws, the in-memory collections stay unchanged.
            db.AddProductKey(pk);
            ProductKeys.Add(pk);
            AddLog(LogAction.ProductKeyAdded, $"Key={pk.KeyString}, Id={pk.Id}, ValidTo={pk.ValidTo}");
        }

        /// <summary>
        /// Close a session so that it can no longer be used by the client
        /// </summary>
        /// <param name="session">Session to close</param>
        public virtual void CloseSession(Session session)
        {
            // ToArray takes a snapshot because ReturnCheckedOutLicense removes entries from
            // CheckOuts. Enumerating the live query while it shrinks would throw
            // InvalidOperationException.
            var current = CheckOuts.Where(x => x.SessionId == session.Id).ToArray();

            foreach (var c in current)
            {
                ReturnCheckedOutLicense(c);
            }
            DeleteSession(session);
            // numCheckOuts is the snapshot count, taken before the checkouts were returned.
            AddLog(LogAction.SessionClosed,
                   $"sessionid={session.Id}, numCheckOuts={current.Length}");
        }

        public virtual void Close()
        {
            // Safe to call before a database is set. Every other member needs SetDatabase to have
            // been called.
            db?.Close();
        }

        /// <summary>
        /// Delete a product key
        /// </summary>
        /// <param name="pk">Product key string</param>
        public virtual void DeleteProductKey(ProductKey pk)
        {
            // Seats drawn on this key are returned first, so no checkout is left pointing at a
            // deleted key. The snapshot is needed for the same reason as in CloseSession.
            var current = CheckOuts.Where(x => x.ProductKeyId == pk.Id).ToArray();
            ReturnCheckedOutLicenses(current);

            db.DeleteProductKey(pk);
            // Removal matches by Id, so a different instance of the same key still removes the
            // held one. If nothing matches, Remove(null) returns false without throwing.
            ProductKeys.Remove(ProductKeys.FirstOrDefault(o => o.Id == pk.Id));
            AddLog(LogAction.ProductKeyDeleted, $"Key={pk.KeyString}, Id={pk.Id}, ValidTo={pk.ValidTo}");
        }

        /// <summary>
        /// Update a product key
        /// </summary>
        /// <param name="pk">Product key</param>
        public virtual void UpdateProductKey(ProductKey pk)
        {
            db.UpdateProductKey(pk);
            var found = ProductKeys.FirstOrDefault(k => k.Id == pk.Id);
            // When the caller passed the very instance held in memory, it already carries the new
            // values. Fields are copied only onto a distinct instance.
            if (found != null && found != pk)
            {
                // Group membership is replaced as a whole, not merged with the old list.
                found.GroupMembership.Clear();
                found.GroupMembership.AddRange(pk.GroupMembership);
                found.KeyString = pk.KeyString;
                found.MaxCount = pk.MaxCount;
                found.ProductId = pk.ProductId;
                found.ProductKeyId = pk.ProductKeyId;
                found.RegistrationId = pk.RegistrationId;
                found.ValidTo = pk.ValidTo;
            }
            AddLog(LogAction.ProductKeyUpdated, $"Key={pk.KeyString}, Id={pk.Id}, ValidTo={pk.ValidTo}");
        }

        /// <summary>
        /// Add a product
        /// </summary>
        /// <param name="product">Product</param>
        public virtual void AddProduct(Product product)
        {
            // Products are unique by Id. Names may repeat.
            if (Products.Any(x => x.Id == product.Id))
            {
                throw new DuplicateProductException(product);
            }
            db.AddProduct(product);
            Products.Add(product);
            AddLog(LogAction.ProductAdded, $"Name={product.Name}, Id={product.Id}");
        }

        /// <summary>
        /// Add or update a product in the database
        /// </summary>
        /// <param name="product">Product to add or update</param>
        public virtual void AddOrUpdateProduct(Product product)
        {
            var old = Products.FirstOrDefault(p => p.Id == product.Id);
            if (old != null)
            {
                // An existing Id routes to UpdateProduct, so AddProduct never sees a duplicate
                // from here.
                UpdateProduct(product);
                return;
            }
            AddProduct(product);
        }

        /// <summary>
        /// Delete a product
        /// </summary>
        /// <param name="product">Product</param>
        public virtual void DeleteProduct(Product product)
        {
            db.DeleteProduct(product);
            Products.Remove(Products.FirstOrDefault(o => o.Id == product.Id));
            AddLog(LogAction.ProductDeleted, $"Name={product.Name}, Id={product.Id}");
        }

        /// <summary>
        /// Populate the license manager structures with live data from the database
        /// </summary>
        public virtual void Populate()
        {
            // Everything in memory is dropped and reloaded from the database, so any state that is
            // only in memory is lost.
            ProductKeys.Clear();
            Sessions.Clear();
            Products.Clear();
            Groups.Clear();
            CheckOuts.Clear();

            Products.AddRange(db.GetProducts());
            ProductKeys.AddRange(db.GetProductKeys());
            Sessions.AddRange(db.GetSessions());
            Groups.AddRange(db.GetGroups());
            CheckOuts.AddRange(db.GetCheckOuts());
        }

        /// <summary>
        /// Update a product
        /// </summary>
        /// <param name="product">Product</param>
        public virtual void UpdateProduct(Product product)
        {
            db.UpdateProduct(product);
            var found = Products.FirstOrDefault(k => k.Id == product.Id);
            if (found != null && found != product)
            {
                found.Name = product.Name;
                found.PassCode = product.PassCode;
            }
            AddLog(LogAction.ProductUpdated, $"Name={product.Name}, Id={product.Id}");
        }

        /// <summary>
        /// Add a group
        /// </summary>
        /// <param name="group">Group</param>
        public virtual void AddGroup(Group group)
        {
            // Names are required and compared with ==, which is case-sensitive and ordinal, unlike
            // the product key check.
            if (string.IsNullOrEmpty(group.Name))
            {
                throw new ArgumentException("Group name cannot be empty");
            }
            if (Groups.Any(x => x.Name == group.Name))
            {
                throw new DuplicateGroupException(group.Name);
            }
            db.AddGroup(group);
            Groups.Add(group);
            AddLog(LogAction.GroupAdded, $"Name={group.Name}, Id={group.Id}");
        }

        /// <summary>
        /// Delete a group
        /// </summary>
        /// <param name="group">Group</param>
        public virtual void DeleteGroup(Group group)
        {
            // Returns every seat held under this group before the group goes. The array snapshot
            // keeps the enumeration valid while CheckOuts shrinks.
            var current = CheckOuts.Where(x => x.GroupId == group.Id).ToArray();
            ReturnCheckedOutLicenses(current);

            db.DeleteGroup(group);
            Groups.Remove(Groups.FirstOrDefault(o => o.Id == group.Id));
            AddLog(LogAction.GroupDeleted, $"Name={group.Name}, Id={group.Id}");
        }

        /// <summary>
        /// Update a group
        /// </summary>
        /// <param name="group">Group</param>
        public virtual void UpdateGroup(Group group)
        {
            db.UpdateGroup(group);
            var found = Groups.FirstOrDefault(k => k.Id == group.Id);
            if (found != null && found != group)
            {
                found.Description = group.Description;
                found.Name = group.Name;
            }
            AddLog(LogAction.GroupUpdated, $"Name={group.Name}, Id={group.Id}");
        }

        /// <summary>
        /// Add a session
        /// </summary>
        /// <param name="session">Session to add to the manager</param>
        public virtual void AddSession(Session session)
        {
            db.AddSession(session);
            Sessions.Add(session);
            AddLog(LogAction.SessionAdded,
                   $"Id={session.Id}, Addr={session.Addr}, Established={session.Established}");
        }

        /// <summary>
        /// Delete a session
        /// </summary>
        /// <param name="session">Session</param>
        public virtual void DeleteSession(Session session)
        {
            db.DeleteSession(session);
            Sessions.Remove(Sessions.FirstOrDefault(o => o.Id == session.Id));
            AddLog(LogAction.SessionDeleted,
                   $"Id={session.Id}, Addr={session.Addr}, Established={session.Established}");
        }

        /// <summary>
        /// Update a session
        /// </summary>
        /// <param name="session">Session</param>
        public virtual void UpdateSession(Session session)
        {
            db.UpdateSession(session);
            var found = Sessions.FirstOrDefault(k => k.Id == session.Id);
            if (found != null && found != session)
            {
                found.Addr = session.Addr;
                found.Established = session.Established;
                found.IsValid = session.IsValid;
                found.Riid = session.Riid;
            }
            AddLog(LogAction.SessionUpdated,
                   $"Id={session.Id}, Addr={session.Addr}, Established={session.Established}");
        }

        /// <summary>
        /// Check out the next available key.
        /// </summary>
        /// <param name="group">Group</param>
        /// <param name="product">Product</param>
        /// <returns>CheckOut object</returns>
        public virtual CheckOut CheckOutLicense(Session session, Group group, Product product)
        {
            // Keys don't expire in validity. They just aren't counted in available keys.
            var possibleKeys = ProductKeys.Where(x => x.GroupMembership.Contains(group.Id) &&
                                                      x.ProductId == product.Id && x.ValidTo > DateTime.UtcNow);

            // Counts the current checkouts for one key, limited to this group and product. It is
            // re-run for every candidate key.
            Func<Guid, int> countCurrent = id => CheckOuts
                .Where(x => x.GroupId == group.Id && x.ProductId == product.Id && x.ProductKeyId == id).Count();

            // Picks the first matching key that still has a free seat for this group. For example,
            // MaxCount 5 with 5 checkouts of this group and product on that key leaves 0, so the
            // key is skipped. Only checkouts made under this group are counted against the key.
            ProductKey key = possibleKeys.FirstOrDefault(x => x.MaxCount - countCurrent(x.Id) > 0);
            if (key == null)
            {
                throw new NoFreeProductKeyException();
            }
            var checkOut = new CheckOut()
            {
                GroupId = group.Id,
                ProductId = product.Id,
                ProductKeyId = key.Id,
                SessionId = session.Id,
                Renews = new List<CheckOutRenewal>(),
                ValidTo = DateTime.UtcNow.AddMinutes(10)
            };
            // A new checkout gets the same 10-minute window that a renewal grants.
            db.AddCheckOut(checkOut);
            CheckOuts.Add(checkOut);
            AddLog(LogAction.CheckedOut, $"Id={checkOut.Id}, GroupId={checkOut.GroupId}, ProductId={checkOut.ProductId}, " +
                                                $"SessionId={checkOut.SessionId}, ValidTo={checkOut.ValidTo}");
            return checkOut;
        }

        private void ReturnCheckedOutLicenses(IEnumerable<CheckOut> current)
        {
            foreach (var checkOut in current)
            {
                ReturnCheckedOutLicense(checkOut);
            }
        }

        /// <summary>
        /// Return a checked out license
        /// </summary>
        /// <param name="checkOut"></param>
        public void ReturnCheckedOutLicense(CheckOut checkOut)
        {
            db.DeleteCheckOut(checkOut);
            CheckOuts.Remove(CheckOuts.FirstOrDefault(o => o.Id == checkOut.Id));
            AddLog(LogAction.CheckOutReturned, $"Id={checkOut.Id}, GroupId={checkOut.GroupId}, ProductId={checkOut.ProductId}, " +
                                                $"SessionId={checkOut.SessionId}, ValidTo={checkOut.ValidTo}");
        }
    }
}
