/*
 * Exposes the shared license manager held by ServiceContext.Current.Manager as a WCF service and
 * pushes every change in its collections to each connected client through a duplex callback. A
 * client is put on the callback list when it calls Populate, or when an operation it calls changes
 * a collection on the same thread and so raises a broadcast. Populate then replays the current
 * state to that client on a thread of its own. The constructor hooks the manager's five
 * collections, so an Add or Remove made by any client or by server code goes through Broadcast.
 * Broadcast sends the notice out on thread-pool threads and drops clients whose channel throws,
 * while the remaining operations forward straight to the manager.
 */
using LANVERIX.Models;
using LANVERIX.Server;
using LANVERIX.Server.Service.LicenseManager;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;

namespace LANVERIX.ServiceBridge
{
    /// <summary>
    /// Single mode means one object and one callback list serve every client, and the constructor
    /// runs once, so each collection gets exactly one handler. Reentrant lets calls enter the
    /// instance while it is itself calling out.
    /// </summary>
    [System.ServiceModel.ServiceBehavior(ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Reentrant, InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    public class LicenseManagerService : ILicenseManager, INotifyPropertyChanged
    {
        //License Manager Database
        public ObservableCollection<CheckOut> CheckOuts { get { return ServiceContext.Current.Manager.CheckOuts; } }
        public ObservableCollection<Group> Groups { get { return ServiceContext.Current.Manager.Groups; } }
        public ObservableCollection<ProductKey> ProductKeys { get { return ServiceContext.Current.Manager.ProductKeys; } }
        public ObservableCollection<Product> Products { get { return ServiceContext.Current.Manager.Products; } }
        public ObservableCollection<Session> Sessions { get { return ServiceContext.Current.Manager.Sessions; } }
        
        public event PropertyChangedEventHandler PropertyChanged;

        // Every client that has called in, so that a change reaches all of them, whoever made it.
        private readonly List<ILicenseManagerCallback> callbacks = new List<ILicenseManagerCallback>();

        /// <summary>
        /// Each handler turns an Add or a Remove into the matching callback. Only the first item of
        /// the change is sent, other actions such as Replace, Move or Reset send nothing, and the
        /// handler runs on whatever thread changed the collection.
        /// </summary>
        public LicenseManagerService()
        {
            ServiceContext.Current.Manager.Groups.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        Broadcast(cb => cb.GroupAdded((Group)args.NewItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        Broadcast(cb => cb.GroupDeleted((Group)args.OldItems[0]));
                        break;
                }
            };

            ServiceContext.Current.Manager.CheckOuts.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        Broadcast(cb => cb.CheckOutAdded((CheckOut)args.NewItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        Broadcast(cb => cb.CheckOutReturned((CheckOut)args.OldItems[0]));
                        break;
                }
            };

            ServiceContext.Current.Manager.Products.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // An added product goes out through ProductAddedOrUpdated, the same
                        // callback Populate uses for the initial list.
                        Broadcast(cb => cb.ProductAddedOrUpdated((Product)args.NewItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        Broadcast(cb => cb.ProductDeleted((Product)args.OldItems[0]));
                        break;
                }
            };

            ServiceContext.Current.Manager.Sessions.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        Broadcast(cb => cb.SessionAdded((Session)args.NewItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        Broadcast(cb => cb.SessionDeleted((Session)args.OldItems[0]));
                        break;
                }
            };

            ServiceContext.Current.Manager.ProductKeys.CollectionChanged += (sender, args) =>
            {
                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        Broadcast(cb => cb.ProductKeyAdded((ProductKey)args.NewItems[0]));
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        Broadcast(cb => cb.ProductKeyDeleted((ProductKey)args.OldItems[0]));
                        break;
                }
            };
        }

        /// <summary>
        /// Reads the duplex channel of the client behind the current operation and records it once,
        /// since Contains stops a client that calls repeatedly from being listed twice. Outside a
        /// WCF operation OperationContext.Current is null, so null is returned and nothing is
        /// added.
        /// </summary>
        private ILicenseManagerCallback GetCallback()
        {
            ILicenseManagerCallback callback;
            try
            {
                callback = System.ServiceModel.OperationContext.Current?.GetCallbackChannel<ILicenseManagerCallback>();
                lock (callbacks)
                {
                    if (callback != null && !callbacks.Contains(callback))
                    {
                        callbacks.Add(callback);
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure is logged and becomes null, which Populate treats as having nobody
                // to send to.
                LoggingContext.Current.Error("Error getting LicenseManagerCallback: " + ex.Message);
                return null;
            }

            return callback;
        }

        /// <summary>
        /// Queues the notice for every client that has called in, the caller of the current
        /// operation included; a client whose channel fails is dropped.
        /// </summary>
        private void Broadcast(Action<ILicenseManagerCallback> notify)
        {
            // Registers the caller of the current operation, if there is one, so that a client
            // that has never called Populate still hears about later changes. The return value
            // isn't needed here.
            GetCallback();
            ILicenseManagerCallback[] targets;
            lock (callbacks)
            {
                // A snapshot is taken under the lock so that failing notices can remove clients
                // from the list while the rest are still being queued.
                targets = callbacks.ToArray();
            }
            foreach (var target in targets)
            {
                // Each notice runs as its own thread-pool item, so the code that changed the
                // collection doesn't wait for slow clients. Because items may run in parallel, two
                // successive notices to one client can arrive in either order.
                ThreadPool.QueueUserWorkItem(state =>
                {
                    try
                    {
                        notify(target);
                    }
                    catch (Exception ex)
                    {
                        LoggingContext.Current.Error("Error calling LicenseManagerCallback: " + ex.Message);
                        lock (callbacks)
                        {
                            // A client whose call throws, for example because its channel closed,
                            // gets no more notices until it calls in again and is registered anew.
                            callbacks.Remove(target);
                        }
                    }
                });
            }
        }

        /// <summary>
        /// This and the other operations below only forward to the manager. Clients hear of a
        /// result only when the manager changes one of the five collections, through the handlers
        /// set up in the constructor.
        /// </summary>
        public void AddGroup(Group group)
        {
            ServiceContext.Current.Manager.AddGroup(group);
        }

        public void AddLog(LogAction action, string message)
        {
            ServiceContext.Current.Manager.AddLog(action, message);
        }

        public void AddOrUpdateProduct(Product product)
        {
            ServiceContext.Current.Manager.AddOrUpdateProduct(product);
        }

        public void AddProduct(Product product)
        {
            ServiceContext.Current.Manager.AddProduct(product);
        }

        public void AddProductKey(ProductKey pk)
        {
            ServiceContext.Current.Manager.AddProductKey(pk);
        }

        public void AddSession(Session session)
        {
            ServiceContext.Current.Manager.AddSession(session);
        }

        public CheckOut CheckOutLicense(Session session, Group group, Product product)
        {
            return ServiceContext.Current.Manager.CheckOutLicense(session, group, product);
        }

        public void Close()
        {
            ServiceContext.Current.Manager.Close();
        }

        public void CloseSession(Session session)
        {
            ServiceContext.Current.Manager.CloseSession(session);
        }

        public void DeleteGroup(Group group)
        {
             ServiceContext.Current.Manager.DeleteGroup(group);
        }

        public void DeleteProduct(Product product)
        {
            ServiceContext.Current.Manager.DeleteProduct(product);
        }

        public void DeleteProductKey(ProductKey pk)
        {
            ServiceContext.Current.Manager.DeleteProductKey(pk);
        }

        public void DeleteSession(Session session)
        {
            ServiceContext.Current.Manager.DeleteSession(session);
        }

        public void Populate()
        {
            // Registers the caller. Without a callback channel there is nobody to replay to, so
            // the method ends.
            var cb = GetCallback();
            if (cb == null) return;

            // The replay runs on a separate thread so this operation returns to the client before
            // the notices start arriving.
            new Thread(() =>
            {
                Thread.Sleep(100); //tiny sleep to make sure cb was accessible by the client.
                // Copies are sent, so changes made meanwhile don't break the loops; a client gone
                // meanwhile is only logged.
                try
                {
                    // Everything is sent as Add notices to this one client only, never broadcast:
                    // products first, then groups, product keys, sessions and check-outs.
                    foreach (Product p in ServiceContext.Current.Manager.Products.ToArray())
                    {
                        cb.ProductAddedOrUpdated(p);
                    }
                    foreach (Group g in ServiceContext.Current.Manager.Groups.ToArray())
                    {
                        cb.GroupAdded(g);
                    }
                    foreach (ProductKey p in ServiceContext.Current.Manager.ProductKeys.ToArray())
                    {
                        cb.ProductKeyAdded(p);
                    }
                    foreach (Session s in ServiceContext.Current.Manager.Sessions.ToArray())
                    {
                        cb.SessionAdded(s);
                    }
                    foreach (CheckOut c in ServiceContext.Current.Manager.CheckOuts.ToArray())
                    {
                        cb.CheckOutAdded(c);
                    }
                }
                catch (Exception ex)
                {
                    LoggingContext.Current.Error("Error populating LicenseManagerCallback: " + ex.Message);
                }
            }).Start();
        }

        public CheckOutRenewal Renew(CheckOut checkOut)
        {
            // The renewal goes back to the caller only; other clients learn of it only if the
            // manager changes a collection.
            return ServiceContext.Current.Manager.Renew(checkOut);
        }

        public void ReturnCheckedOutLicense(CheckOut checkOut)
        {
            ServiceContext.Current.Manager.ReturnCheckedOutLicense(checkOut);
        }

        /// <summary>
        /// The handlers react only to Add and Remove, so an update reaches other clients only if
        /// the manager's change shows up as one of those.
        /// </summary>
        public void UpdateGroup(Group group)
        {
            ServiceContext.Current.Manager.UpdateGroup(group);
        }

        public void UpdateProduct(Product product)
        {
            ServiceContext.Current.Manager.UpdateProduct(product);
        }

        public void UpdateProductKey(ProductKey pk)
        {
            ServiceContext.Current.Manager.UpdateProductKey(pk);
        }

        public void UpdateSession(Session session)
        {
            ServiceContext.Current.Manager.UpdateSession(session);
        }
    }
}
