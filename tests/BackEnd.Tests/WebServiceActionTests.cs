/*
 * Calls the web-service actions against the licensing API reached through http_proxy. Sign-in must
 * return a usable account, and the three key calls must be refused with HTTP 403. AssertStatus
 * takes the WebException those calls throw and compares the status of its response.
 */
using System;
using System.Net;
using LANVERIX.Models;
using LANVERIX.Server.WebServiceActions;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The actions as the manager calls them, against the licensing API stand-in that
    /// build-and-test.sh starts and reaches through http_proxy.
    /// </summary>
    public class WebServiceActionTests
    {
        static void AssertStatus(HttpStatusCode status, Action call)
        {
            // The call must throw a WebException whose Response is an HttpWebResponse, and only
            // that response's status code is compared.
            var ex = Assert.Throws<WebException>(call);
            Assert.Equal(status, ((HttpWebResponse)ex.Response).StatusCode);
        }

        [Fact]
        public void GetAccountSignsIn()
        {
            var account = new GetAccountAction().GetAccount("admin@example.test", "secret");
            Assert.True(account.AccountId > 0);
            Assert.Equal("admin@example.test", account.Email);
            Assert.NotEqual(Guid.Empty, account.Token);
            // The token must be non-empty and still valid at the moment of the check.
            Assert.True(account.TokenValidTo > DateTime.UtcNow);
        }

        [Fact]
        public void LicenceCallsAreRefused()
        {
            var token = Guid.NewGuid();
            AssertStatus(HttpStatusCode.Forbidden, () => new RegisterKeyAction().RegisterKey("AAAAA-BBBBB-CCCCC-DDDDD-E", "host1", token));
            AssertStatus(HttpStatusCode.Forbidden, () => new RefreshProductKeyAction().RefreshProductKey(new ProductKey { RegistrationId = Guid.NewGuid() }, token, "host1"));
            AssertStatus(HttpStatusCode.Forbidden, () => new DeregisterProductKeyAction().DeregisterProductKey(Guid.NewGuid(), token));
        }
    }
}
