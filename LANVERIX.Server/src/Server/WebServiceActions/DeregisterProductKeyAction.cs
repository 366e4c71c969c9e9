/*
 * Tells the remote licensing service to release a registered key for the given registration and
 * token; the response is not read.
 */
using System;
using Jalnerel.Net.Http;
using LANVERIX.Models;

namespace LANVERIX.Server.WebServiceActions {
    public class DeregisterProductKeyAction {
        public void DeregisterProductKey(Guid registrationid, Guid token) {
            HttpRequestAssistant.Post(LANVERIXServiceUrl.BaseUrl,"/lanverix/DeregisterKey",
            HttpParamsCreator.Add("registrationid", registrationid.ToString()).Add("tokenid", token.ToString())).Send();
        }
    }
}
