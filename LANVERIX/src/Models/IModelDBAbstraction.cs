/*
 * Declares the storage contract for the models: an enumeration of change kinds, and an interface
 * giving add, update, list and delete for sessions, product keys, products, groups and check-outs,
 * plus add and list for log entries.
 */
using System.Collections.Generic;

namespace LANVERIX.Models
{
    /// <summary>
    /// Change kinds grouped by record type, with added, deleted and updated for most; sessions also
    /// have a closed kind, and check-outs have checked out, returned and force returned.
    /// </summary>
    public enum LogAction
    {
        ProductKeyAdded,
        ProductKeyDeleted,
        ProductKeyUpdated,
        ProductAdded,
        ProductDeleted,
        ProductUpdated,
        GroupAdded,
        GroupDeleted,
        GroupUpdated,
        SessionAdded,
        SessionDeleted,
        SessionUpdated,
        SessionClosed,
        CheckedOut,
        CheckOutReturned,
        ForceReturned
    }

    public interface IModelDBAbstraction
    {
        void AddSession(Session session);
        void UpdateSession(Session session);
        IEnumerable<Session> GetSessions();
        void DeleteSession(Session session);

        void AddProductKey(ProductKey pk);
        void UpdateProductKey(ProductKey pk);
        IEnumerable<ProductKey> GetProductKeys();
        void DeleteProductKey(ProductKey pk);

        void AddProduct(Product product);
        void UpdateProduct(Product product);
        IEnumerable<Product> GetProducts();
        void DeleteProduct(Product product);

        void AddGroup(Group group);
        void UpdateGroup(Group group);
        IEnumerable<Group> GetGroups();
        void DeleteGroup(Group group);

        void AddCheckOut(CheckOut co);
        void UpdateCheckOut(CheckOut co);
        IEnumerable<CheckOut> GetCheckOuts();
        void DeleteCheckOut(CheckOut co);

        /// <summary>
        /// Log entries can only be added and listed; the interface offers no update or delete for
        /// them.
        /// </summary>
        void AddLog(LogEntry entry);
        IEnumerable<LogEntry> GetLogEntries();

        void Close();
    }
}
