/*
 * Protocol tests that send text lines to a running test server and check both the parsed replies
 * and the manager's and store's state. Each test first requests a session and uses its id in every
 * later message; checkouts come from a key whose seats the first request uses up. Lines the server
 * can't parse, doesn't know or can't tie to a session get no reply at all.
 */
using System;
using System.Linq;
using LANVERIX.ServerMessages;
using Xunit;

namespace BackEnd.Tests
{
    public class LicenseProtocolTests : IDisposable
    {
        readonly TestLicenseServer server = new TestLicenseServer();

        public void Dispose()
        {
            server.Dispose();
        }

        [Fact]
        public void RequestSessionAddsAValidSession()
        {
            var sessionId = server.RequestSession();
            var session = server.Manager.Sessions.Single();
            Assert.Equal(sessionId, session.Id);
            Assert.True(session.IsValid);
            // The session keeps the riid sent with the request.
            Assert.Equal(new byte[] { 1, 2, 3 }, session.Riid);

            // A stopped server listens again when started.
            server.Server.Stop();
            server.Server.Start();
            // A session requested after the restart gets a new id.
            Assert.NotEqual(sessionId, server.RequestSession());
        }

        [Fact]
        public void GetGroupsListsTheGroups()
        {
            var sessionId = server.RequestSession();
            var reply = server.Reply<GetGroupsServerMessageReply>($"get_groups:msg_version=1;sessionid={sessionId};");
            var group = Assert.Single(reply.Groups);
            Assert.Equal(server.Group.Id, group.Id);
            Assert.Equal("Design", group.Name);
            // The description keeps its semicolon through the reply, even though semicolons
            // separate the fields of a message.
            Assert.Equal("Design; office", group.Description);
        }

        [Fact]
        public void RequestLicenseChecksOutAKeyUntilItsSeatsAreUsed()
        {
            var sessionId = server.RequestSession();
            var reply = server.RequestLicense(sessionId, server.Group.Id, server.Product.Id);
            Assert.True(reply.IsSuccess);
            var checkOut = server.Manager.CheckOuts.Single();
            Assert.Equal(checkOut.Id, reply.CheckOutId);
            Assert.NotEqual(Guid.Empty, reply.CheckOutId);
            Assert.Equal(server.Group.Id, reply.GroupId);
            Assert.Equal(server.Product.Id, reply.ProductId);
            Assert.Equal(server.Key.Id, reply.ProductKeyId);
            // The reply carries the product's pass code along with the ids of the checkout, group,
            // product and key.
            Assert.Equal(new byte[] { 7, 8, 9 }, reply.PassCode);

            // With the key's seats taken by the first request, a second request fails with this
            // error text.
            var full = server.RequestLicense(sessionId, server.Group.Id, server.Product.Id);
            Assert.False(full.IsSuccess);
            Assert.Equal("No free product keys were found", full.Error);
        }

        [Fact]
        public void RequestLicenseNamesTheMissingGroupOrProduct()
        {
            var sessionId = server.RequestSession();
            Assert.Equal("GroupNotFound", server.RequestLicense(sessionId, Guid.NewGuid(), server.Product.Id).Error);
            Assert.Equal("ProductNotFound", server.RequestLicense(sessionId, server.Group.Id, Guid.NewGuid()).Error);
            // A failed request leaves no checkout behind.
            Assert.Empty(server.Manager.CheckOuts);
        }

        [Fact]
        public void CheckOutRenewsFirstThenChained()
        {
            var sessionId = server.RequestSession();
            var checkOutId = server.RequestLicense(sessionId, server.Group.Id, server.Product.Id).CheckOutId;

            var first = server.Reply<RenewCheckOutServerMessageReply>($"checkout_renew:msg_version=1;sessionid={sessionId};checkoutid={checkOutId};isfirst=true;");
            Assert.True(first.IsSuccess);
            // The second renewal names the first through prev_renewalid; the checkout keeps the
            // renewals in the order they were made.
            var second = server.Reply<RenewCheckOutServerMessageReply>($"checkout_renew:msg_version=1;sessionid={sessionId};checkoutid={checkOutId};isfirst=false;prev_renewalid={first.RenewalId};");
            Assert.True(second.IsSuccess);
            Assert.NotEqual(first.RenewalId, second.RenewalId);
            Assert.Equal(new[] { first.RenewalId, second.RenewalId }, server.Manager.CheckOuts.Single().Renews.Select(r => r.Id));
            // The renewals are stored with their ids.
            Assert.Equal(2, server.Db.GetCheckOuts().Single().Renews.Select(r => r.Id).Intersect(new[] { first.RenewalId, second.RenewalId }).Count());
        }

        [Fact]
        public void CheckOutRenewErrors()
        {
            var sessionId = server.RequestSession();
            var checkOutId = server.RequestLicense(sessionId, server.Group.Id, server.Product.Id).CheckOutId;
            // A first renewal is made here, so a second isfirst=true request is out of step.
            server.Send($"checkout_renew:msg_version=1;sessionid={sessionId};checkoutid={checkOutId};isfirst=true;");

            Func<string, string> renewError = body => server.Reply<RenewCheckOutServerMessageReply>($"checkout_renew:msg_version=1;sessionid={sessionId};{body}").Error;
            Assert.Equal("FirstRenewalSyncError", renewError($"checkoutid={checkOutId};isfirst=true;"));
            // An unknown previous renewal id and an unknown checkout id each get their own error.
            Assert.Equal("FormerCheckOutRenewalNotFound", renewError($"checkoutid={checkOutId};isfirst=false;prev_renewalid={Guid.NewGuid()};"));
            Assert.Equal("CheckOutNotFound", renewError($"checkoutid={Guid.NewGuid()};isfirst=true;"));
        }

        [Fact]
        public void ReturnCheckOutAndCloseSessionGiveTheSeatsBack()
        {
            var sessionId = server.RequestSession();
            var checkOutId = server.RequestLicense(sessionId, server.Group.Id, server.Product.Id).CheckOutId;
            var returned = server.Reply<ReturnCheckOutServerMessageReply>($"return_checkout:msg_version=1;sessionid={sessionId};checkoutid={checkOutId};");
            Assert.True(returned.IsSuccess);
            Assert.Equal(checkOutId, returned.CheckOutId);
            Assert.Empty(server.Manager.CheckOuts);

            // Closing the session returns its remaining checkout and removes the session from
            // memory and the store.
            server.RequestLicense(sessionId, server.Group.Id, server.Product.Id);
            var closed = server.Reply<CloseSessionServerMessageReply>($"close_session:msg_version=1;sessionid={sessionId};");
            Assert.True(closed.IsSuccess);
            Assert.Equal(sessionId, closed.SessionId);
            Assert.Empty(server.Manager.CheckOuts);
            Assert.Empty(server.Manager.Sessions);
            Assert.Empty(server.Db.GetCheckOuts());
        }

        /// <summary>
        /// The cases are a line with no colon, an unknown name, no msg_version, a session id that
        /// isn't a Guid, and a well-formed id that matches no session.
        /// </summary>
        [Theory]
        [InlineData("hello")]
        [InlineData("no_such_message:msg_version=1;")]
        [InlineData("request_session:riid=AAAA;")]
        [InlineData("get_groups:msg_version=1;sessionid=not-a-guid;")]
        [InlineData("get_groups:msg_version=1;sessionid=8b0e8f7e-1c1a-4c55-8d7e-0a0b0c0d0e0f;")]
        public void UnknownMalformedOrSessionlessMessagesGetNoReply(string line)
        {
            Assert.Null(server.Send(line));
        }
    }
}
