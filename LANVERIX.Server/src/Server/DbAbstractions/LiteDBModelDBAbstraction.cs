/*
 * Implements the model store on top of one LiteDatabase supplied by the caller, giving each model
 * type its own named collection. Every method fetches the collection by name on each call and
 * forwards to LiteDB's Insert, Delete, Update or FindAll. Deletes and updates locate the document
 * by the model's Id. Log entries can only be added and listed. Close disposes the database and
 * clears the reference, so any call after Close throws a null reference exception.
 */
using LANVERIX.Models;
using LiteDB;
using System.Collections.Generic;

namespace LANVERIX.Server.DbAbstractions
{
    public class LiteDBModelDBAbstraction : IModelDBAbstraction
    {
        /// <summary>
        /// The database is owned by this object from construction on; Close disposes it.
        /// </summary>
        private LiteDatabase db;

        public LiteDBModelDBAbstraction(LiteDatabase db)
        {
            this.db = db;
        }

        #region Collection names

        /// <summary>
        /// These are the stored collection names, so renaming one leaves documents saved under the
        /// old name out of every query.
        /// </summary>
        internal static class CollectionNames
        {
            public const string CheckOut = "checkouts";
            public const string Group = "groups";
            public const string Product = "products";
            public const string ProductKey = "productkeys";
            public const string Session = "sessions";
            public const string Log = "logentries";
        }

        #endregion

        #region CheckOuts

        public void AddCheckOut(CheckOut co)
        {
            // LiteDB's Insert throws if a document with the same Id already exists in the
            // collection.
            this.db.GetCollection<CheckOut>(CollectionNames.CheckOut).Insert(co);
        }

        public void DeleteCheckOut(CheckOut co)
        {
            // Deletes by Id only, so the object's other fields are ignored; an Id with no stored
            // document deletes nothing and raises no error.
            this.db.GetCollection<CheckOut>(CollectionNames.CheckOut).Delete(co.Id);
        }

        public IEnumerable<CheckOut> GetCheckOuts()
        {
            // LiteDB enumerates the result lazily, so the caller must consume it before Close
            // disposes the database.
            return this.db.GetCollection<CheckOut>(CollectionNames.CheckOut).FindAll();
        }

        public void UpdateCheckOut(CheckOut co)
        {
            // Replaces the whole stored document that has the same Id; if none matches, nothing is
            // written and no error is raised.
            this.db.GetCollection<CheckOut>(CollectionNames.CheckOut).Update(co);
        }

        #endregion

        #region Groups

        public void AddGroup(Group group)
        {
            this.db.GetCollection<Group>(CollectionNames.Group).Insert(group);
        }

        public void DeleteGroup(Group group)
        {
            this.db.GetCollection<Group>(CollectionNames.Group).Delete(group.Id);
        }

        public IEnumerable<Group> GetGroups()
        {
            return this.db.GetCollection<Group>(CollectionNames.Group).FindAll();
        }

        public void UpdateGroup(Group group)
        {
            this.db.GetCollection<Group>(CollectionNames.Group).Update(group);
        }

        #endregion

        #region Log entries

        public void AddLog(LogEntry entry)
        {
            // Log entries have no delete or update here, so the collection only grows.
            this.db.GetCollection<LogEntry>(CollectionNames.Log).Insert(entry);
        }

        public IEnumerable<LogEntry> GetLogEntries()
        {
            return this.db.GetCollection<LogEntry>(CollectionNames.Log).FindAll();
        }

        #endregion

        #region Products

        public void AddProduct(Product product)
        {
            this.db.GetCollection<Product>(CollectionNames.Product).Insert(product);
        }

        public void DeleteProduct(Product product)
        {
            this.db.GetCollection<Product>(CollectionNames.Product).Delete(product.Id);
        }

        public IEnumerable<Product> GetProducts()
        {
            return this.db.GetCollection<Product>(CollectionNames.Product).FindAll();
        }

        public void UpdateProduct(Product product)
        {
            this.db.GetCollection<Product>(CollectionNames.Product).Update(product);
        }

        #endregion

        #region ProductKeys

        public void AddProductKey(ProductKey pk)
        {
            this.db.GetCollection<ProductKey>(CollectionNames.ProductKey).Insert(pk);
        }



        public void DeleteProductKey(ProductKey pk)
        {
            this.db.GetCollection<ProductKey>(CollectionNames.ProductKey).Delete(pk.Id);
        }

        public IEnumerable<ProductKey> GetProductKeys()
        {
            return this.db.GetCollection<ProductKey>(CollectionNames.ProductKey).FindAll();
        }

        public void UpdateProductKey(ProductKey pk)
        {
            this.db.GetCollection<ProductKey>(CollectionNames.ProductKey).Update(pk);
        }

        #endregion

        #region Sessions

        public void AddSession(Session session)
        {
            this.db.GetCollection<Session>(CollectionNames.Session).Insert(session);
        }

        public void DeleteSession(Session session)
        {
            this.db.GetCollection<Session>(CollectionNames.Session).Delete(session.Id);
        }

        public IEnumerable<Session> GetSessions()
        {
            return this.db.GetCollection<Session>(CollectionNames.Session).FindAll();
        }

        public void UpdateSession(Session session)
        {
            this.db.GetCollection<Session>(CollectionNames.Session).Update(session);
        }

        #endregion

        public void Close()
        {
            this.db.Dispose();
            // Clearing the field makes later calls fail at once instead of reaching a disposed
            // database.
            this.db = null;
        }
    }
}
