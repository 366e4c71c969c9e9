/*
 * Keeps in-memory observable lists of product keys, sessions, products, groups and check-outs,
 * mirroring a database abstraction, and records log entries through that same database. The add,
 * delete and update methods call the database first, then change the matching list, then log, so a
 * throwing database call leaves the list and log untouched. Duplicate checks and seat counts read
 * only the lists, so Populate must run before they mean anything. Check-outs are ten-minute leases
 * that Renew resets. Closing a session, or deleting a key or group, returns its check-outs first.
 */
using LANVERIX.Models;
using LANVERIX.Server.DbAbstractions;
using LANVERIX.Server.Profile;
using Jalnerel.General.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace LANVERIX.Server
{
    public class DefaultLicenseManager : BaseLicenseManager
    {
        /// <summary>
        /// Binds the manager to the profile's database through the LiteDB abstraction; the lists
        /// stay empty until Populate runs.
        /// </summary>
        public DefaultLicenseManager(AccountProfile profile)
            : base(new LiteDBModelDBAbstraction(profile.Database))
        {

        }
    }

    /// <summary>
    /// Takes any IModelDBAbstraction, so the subclass above only decides which storage is used.
    /// </summary>
    public class BaseLicenseManager
    {
        /// <summary>
        /// The lists are never replaced, only cleared and refilled, so CollectionChanged handlers
        /// attached once stay valid.
        /// </summary>
        public ObservableCollection<ProductKey> ProductKeys { get; private set; } = new ObservableCollection<ProductKey>();
        public ObservableCollection<Session> Sessions { get; private set; } = new ObservableCollection<Session>();
        public ObservableCollection<Product> Products { get; private set; } = new ObservableCollection<Product>();
        public ObservableCollection<Group> Groups { get; private set; } = new ObservableCollection<Group>();
        public ObservableCollection<CheckOut> CheckOuts { get; private set; } = new ObservableCollection<CheckOut>();

        private IModelDBAbstraction db;

        public BaseLicenseManager(IModelDBAbstraction db)
        {
            this.db = db;
        }

        /// <summary>
        /// Log entries go straight to the database and are not kept in any of the lists.
        /// </summary>
        public void AddLog(LogAction action, string message)
        {
            db.AddLog(new LogEntry(action, message));
        }

        /// <summary>
        /// Extends the lease of a checked out license and returns the renewal
        /// </summary>
        /// <param name="checkOut"></param>
        /// <returns></returns>
        public CheckOutRenewal Renew(CheckOut checkOut)
        {
            // The lease is reset, not lengthened: a renewal with 3 minutes left sets ValidTo to
            // now plus 10, not plus 13.
            CheckOutRenewal renewal = new CheckOutRenewal()
            {
                RenewalTime = DateTime.UtcNow,
                ValidTo = DateTime.UtcNow.AddMinutes(10), //Add 10 minutes to the current time
            };
            // The check-out is changed in place, so the instance held in CheckOuts sees the new
            // ValidTo before it is persisted with the appended renewal.
            checkOut.ValidTo = renewal.ValidTo;
            checkOut.Renews.Add(renewal);
            db.UpdateCheckOut(checkOut);
            return renewal;
        }

        #region ProductKeys
        public void AddProductKey(ProductKey pk)
        {
            // Culture-aware, case-insensitive match: "abc-1" and "ABC-1" count as the same key.
            if(ProductKeys.Any(x=>x.KeyString.Equals(pk.KeyString, StringComparison.CurrentCultureIgnoreCase)))
            {
                throw new DuplicateProductKeyException(pk.KeyString);
            }

            // Database first: if it throws, the key is neither listed nor logged.
            db.AddProductKey(pk);
            ProductKeys.Add(pk);
            AddLog(LogAction.AddProdKey, $"Key={pk.KeyString}, Id={pk.Id}, ValidTo={pk.ValidTo}");
        }

        public void CloseSession(Session session)
        {
            // ToArray takes a snapshot because ReturnCheckedOutLicense removes from CheckOuts, and
            // removing while enumerating a live query would throw InvalidOperationException.
            CheckOut[] currentCheckOuts = CheckOuts.Where(x => x.SessionId == session.Id).ToArray();
            foreach (CheckOut x in currentCheckOuts)
            {
                ReturnCheckedOutLicense(x);
            }

            // DeleteSession logs its own entry. A session with 2 check-outs therefore produces two
            // CheckOutReturned entries, one DeleteSession entry and one CloseSession entry with
            // numCheckOuts=2.
            DeleteSession(session);

            AddLog(LogAction.CloseSession, $"sessionid={session.Id}, numCheckOuts={currentCheckOuts.Length}");
        }

        public void Close()
        {
            // The null-conditional makes Close do nothing when no database was supplied.
            db?.Close();
        }

        public void DeleteProductKey(ProductKey pk)
        {
            //Find all active licenses that have been checked out that contains this prodct key
            IEnumerable<CheckOut> current = CheckOuts.Where(x => x.ProductKeyId == pk.Id);
            // The query is lazy; ReturnCheckedOutLicenses snapshots it before any removal.
            ReturnCheckedOutLicenses(current);

            db.DeleteProductKey(pk);
            ProductKeys.Remove(pk);
            AddLog(LogAction.DeleteProdKey, $"Key={pk.KeyString}, Id={pk.Id}, ValidTo={pk.ValidTo}");
        }

        /// <summary>
        /// ProductKeys is not touched, so the list shows the change only when pk is the instance it
        /// already holds.
        /// </summary>
        public void UpdateProductKey(ProductKey pk)
        {
            db.UpdateProductKey(pk);
            AddLog(LogAction.UpdateProdKey, $"Key={pk.KeyString}, Id={pk.Id}, ValidTo={pk.ValidTo}");
        }

        #endregion

        #region Products
        public void AddProduct(Product product)
        {
            // Products are unique by Id, whereas keys are unique by key string and groups by name.
            if(Products.Any(x=>x.Id == product.Id))
            {
                throw new DuplicateProductException(product);
            }

            db.AddProduct(product);
            Products.Add(product);
            AddLog(LogAction.AddProduct, $"Name={product.Name}, Id={product.Id}");
        }

        public void AddOrUpdateProduct(Product product)
        {
            // When a match exists, the passed object is persisted, but the list keeps the existing
            // instance p.
            Product p = Products.FirstOrDefault(x => x.Id == product.Id);
            if(p != null)
            {
                UpdateProduct(product);
            }
            else
            {
                AddProduct(product);
            }
        }

        public void DeleteProduct(Product product)
        {
            db.DeleteProduct(product);
            Products.Remove(product);
            AddLog(LogAction.DeleteProduct, $"Name={product.Name}, Id={product.Id}");
        }

        /// <summary>
        /// Clearing all five lists before reloading means anything held only in memory is
        /// discarded.
        /// </summary>
        public void Populate()
        {
            ProductKeys.Clear();
            Sessions.Clear();
            Products.Clear();
            Groups.Clear();
            CheckOuts.Clear();

            ProductKeys.AddRange(db.GetProductKeys());
            Sessions.AddRange(db.GetSessions());
            Products.AddRange(db.GetProducts());
            Groups.AddRange(db.GetGroups());
            CheckOuts.AddRange(db.GetCheckOuts());
        }

        public void UpdateProduct(Product product)
        {
            db.UpdateProduct(product);
            AddLog(LogAction.UpdateProduct, $"Name={product.Name}, Id={product.Id}");
        }
        #endregion

        #region Group
        public void AddGroup(Group group)
        {
            // Null and empty names are rejected; whitespace-only names pass.
            if(string.IsNullOrEmpty(group.Name))
            {
                throw new ArgumentException("Group name cannot be empty");
            }

            // The == comparison is ordinal and case-sensitive, so "Lab" and "lab" can coexist.
            if(Groups.Any(x=>x.Name == group.Name))
            {
                throw new DuplicateGroupException(group.Name);
            }

            db.AddGroup(group);
            Groups.Add(group);
            AddLog(LogAction.AddGroup, $"Name={group.Name}, Id={group.Id}");
        }

        public void DeleteGroup(Group group)
        {
            //Find all active licenses that have been checked out to this group
            IEnumerable<CheckOut> current = CheckOuts.Where(x => x.GroupId == group.Id);
            ReturnCheckedOutLicenses(current);

            db.DeleteGroup(group);
            Groups.Remove(group);
            AddLog(LogAction.DeleteGroup, $"Name={group.Name}, Id={group.Id}");
        }

        public void UpdateGroup(Group group)
        {
            db.UpdateGroup(group);
            AddLog(LogAction.UpdateGroup, $"Name={group.Name}, Id={group.Id}");
        }
        #endregion

        #region Session
        public void AddSession(Session session)
        {
            db.AddSession(session);
            Sessions.Add(session);
            AddLog(LogAction.AddSession, $"Id={session.Id}, Addr={session.Addr}, Established={session.Established}");
        }

        public void DeleteSession(Session session)
        {
            db.DeleteSession(session);
            Sessions.Remove(session);

            AddLog(LogAction.DeleteSession, $"Id={session.Id}, Addr={session.Addr}, Established={session.Established}");
        }

        public void UpdateSession(Session session)
        {
            db.UpdateSession(session);
            AddLog(LogAction.UpdateSession, $"Id={session.Id}, Addr={session.Addr}, Established={session.Established}");
        }

        /// <summary>
        /// A key qualifies when it lists the group, matches the product, has not expired and has a
        /// free seat; the first qualifying key in list order is used.
        /// </summary>
        public CheckOut CheckOutLicense(Session session, Group group, Product product)
        {
            //Get All Valid Licenses for that Group and Product that are not expired
            IEnumerable<ProductKey> valid = ProductKeys.Where(x => x.GroupMembership.Contains(group.Id) &&
                                                            x.ProductId == product.Id &&
                                                            x.ValidTo > DateTime.UtcNow);


            
            // Counts every check-out on the key, including ones whose ValidTo has passed, so a
            // lease holds its seat until it is returned.
            Func<Guid, int> countCurrent = (id) =>
            {
                return CheckOuts.Where(x => x.ProductKeyId == id).Count();
            };

            // For example, a key with MaxCount 3 and 3 check-outs gives 0 and is skipped, while
            // MaxCount 5 with 2 check-outs gives 3 and is taken. A MaxCount of 0 or less is never
            // chosen.
            ProductKey key = valid.Where(x => x.MaxCount - countCurrent(x.Id) > 0).FirstOrDefault();
            // Nothing is persisted or logged when no key qualifies.
            if(key == null)
            {
                throw new NoFreeProductKeyException();
            }

            // Renews starts empty so Renew can append to it. The initial ten-minute lease matches
            // the one Renew grants.
            CheckOut checkOut = new CheckOut()
            {
                GroupId = group.Id,
                ProductId = product.Id,
                ProductKeyId = key.Id,
                SessionId = session.Id,
                Renews = new List<CheckOutRenewal>(),
                ValidTo = DateTime.UtcNow.AddMinutes(10), //Add 10 minutes to the current time
            };

            db.AddCheckOut(checkOut);
            CheckOuts.Add(checkOut);
            AddLog(LogAction.CheckOut, $"Id={checkOut.Id}, GroupId={checkOut.GroupId}, ProductId={checkOut.ProductId}, " +
                $"SessionId={checkOut.SessionId}, ValidTo={checkOut.ValidTo}"
                );
            return checkOut;
        }

        /// <summary>
        /// Snapshots the sequence, because the lazy Where queries passed in read CheckOuts while it
        /// is being modified.
        /// </summary>
        private void ReturnCheckedOutLicenses(IEnumerable<CheckOut> current)
        {
            foreach (CheckOut x in current.ToArray())
            {
                ReturnCheckedOutLicense(x);
            }
        }

        /// <summary>
        /// The database entry is deleted before the list entry. The log values are read afterwards
        /// from the object itself.
        /// </summary>
        public void ReturnCheckedOutLicense(CheckOut checkOut)
        {
            db.DeleteCheckOut(checkOut);
            CheckOuts.Remove(checkOut);
            AddLog(LogAction.CheckOutReturned, $"Id={checkOut.Id}, GroupId={checkOut.GroupId}, ProductId={checkOut.ProductId}, " +
                $"SessionId={checkOut.SessionId}, ValidTo={checkOut.ValidTo}"
                );
        }
        #endregion
    }

    /// <summary>
    /// Carries the rejected name so callers can report it without parsing the message.
    /// </summary>
    public class DuplicateGroupException : Exception
    {
        public DuplicateGroupException(string groupName)
            : base($"A group with the name \"{groupName}\" already exists")
        {
            GroupName = groupName;
        }

        public string GroupName { get; private set; }
    }

    public class DuplicateProductException : Exception
    {
        private Product product;

        public DuplicateProductException(Product product)
            :base($"A product \"{product.Name}\" has already been registered")
        {
            this.product = product;
        }
    }

    /// <summary>
    /// Carries the key string as passed, not the one already registered, which may differ in case.
    /// </summary>
    public class DuplicateProductKeyException : Exception
    {
        public DuplicateProductKeyException(string key)
            : base($"A product key {key} has already been registered with the system")
        {
            KeyString = key;
        }

        public string KeyString { get; private set; }
    }

    /// <summary>
    /// Thrown by CheckOutLicense both when no key matches and when every matching key is full; the
    /// two cases are not told apart.
    /// </summary>
    public class NoFreeProductKeyException : Exception
    {
        public NoFreeProductKeyException()
            : base("No free product keys were found")
        {

        }
    }
}
