/*
 * Fetches account data from the remote service for a username and password and maps it into an
 * Account; request or conversion errors are rethrown to the caller.
 */
using Jalnerel.Net.Http;
using LANVERIX.Models;
using LANVERIX.WebServiceMessages;

namespace LANVERIX.Server.WebServiceActions {
    public class GetAccountAction {
        public Account GetAccount(string username, string password) {
            var accountData = HttpRequestAssistant.Send<AccountData>(
                HttpRequestAssistant.Get(LANVERIXServiceUrl.BaseUrl, "/service/getaccount",
                HttpParamsCreator.Add("username", username).Add("password", password)),
                HttpRequestAssistant.GetJsonConvertFunc<AccountData>(),
                error => {
                    throw error; });
            // Email comes from the username argument rather than from the response.
            return new Account() {
                AccountId = accountData.AccountId,
                Email = username,
                Token = accountData.Token,
                TokenValidTo = accountData.TokenValidTo
            };
        }
    }
}
