/*
 * Answers purchase validation locally, without a server. Every call reports success at once,
 * invoking the callback before ValidatePurchase returns. The response wraps the empty object found
 * under result and names an empty model type. The player ID and receipt are ignored.
 */
using System;
using TaltaTix.Backend;
using UnityEngine.Purchasing;
using Newtonsoft.Json.Linq;

namespace TaltaTix.Purchase
{
    public class OfflinePurchaseBackend
    {
        public void ValidatePurchase(string playerID, PurchaseEventArgs purchaseEventArgs, Action<Response> callback)
        {
            var response = this.CreateResponse(playerID, purchaseEventArgs);
            callback.Invoke(response);
        }

        private Response CreateResponse(string playerID, PurchaseEventArgs purchaseEventArgs)
        {
            return this.CreateSuccessResponse();
        }

        private Response CreateSuccessResponse()
        {
            var json = "{result:{}}";
            var rootObject = JObject.Parse(json);
            JToken responseObject;
            rootObject.TryGetValue("result", out responseObject);
            return new ResponseSuccess(responseObject, "Purchase", 0L, false, typeof(OfflineResponseModel));
        }

        private class OfflineResponseModel : ResponseData
        {
        }
    }
}
