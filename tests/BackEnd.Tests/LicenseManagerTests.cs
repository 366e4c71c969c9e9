/*
 * Tests the license manager's in-memory lists against its backing store, each on a fresh test
 * server whose product, group and one product key are already in place, as the expected log order
 * shows. They check that maintenance, integrity checks and deletions return checkouts, that
 * duplicates are refused, that updates copy values into the objects already held, and that each
 * change writes its log entry in order. The last tests cover the callback that mirrors server
 * changes into a client's lists, and the text log format.
 */
using System;
using System.IO;
using System.Linq;
using LANVERIX;
using LANVERIX.Models;
using LANVERIX.Server.LicenseManager;
using LANVERIX.Server.Service.LicenseManager;
using LANVERIX.Server.Validation;
using LANVERIX.ServiceBridge;
using Xunit;

namespace BackEnd.Tests
{
    public class LicenseManagerTests : IDisposable
    {
        readonly TestLicenseServer server = new TestLicenseServer();
        LocalLicenseManager Manager => server.Manager;

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterward, so every test gets
        /// its own server.
        /// </summary>
        public void Dispose()
        {
            server.Dispose();
        }

        Session AddSession(bool isValid)
        {
            var session = Session.Create("10.0.0.9:5000", new byte[] { 1 }, isValid);
            Manager.AddSession(session);
            return session;
        }

        [Fact]
        public void MaintenanceReturnsExpiredCheckOutsAndClosesInvalidSessions()
        {
            // Five seats let the three checkouts below come from the one key; UpdateProductKey
            // hands the change to the manager.
            server.Key.MaxCount = 5;
            Manager.UpdateProductKey(server.Key);
            var valid = AddSession(true);
            var invalid = AddSession(false);
            var kept = Manager.CheckOutLicense(valid, server.Group, server.Product);
            // Backdating ValidTo by a second makes this checkout expired by the time maintenance
            // runs.
            Manager.CheckOutLicense(valid, server.Group, server.Product).ValidTo = DateTime.UtcNow.AddSeconds(-1);
            Manager.CheckOutLicense(invalid, server.Group, server.Product);

            new LicenseManagerMaintenance(Manager).Maintain();

            // Of three checkouts only kept survives: the expired one and the invalid session's one
            // are returned, and the invalid session is closed both in memory and in the store.
            Assert.Equal(new[] { kept.Id }, Manager.CheckOuts.Select(c => c.Id));
            Assert.Equal(new[] { valid.Id }, Manager.Sessions.Select(s => s.Id));
            Assert.Equal(new[] { valid.Id }, server.Db.GetSessions().Select(s => s.Id));
        }

        [Fact]
        public void IntegrityReturnsCheckOutsWhoseKeyIsOutOfTheGroupExpiredOrGone()
        {
            var session = AddSession(true);
            var integrity = new CheckOutPKIntegrity();

            Manager.CheckOutLicense(session, server.Group, server.Product);
            // Clearing the membership takes the key out of the group, which the integrity check
            // treats as grounds for a forced return; the membership is restored for the next case.
            server.Key.GroupMembership.Clear();
            integrity.Validate(Manager);
            Assert.Empty(Manager.CheckOuts);
            server.Key.GroupMembership.Add(server.Group.Id);

            Manager.CheckOutLicense(session, server.Group, server.Product);
            server.Key.ValidTo = DateTime.UtcNow.AddSeconds(-1);
            integrity.Validate(Manager);
            Assert.Empty(Manager.CheckOuts);
            server.Key.ValidTo = DateTime.UtcNow.AddDays(1);

            var kept = Manager.CheckOutLicense(session, server.Group, server.Product);
            integrity.Validate(Manager);
            Assert.Equal(kept, Manager.CheckOuts.Single());
            // Emptying the manager's key list directly, rather than through DeleteProductKey,
            // leaves the checkout pointing at a key that is gone.
            Manager.ProductKeys.Clear();
            integrity.Validate(Manager);
            Assert.Empty(Manager.CheckOuts);
            Assert.Empty(server.Db.GetCheckOuts());

            // One forced return is logged for each of the three cases.
            Assert.Equal(3, server.Db.GetLogEntries().Count(e => e.Action == LogAction.ForceReturned));
        }

        [Fact]
        public void DuplicatesAndEmptyGroupNamesAreRefused()
        {
            // The lowercased copy still counts as a duplicate, so key strings are compared without
            // regard to case.
            var sameKey = new ProductKey { KeyString = server.Key.KeyString.ToLowerInvariant(), ProductId = server.Product.Id };
            Assert.Throws<DuplicateProductKeyException>(() => Manager.AddProductKey(sameKey));
            Assert.Throws<DuplicateProductException>(() => Manager.AddProduct(new Product { Id = server.Product.Id, Name = "Other" }));
            Assert.Throws<ArgumentException>(() => Manager.AddGroup(new Group { Name = "" }));
            Assert.Throws<DuplicateGroupException>(() => Manager.AddGroup(new Group { Name = "Design" }));
            // Each refused call leaves the lists and the store unchanged.
            Assert.Single(Manager.ProductKeys);
            Assert.Single(server.Db.GetProducts());
            Assert.Single(Manager.Groups);
        }

        [Fact]
        public void DeletingAKeyOrAGroupReturnsItsCheckOuts()
        {
            var session = AddSession(true);
            Manager.CheckOutLicense(session, server.Group, server.Product);
            Manager.DeleteProductKey(server.Key);
            Assert.Empty(Manager.CheckOuts);
            Assert.Empty(server.Db.GetProductKeys());

            // The first key is deleted, so a second one with one seat, a day of validity and
            // membership in the group is needed for the next checkout.
            var key = new ProductKey { KeyString = "FFFFF-GGGGG-HHHHH-IIIII-J", MaxCount = 1, ValidTo = DateTime.UtcNow.AddDays(1), ProductId = server.Product.Id };
            key.GroupMembership.Add(server.Group.Id);
            Manager.AddProductKey(key);
            Manager.CheckOutLicense(session, server.Group, server.Product);
            Manager.DeleteGroup(server.Group);
            Assert.Empty(Manager.CheckOuts);
            Assert.Empty(Manager.Groups);
            Assert.Empty(server.Db.GetCheckOuts());
        }

        [Fact]
        public void UpdatesChangeTheHeldItemsInPlace()
        {
            var session = AddSession(true);
            // Updating with a new object copies its values into the held session: the held
            // instance stays the same and the store gets the new address.
            Manager.UpdateSession(new Session { Id = session.Id, Addr = "10.0.0.10:6000", Riid = session.Riid, IsValid = false });
            Assert.Same(session, Manager.Sessions.Single());
            Assert.False(session.IsValid);
            Assert.Equal("10.0.0.10:6000", server.Db.GetSessions().Single().Addr);

            Manager.UpdateGroup(new Group { Id = server.Group.Id, Name = "Lab", Description = "x" });
            Assert.Equal("Lab", server.Group.Name);
            // AddOrUpdateProduct with an existing id updates the product instead of adding one.
            Manager.AddOrUpdateProduct(new Product { Id = server.Product.Id, Name = "Drafting 2", PassCode = new byte[] { 1 } });
            Assert.Equal("Drafting 2", Manager.Products.Single().Name);
            Assert.Equal("Drafting 2", server.Db.GetProducts().Single().Name);
        }

        [Fact]
        public void EveryChangeWritesItsLogEntry()
        {
            var session = AddSession(true);
            var checkOut = Manager.CheckOutLicense(session, server.Group, server.Product);
            Manager.ReturnCheckedOutLicense(checkOut);
            Manager.UpdateSession(session);
            Manager.UpdateProductKey(server.Key);
            Manager.UpdateProduct(server.Product);
            Manager.UpdateGroup(server.Group);
            Manager.CloseSession(session);
            Manager.DeleteProductKey(server.Key);
            Manager.DeleteProduct(server.Product);
            Manager.DeleteGroup(server.Group);

            // The first three entries come from setting up the test server; closing a session logs
            // SessionDeleted before SessionClosed.
            var expected = new[] {
                LogAction.ProductAdded, LogAction.GroupAdded, LogAction.ProductKeyAdded, LogAction.SessionAdded,
                LogAction.CheckedOut, LogAction.CheckOutReturned, LogAction.SessionUpdated, LogAction.ProductKeyUpdated,
                LogAction.ProductUpdated, LogAction.GroupUpdated, LogAction.SessionDeleted, LogAction.SessionClosed,
                LogAction.ProductKeyDeleted, LogAction.ProductDeleted, LogAction.GroupDeleted
            };
            // Ordering by entry id gives write order, and comparing joined strings shows the whole
            // sequence on a mismatch.
            Assert.Equal(string.Join(",", expected), string.Join(",", server.Db.GetLogEntries().OrderBy(e => e.Id).Select(e => e.Action)));
        }

        [Fact]
        public void CallbackKeepsAServiceClientsListsInStep()
        {
            var client = new LicenseManagerServiceClient();
            var callback = new LicenseManagerCallback(client);
            var id = Guid.NewGuid();

            callback.GroupAdded(new Group { Id = id, Name = "A" });
            Assert.Equal("A", client.Groups.Single().Name);
            callback.GroupDeleted(new Group { Id = id });
            Assert.Empty(client.Groups);

            callback.ProductAddedOrUpdated(new Product { Id = id, Name = "P1" });
            // A second call with the same id replaces the product rather than adding another.
            callback.ProductAddedOrUpdated(new Product { Id = id, Name = "P2" });
            Assert.Equal("P2", client.Products.Single().Name);
            callback.ProductDeleted(new Product { Id = id });
            Assert.Empty(client.Products);

            callback.ProductKeyAdded(new ProductKey { Id = id, MaxCount = 1 });
            Assert.Equal(1, client.ProductKeys.Single().MaxCount);
            callback.ProductKeyDeleted(new ProductKey { Id = id });
            Assert.Empty(client.ProductKeys);

            callback.SessionAdded(new Session { Id = id, IsValid = true });
            Assert.True(client.Sessions.Single().IsValid);
            callback.SessionDeleted(new Session { Id = id });
            Assert.Empty(client.Sessions);

            // Items are matched by id, so a new object with the same id removes the one that was
            // added.
            callback.CheckOutAdded(new CheckOut { Id = id });
            callback.CheckOutReturned(new CheckOut { Id = id });
            Assert.Empty(client.CheckOuts);
        }

        [Fact]
        public void TextFileLoggingWritesEachLine()
        {
            var file = Path.GetTempFileName();
            using (var log = new TextFileLogging(file))
            {
                log.Info("server started");
                log.Error("port in use");
            }
            // Only the last two lines are checked, so earlier lines in the file don't matter; each
            // line ends with a tab, the level, a tab and the message.
            var lines = File.ReadAllLines(file);
            File.Delete(file);
            Assert.EndsWith("\tinfo\tserver started", lines[lines.Length - 2]);
            Assert.EndsWith("\terror\tport in use", lines[lines.Length - 1]);
        }
    }
}
