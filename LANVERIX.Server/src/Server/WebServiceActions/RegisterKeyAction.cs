/*
 * Registers a key string for a machine with the remote service and turns the single response into
 * two models: the ProductKey with its validity and registration data, and the Product it belongs
 * to.
 */
using System;
using Jalnerel.Net.Http;
using LANVERIX.Models;

namespace LANVERIX.Server.WebServiceActions {
    public class RegisterKeyResult {
        public ProductKey ProductKey {
            get;
            set;
        }
        public Product Product {
            get;
            set;
        }
    }
    public class RegisterKeyAction {
        public RegisterKeyResult RegisterKey(string keyString, string machineName, Guid token) {
            var result = HttpRequestAssistant.Send<WebServiceMessages.ProductKeyData>(
                        HttpRequestAssistant.Get(LANVERIXServiceUrl.BaseUrl, "/lanverix/registerkey",
                        HttpParamsCreator.Add("productkey", keyString).Add("tokenid", token.ToString()).Add("machinename", machineName)),
                        HttpRequestAssistant.GetJsonConvertFunc<WebServiceMessages.ProductKeyData>(),
                        error => {
                            throw error;
                        });
            return new RegisterKeyResult() {
                ProductKey = new ProductKey() { KeyString = result.KeyString, ValidTo = result.ValidTo, MaxCount = result.MaxCount, RegistrationId = result.RegistrationId, ProductKeyId = result.ProductKeyId, ProductId = result.ProductInfo.ProductId },
                Product = new Product() { Id = result.ProductInfo.ProductId, Name = result.ProductInfo.ProductName, PassCode = Convert.FromBase64String(result.ProductInfo.PassCode_b64) }
            };
        }
    }
}
