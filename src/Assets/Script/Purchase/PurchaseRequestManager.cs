/*
 * Turns a store purchase into a receipt-validation request and converts the reply into a
 * PurchaseResult. SendToBackend records the single in-flight purchase in currentPurchaseRequest.
 * It then either answers it through OfflinePurchaseBackend, or fills the shared GameRequest's
 * parameters from the platform receipt and sends it through BackendService. Every path, including
 * a thrown exception, ends in OnBackendResult, which clears the pending purchase, classifies the
 * response and invokes the caller's handler. SetReceiptValidationRequest must be called before any
 * online send, because it registers OnBackendResult as that request's response callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using TaltaTix.Backend;
using TaltaTix.Utilities;
using Newtonsoft.Json.Linq;

namespace TaltaTix.Purchase
{
    public class PurchaseRequestManager
    {
        public delegate void ProcessTransactionHandler(PurchaseEventArgs e, PurchaseResult result);

        /// <summary>
        /// Backend status codes for a rejected receipt; ValidateResponseCode maps each one to a
        /// PurchaseFailureReason and a fixed message.
        /// </summary>
        public const int InvalidReceiptCode = 4001;
        public const int InvalidAppIDCode = 4002;
        public const int AlreadyUsedReceiptCode = 4003;

        /// <summary>
        /// Parameter names written into the validation request's ApiParameters.
        /// </summary>
        private const string playerIDKey = "player_id";
        private const string platformKey = "platform";
        private const string packageIDKey = "package_id";
        private const string productIDKey = "product_id";
        private const string receiptKey = "receipt";
        private const string purchaseTokenKey = "purchase_token";
        private const string packageNameKey = "package_name";
        
        /// <summary>
        /// Keys into the Android receipt's nested JSON: the receipt holds a Payload string, which
        /// holds a json string, which holds the package name, product ID and purchase token.
        /// </summary>
        private const string androidPayloadKey = "Payload";
        private const string androidPayloadJsonKey = "json";
        private const string androidPayloadJsonPackageNameKey = "packageName";
        private const string androidPayloadJsonProductIDKey = "productId";
        private const string androidPayloadJsonPurchaseTokenKey = "purchaseToken";

        private const string iosPayloadKey = "Payload";

        private readonly OfflinePurchaseBackend offlineBackend = new OfflinePurchaseBackend();

        private GameRequest receiptValidationRequest;
        private CurrentPurchaseRequest currentPurchaseRequest;

        /// <summary>
        /// Raised by each SendToBackend and lowered by each OnBackendResult call; the offline path
        /// restores it before SendToBackend returns.
        /// </summary>
        public int OnGoingRequestCount { get; private set; }
        public bool IsOfflineMode { get; private set; }
        public bool IsSetReceiptValidationRequest { get { return this.receiptValidationRequest != null; } }

        public void SetOfflineMode(bool isOffline)
        {
            this.IsOfflineMode = isOffline;
        }

        /// <summary>
        /// The same request object is reused for every purchase, so registering OnBackendResult
        /// once here routes every reply to this manager.
        /// </summary>
        public void SetReceiptValidationRequest(GameRequest validationRequest)
        {
            this.receiptValidationRequest = validationRequest;
            this.receiptValidationRequest.AddResponseCallback(this.OnBackendResult);
        }

        public void SendToBackend(string playerID, PurchaseEventArgs purchaseEventArgs, ProcessTransactionHandler callback)
        {
            this.OnGoingRequestCount++;

            // Only one purchase may be pending at a time; a second send before the reply would
            // replace the first purchase's callback.
            UnityEngine.Debug.Assert(currentPurchaseRequest == null);
            this.currentPurchaseRequest = new CurrentPurchaseRequest
            {
                PlayerID = playerID,
                PurchaseEventArgs = purchaseEventArgs,
                Callback = callback,
            };

            try
            {
                // The offline backend calls OnBackendResult synchronously, so the pending purchase
                // is already cleared when this call returns.
                if (this.IsOfflineMode)
                {
                    this.offlineBackend.ValidatePurchase(playerID, purchaseEventArgs, this.OnBackendResult);
                }
                else
                {
                    // The shared request's parameter dictionary is overwritten and the request
                    // reset before sending, since one object carries every purchase.
                    SetRequestParam(playerID, purchaseEventArgs, receiptValidationRequest.ApiParameters);
                    this.receiptValidationRequest.Reset();
                    MonoSingleton<BackendService>.Instance.SendRequest(this.receiptValidationRequest);
                }
            }
            catch (Exception ex)
            {
                // Failures while building or sending, such as an unparsable receipt, an
                // unsupported platform or no validation request set, become a failed result
                // instead of escaping. With the null response the message becomes "Empty Backend
                // Response", and the exception is kept on result.exception.
                this.currentPurchaseRequest.Exception = ex;
                this.OnBackendResult(null);
            }
        }

        /// <summary>
        /// Common fields go in first. The platform string then picks which receipt fields are
        /// added; any platform other than Google or Apple throws, and SendToBackend catches it.
        /// </summary>
        private void SetRequestParam(string playerID, PurchaseEventArgs purchaseEventArgs, SortedDictionary<string, object> parameters)
        {
            parameters[PurchaseRequestManager.playerIDKey] = playerID;
            parameters[PurchaseRequestManager.platformKey] = PurchasePlatform.GetPlatformString();

            switch (PurchasePlatform.GetPlatformString())
            {
                case PurchasePlatform.Google:
                    SetAndroidRequestParam(purchaseEventArgs, parameters);
                    break;
                case PurchasePlatform.Apple:
                    SetIosRequestParam(purchaseEventArgs, parameters);
                    break;
                default:
                    throw new NotImplementedException(PurchasePlatform.GetPlatformString() + " platform is not implemented yet!");
            }
        }

        private void SetAndroidRequestParam(PurchaseEventArgs purchaseEventArgs, SortedDictionary<string, object> parameters)
        {
            // The receipt is parsed three levels deep: the outer receipt, its Payload string, and
            // the json string inside that.
            var receiptObject = JObject.Parse(purchaseEventArgs.purchasedProduct.receipt);
            var payloadObject = JObject.Parse((string)receiptObject[PurchaseRequestManager.androidPayloadKey]);
            var jsonObject = JObject.Parse((string)payloadObject[PurchaseRequestManager.androidPayloadJsonKey]);
            parameters[PurchaseRequestManager.packageIDKey] = (string)jsonObject[PurchaseRequestManager.androidPayloadJsonPackageNameKey];
            parameters[PurchaseRequestManager.productIDKey] = (string)jsonObject[PurchaseRequestManager.androidPayloadJsonProductIDKey];

            // The receipt parameter is the whole Payload object re-serialized, and the package
            // name is sent under both package_id and package_name.
            parameters[PurchaseRequestManager.receiptKey] = payloadObject.ToString();
            parameters[PurchaseRequestManager.purchaseTokenKey] = (string)jsonObject[PurchaseRequestManager.androidPayloadJsonPurchaseTokenKey];
            parameters[PurchaseRequestManager.packageNameKey] = (string)jsonObject[PurchaseRequestManager.androidPayloadJsonPackageNameKey];
        }

        private void SetIosRequestParam(PurchaseEventArgs purchaseEventArgs, SortedDictionary<string, object> parameters)
        {
            // For Apple the store-specific ID serves as both package and product ID, and the
            // receipt parameter is the text of the Payload token.
            var receiptObject = JObject.Parse(purchaseEventArgs.purchasedProduct.receipt);
            var payloadObject = receiptObject[PurchaseRequestManager.iosPayloadKey];

            parameters[PurchaseRequestManager.packageIDKey] = purchaseEventArgs.purchasedProduct.definition.storeSpecificId;
            parameters[PurchaseRequestManager.productIDKey] = purchaseEventArgs.purchasedProduct.definition.storeSpecificId;
            parameters[PurchaseRequestManager.receiptKey] = payloadObject.ToString();
        }

        /// <summary>
        /// Reached once per reply: from the offline backend, from the GameRequest callback, or with
        /// null from the catch in SendToBackend. The pending purchase is copied to locals and
        /// cleared before the handler runs, so the handler can start another purchase without
        /// tripping the assert in SendToBackend.
        /// </summary>
        private void OnBackendResult(Response backendResponse)
        {
            this.OnGoingRequestCount--;

            // A reply with no pending purchase is dropped after the count is lowered.
            if (this.currentPurchaseRequest == null)
            {
                return;
            }

            var callback = this.currentPurchaseRequest.Callback;
            var exception = this.currentPurchaseRequest.Exception;
            var playerID = this.currentPurchaseRequest.PlayerID;
            var purchaseEventArgs = this.currentPurchaseRequest.PurchaseEventArgs;
            this.currentPurchaseRequest = null;
            
            if (callback == null)
            {
                return;
            }

            var purchasedProduct = purchaseEventArgs?.purchasedProduct;

            // The result starts as a success and ValidateResult downgrades it. The
            // null-conditional reads keep a missing product or definition from throwing.
            var result = new PurchaseResult();
            result.playerID = playerID;
            result.productID = purchasedProduct?.definition?.id;
            result.transactionID = purchasedProduct?.transactionID;
            result.success = true;
            result.payload = null;
            result.errorReason = PurchaseFailureReason.Unknown;
            result.exception = exception;

            this.ValidateResult(result, backendResponse);

            // ValidateResult leaves success true only for a ResponseSuccess with non-null
            // ModelData, so this cast holds.
            if (result.success)
            {
                result.payload = ((ResponseSuccess)backendResponse).ModelData;
            }
            else
            {
                this.UpdateErrorMessage(result);
            }
            callback(purchaseEventArgs, result);
        }

        /// <summary>
        /// Checks run in order and a later one overwrites an earlier reason. An empty product ID
        /// sets ProductUnavailable but does not return, so with a null response the result ends as
        /// Unknown with "Empty Backend Response". With a valid response and an empty product ID,
        /// the result stays failed as ProductUnavailable with no message until UpdateErrorMessage
        /// supplies one.
        /// </summary>
        private void ValidateResult(PurchaseResult result, Response backendResponse)
        {
            if (string.IsNullOrEmpty(result.productID))
            {
                result.success = false;
                result.errorReason = PurchaseFailureReason.ProductUnavailable;
            }

            if (backendResponse == null)
            {
                result.success = false;
                result.errorReason = PurchaseFailureReason.Unknown;
                result.errorMessage = "Empty Backend Response";
                return;
            }

            if (!backendResponse.IsSuccess)
            {
                result.success = false;
                this.ValidateResponseCode(backendResponse, result);
                return;
            }

            var successResponse = backendResponse as ResponseSuccess;
            if (successResponse == null || successResponse.ModelData == null)
            {
                result.success = false;
                result.errorReason = PurchaseFailureReason.Unknown;
                result.errorMessage = "Empty response data";
                return;
            }
        }

        /// <summary>
        /// Known codes get fixed reasons and messages, and any other code passes the raw response
        /// text through as the message. For example, 4003 gives DuplicateTransaction with "Already
        /// used", while 4002 gives SignatureInvalid.
        /// </summary>
        private void ValidateResponseCode(Response backendResponse, PurchaseResult result)
        {
            switch (backendResponse.StatusCode)
            {
                case InvalidReceiptCode:
                    result.errorReason = PurchaseFailureReason.SignatureInvalid;
                    result.errorMessage = "Invalid Receipt";
                    break;
                case InvalidAppIDCode:
                    result.errorReason = PurchaseFailureReason.SignatureInvalid;
                    result.errorMessage = "Invalid App ID";
                    break;
                case AlreadyUsedReceiptCode:
                    result.errorReason = PurchaseFailureReason.DuplicateTransaction;
                    result.errorMessage = "Already used";
                    break;
                default:
                    result.errorReason = PurchaseFailureReason.Unknown;
                    result.errorMessage = backendResponse.Raw;
                    break;
            }
        }

        /// <summary>
        /// Fills a message only when none is set: the caught exception's message if there is one,
        /// otherwise the reason's enum name, such as "ProductUnavailable".
        /// </summary>
        private void UpdateErrorMessage(PurchaseResult result)
        {
            if (!result.success && string.IsNullOrEmpty(result.errorMessage))
            {
                if (result.exception != null)
                {
                    result.errorMessage = result.exception.Message;
                }
                else
                {
                    result.errorMessage = result.errorReason.ToString();
                }
            }
        }

        /// <summary>
        /// Holds the purchase awaiting its reply; Exception is set only by the catch in
        /// SendToBackend.
        /// </summary>
        private class CurrentPurchaseRequest
        {
            public string PlayerID;
            public PurchaseEventArgs PurchaseEventArgs;
            public ProcessTransactionHandler Callback;
            public Exception Exception;
        }
    }
}
