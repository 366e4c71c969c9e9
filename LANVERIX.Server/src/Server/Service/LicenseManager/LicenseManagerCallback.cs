/*
 * Applies change notifications to the local lists held by Manager, keeping its CheckOuts, Groups,
 * Products, ProductKeys and Sessions in step. Deletions and updates look up the local item by Id
 * and do nothing when it is absent. Updates copy fields into the existing object rather than
 * replacing it, so other references to that object see the change. Plain adds append without
 * checking for an existing Id, so a repeated add notification leaves a duplicate; only
 * ProductAddedOrUpdated checks first.
 */
using LANVERIX.Models;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

namespace LANVERIX.Server.Service.LicenseManager
{
    /// <summary>
    /// The calls back to a given client in order to notify on different events. Should only be called by
    /// the <see cref="ILicenseManager"/> class.
    /// </summary>
    public class LicenseManagerCallback : ILicenseManagerCallback
    {

        /// <summary>
        /// Gets or sets the manager
        /// </summary>
        public ILicenseManager Manager
        {
            get;
            set;
        }

        /// <summary>
        /// Creates new callback
        /// </summary>
        public LicenseManagerCallback()
        {

        }


        /// <summary>
        /// Creates a new callback for a given manager.
        /// </summary>
        /// <param name="manager">The manager whose lists are kept up to date</param>
        public LicenseManagerCallback(ILicenseManager manager)
        {
            // Manager must be set before any notification arrives, because every handler
            // dereferences it.
            Manager = manager;
        }

        public void CheckOutReturned(CheckOut checkOut)
        {
            // Items are matched by Id rather than by reference, because the incoming object need
            // not be the same instance as the one in the list.
            var found = Manager.CheckOuts.FirstOrDefault(c => c.Id == checkOut.Id);
            if (found != null)
            {
                Manager.CheckOuts.Remove(found);
            }
        }

        public void CheckOutAdded(CheckOut checkOut)
        {
            Manager.CheckOuts.Add(checkOut);
        }

        public void GroupAdded(Group group)
        {
            this.Manager.Groups.Add(group);
        }

        public void GroupDeleted(Group group)
        {
            var found = this.Manager.Groups.FirstOrDefault(g => g.Id == group.Id);
            if (found != null)
            {
                this.Manager.Groups.Remove(found);
            }
        }

        public void GroupUpdated(Group group)
        {
            var found = this.Manager.Groups.FirstOrDefault(g => g.Id == group.Id);
            if (found != null)
            {
                // Only Description and Name are copied; any other Group fields keep their old
                // local values.
                found.Description = group.Description;
                found.Name = group.Name;
            }
        }

        public void ProductAddedOrUpdated(Product product)
        {
            var found = Manager.Products.FirstOrDefault(p => p.Id == product.Id);
            if (found != null)
            {
                // Delegates to ProductUpdated, which looks the product up again and copies only
                // Name and PassCode; the incoming object itself is not stored.
                this.ProductUpdated(product);
            }
            else
            {     
                Manager.Products.Add(product);
            }

        }

        public void ProductDeleted(Product product)
        {
            var found = Manager.Products.FirstOrDefault(p => p.Id == product.Id);
            if (found != null)
            {
                Manager.Products.Remove(found);
            }
        }

        public void ProductKeyAdded(ProductKey pk)
        {
            this.Manager.ProductKeys.Add(pk);
        }

        public void ProductKeyDeleted(ProductKey pk)
        {
            var found = Manager.ProductKeys.FirstOrDefault(p => p.Id == pk.Id);
            if (found != null)
            {
                Manager.ProductKeys.Remove(found);
            }
        }

        public void ProductKeyUpdated(ProductKey pk)
        {
            var found = Manager.ProductKeys.FirstOrDefault(p => p.Id == pk.Id);
            if (found != null)
            {
                // Membership is cleared and then refilled from the notification, so items removed
                // on the sender's side are dropped here too and the list object itself is kept.
                found.GroupMembership.Clear();
                found.GroupMembership.AddRange(pk.GroupMembership);
                found.KeyString = pk.KeyString;
                found.MaxCount = pk.MaxCount;
                found.ProductId = pk.ProductId;
                found.ProductKeyId = pk.ProductKeyId;
                found.RegistrationId = pk.RegistrationId;
                found.ValidTo = pk.ValidTo;
            }
        }

        public void ProductUpdated(Product product)
        {
            var found = Manager.Products.FirstOrDefault(p => p.Id == product.Id);
            if (found != null)
            {
                // Only Name and PassCode are refreshed; the Id already matches.
                found.Name = product.Name;
                found.PassCode = product.PassCode;
            }
        }

        public void SessionAdded(Session session)
        {
            this.Manager.Sessions.Add(session);
        }

        public void SessionDeleted(Session session)
        {
            var found = Manager.Sessions.FirstOrDefault(s => s.Id == session.Id);
            if (found != null)
            {
                Manager.Sessions.Remove(found);
            }
        }

        public void SessionUpdated(Session session)
        {
            var found = Manager.Sessions.FirstOrDefault(s => s.Id == session.Id);
            if (found != null)
            {
                // Id is the match key and already equal, so only these four fields are copied.
                found.Addr = session.Addr;
                found.Established = session.Established;
                found.IsValid = session.IsValid;
                found.Riid = session.Riid;
            }
        }
    }
}
