/*
 * Client-side ILicenseManager that forwards every operation to the Service it is given and keeps
 * five local collections of its own. The collections start empty, and this class itself only
 * clears them. Service must be assigned before any method is called, because each method
 * dereferences it.
 */
using LANVERIX.Models;
using LANVERIX.Server;
using LANVERIX.Server.Service.LicenseManager;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LANVERIX.ServiceBridge
{
    public class LicenseManagerServiceClient : ILicenseManager, INotifyPropertyChanged
    {
        /// <summary>
        /// These are local collections, separate from the server's. The only change made to them in
        /// this class is the clearing in Populate.
        /// </summary>
        public ObservableCollection<CheckOut> CheckOuts { get; } = new ObservableCollection<CheckOut>();
        public ObservableCollection<Group> Groups { get; } = new ObservableCollection<Group>();
        public ObservableCollection<ProductKey> ProductKeys { get; } = new ObservableCollection<ProductKey>();
        public ObservableCollection<Product> Products { get; } = new ObservableCollection<Product>();
        public ObservableCollection<Session> Sessions { get; } = new ObservableCollection<Session>();
        
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Receives every call this class makes. It is null until assigned, so any operation called
        /// before then throws a NullReferenceException.
        /// </summary>
        public ILicenseManager Service { get; set; }

        public LicenseManagerServiceClient()
        {
        }

        public void AddGroup(Group group)
        {
            Service.AddGroup(group);
        }

        public void AddLog(LogAction action, string message)
        {
            Service.AddLog(action, message);
        }

        public void AddOrUpdateProduct(Product product)
        {
            Service.AddOrUpdateProduct(product);
        }

        public void AddProduct(Product product)
        {
            Service.AddProduct(product);
        }

        public void AddProductKey(ProductKey pk)
        {
            Service.AddProductKey(pk);
        }

        public void AddSession(Session session)
        {
            Service.AddSession(session);
        }

        public CheckOut CheckOutLicense(Session session, Group group, Product product)
        {
            // Returns whatever the service returns; nothing is added to the local CheckOuts here.
            return Service.CheckOutLicense(session, group, product);
        }

        public void Close()
        {
            Service.Close();
        }

        public void CloseSession(Session session)
        {
            Service.CloseSession(session);
        }

        public void DeleteGroup(Group group)
        {
            Service.DeleteGroup(group);
        }

        public void DeleteProduct(Product product)
        {
            Service.DeleteProduct(product);
        }

        public void DeleteProductKey(ProductKey pk)
        {
            Service.DeleteProductKey(pk);
        }

        public void DeleteSession(Session session)
        {
            Service.DeleteSession(session);
        }

        public void Populate()
        {
            // The local collections are emptied first, so the full state that the service's
            // Populate sends afterwards starts from nothing.
            CheckOuts.Clear();
            Groups.Clear();
            ProductKeys.Clear();
            Products.Clear();
            Sessions.Clear();

            // When Service is the LicenseManagerService shown above, this returns at once and the
            // items arrive afterwards as callbacks, after a short delay.
            Service.Populate();
        }

        public CheckOutRenewal Renew(CheckOut checkOut)
        {
            return Service.Renew(checkOut);
        }

        public void ReturnCheckedOutLicense(CheckOut checkOut)
        {
            Service.ReturnCheckedOutLicense(checkOut);
        }

        public void UpdateGroup(Group group)
        {
            Service.UpdateGroup(group);
        }

        public void UpdateProduct(Product product)
        {
            Service.UpdateProduct(product);
        }

        public void UpdateProductKey(ProductKey pk)
        {
            Service.UpdateProductKey(pk);
        }

        public void UpdateSession(Session session)
        {
            Service.UpdateSession(session);
        }
    }
}
