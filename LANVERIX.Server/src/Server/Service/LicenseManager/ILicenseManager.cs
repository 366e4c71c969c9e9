/*
 * Declares a duplex WCF contract through which clients manage products, product keys, groups and
 * sessions and check out, renew and return licenses, and a callback contract through which the
 * service pushes changes back to them. The five collection properties carry no OperationContract,
 * so they are not part of the service contract and are reachable only by code holding the
 * implementation directly, where INotifyPropertyChanged reports their changes.
 */
using LANVERIX.Models;
using System.ComponentModel;

using System.ServiceModel;
using System.Collections.ObjectModel;

namespace LANVERIX.Server.Service.LicenseManager
{
    /// <summary>
    /// Occurs when a client needs to communicate with the license manager
    /// </summary>
    [ServiceContract(CallbackContract = typeof(ILicenseManagerCallback))]
    public interface ILicenseManager : INotifyPropertyChanged
    {
        ObservableCollection<CheckOut> CheckOuts { get; }

        ObservableCollection<Group> Groups { get; }

        ObservableCollection<ProductKey> ProductKeys { get; }

        ObservableCollection<Product> Products { get; }

        ObservableCollection<Session> Sessions { get; }

        /// <summary>
        /// Most operations are one-way: the call returns once the message is sent, so no result or
        /// fault reaches the caller and it cannot tell from the call whether the change was
        /// applied.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AddGroup(Group group);

        [OperationContract(IsOneWay = true)]
        void AddLog(LogAction action, string message);

        [OperationContract(IsOneWay = true)]
        void AddOrUpdateProduct(Product product);


        /// <summary>
        /// Adds a new product
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void AddProduct(Product product);

        [OperationContract(IsOneWay = true)]
        void AddProductKey(ProductKey pk);

        [OperationContract(IsOneWay = true)]
        void AddSession(Session session);

        /// <summary>
        /// Request-reply, since the caller needs the returned CheckOut, so the call blocks until
        /// the service answers.
        /// </summary>
        [OperationContract]
        CheckOut CheckOutLicense(Session session, Group group, Product product);

        [OperationContract(IsOneWay = true)]
        void Close();

        [OperationContract(IsOneWay = true)]
        void CloseSession(Session session);

        [OperationContract(IsOneWay = true)]
        void DeleteGroup(Group group);

        [OperationContract(IsOneWay = true)]
        void DeleteProduct(Product product);

        [OperationContract(IsOneWay = true)]
        void DeleteProductKey(ProductKey pk);

        [OperationContract(IsOneWay = true)]
        void DeleteSession(Session session);

        /// <summary>
        /// Explicitly request-reply although it returns nothing, so the caller waits until it
        /// completes and receives any fault it raises, unlike the one-way operations around it.
        /// </summary>
        [OperationContract(IsOneWay = false)]
        void Populate();

        /// <summary>
        /// Request-reply so the caller receives the CheckOutRenewal result.
        /// </summary>
        [OperationContract]
        CheckOutRenewal Renew(CheckOut checkOut);

        [OperationContract(IsOneWay = true)]
        void ReturnCheckedOutLicense(CheckOut checkOut);

        [OperationContract(IsOneWay = true)]
        void UpdateGroup(Group group);

        [OperationContract(IsOneWay = true)]
        void UpdateProduct(Product product);

        [OperationContract(IsOneWay = true)]
        void UpdateProductKey(ProductKey pk);

        [OperationContract(IsOneWay = true)]
        void UpdateSession(Session session);

    }

    /// <summary>
    /// Contains all callback methods that clients recieve when they are connected to a service host that uses the <see cref="ILicenseManager"/> interface
    /// </summary>
    [ServiceContract]
    public interface ILicenseManagerCallback
    {
        /// <summary>
        /// Every callback is one-way, so the service is not held up waiting for a connected client
        /// to process a notification.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void GroupAdded(Group group);

        [OperationContract(IsOneWay = true)]
        void GroupDeleted(Group group);

        [OperationContract(IsOneWay = true)]
        void GroupUpdated(Group group);

        [OperationContract(IsOneWay = true)]
        void ProductAddedOrUpdated(Product product);

        [OperationContract(IsOneWay = true)]
        void ProductDeleted(Product product);

        [OperationContract(IsOneWay = true)]
        void ProductUpdated(Product product);

        [OperationContract(IsOneWay = true)]
        void ProductKeyAdded(ProductKey pk);

        [OperationContract(IsOneWay = true)]
        void ProductKeyDeleted(ProductKey pk);

        [OperationContract(IsOneWay = true)]
        void ProductKeyUpdated(ProductKey pk);

        [OperationContract(IsOneWay = true)]
        void SessionAdded(Session session);

        [OperationContract(IsOneWay = true)]
        void SessionDeleted(Session session);

        [OperationContract(IsOneWay = true)]
        void SessionUpdated(Session session);

        /// <summary>
        /// Check-outs have only added and returned notifications, and this contract defines no
        /// callback for a renewal.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void CheckOutReturned(CheckOut checkOut);

        [OperationContract(IsOneWay = true)]
        void CheckOutAdded(CheckOut checkOut);
    }
}
