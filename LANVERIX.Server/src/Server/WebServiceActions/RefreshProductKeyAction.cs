/*
 * Asks the remote service to renew a registered key for a machine and returns the renewed
 * registration id, expiry and maximum count; the passed ProductKey is only read for its
 * RegistrationId and is not changed, so applying the result to it is up to the caller.
 */
using System;
using Jalnerel.Net.Http;
using LANVERIX.Models;

namespace LANVERIX.Server.WebServiceActions {
    public class RefreshProductKeyActionResult {
        /// <summary>
        /// Settable only inside this assembly, so outside code can read it but not set it.
        /// </summary>
        public int MaxCount {
            get;
            internal set;
        }
        public Guid RegistrationId {
            get;
            set;
        }

        public DateTime ValidTo {
            get;
            set;
        }

    }
    public class RefreshProductKeyAction {
        public RefreshProductKeyActionResult RefreshProductKey(ProductKey keyToUpdate, Guid tokenid, string machineName) {
            var keyData = HttpRequestAssistant.Send<WebServiceMessages.ProductKeyData>(
                HttpRequestAssistant.Post(LANVERIXServiceUrl.BaseUrl, "/lanverix/refreshkey",
                HttpParamsCreator.Add("registrationid", keyToUpdate.RegistrationId.ToString()).Add
                    ("tokenid", tokenid.ToString()).Add("machineName", machineName)),
                HttpRequestAssistant.GetJsonConvertFunc<WebServiceMessages.ProductKeyData>(),
                error => {
                    throw error;
                });
            return new RefreshProductKeyActionResult() {
                RegistrationId = keyData.RegistrationId,
                ValidTo = keyData.ValidTo,
                MaxCount = keyData.MaxCount
            };
        }
    }
}
