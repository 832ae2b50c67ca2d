// Stand-in for Unity IAP's store (UnityEngine.Purchasing): the controller handed to IStoreListener.OnInitialized.
// A purchase is answered unpaid (OnPurchaseFailed, PaymentDeclined) unless a test set TestBillingSwitch.AnswerPaid.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    internal class StandInStore : IStoreController, IExtensionProvider
    {
        private static readonly JsonSerializerOptions receiptOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private readonly IStoreListener listener;
        private int transactionCount;

        public StandInStore(IStoreListener listener)
        {
            this.listener = listener;
        }

        public ProductCollection products { get; } = new ProductCollection();

        public bool Add(IEnumerable<ProductDefinition> definitions)
        {
            var added = false;
            foreach (var definition in definitions)
            {
                products.Add(definition);
                added = true;
            }
            return added;
        }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            if (product == null)
            {
                listener.OnPurchaseFailed(new Product(new ProductDefinition(productId ?? string.Empty, ProductType.Consumable)), PurchaseFailureReason.ProductUnavailable);
                return;
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (!TestBillingSwitch.AnswerPaid)
            {
                Debug.Log("[Billing] unpaid: " + product.definition.id);
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            transactionCount++;
            // Ids count per store instance, TEST.0001 first, where Unity IAP takes them from the
            // store.
            product.transactionID = "TEST." + transactionCount.ToString("D4");
            product.receipt = TestReceipt(product);
            Debug.Log("[Billing] paid for test: " + product.definition.id + " " + product.transactionID);
            if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
            {
                // A Pending answer is left as it is; Unity IAP would deliver it again after the
                // next initialisation.
                ConfirmPendingPurchase(product);
            }
        }

        // The stand-in never delivers a purchase twice, so there is nothing pending to finish.
        public void ConfirmPendingPurchase(Product product)
        {
        }

        public void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback)
        {
            // Products are only added locally, with no store lookup; an empty set reports
            // NoProductsAvailable.
            if (Add(additionalProducts))
            {
                successCallback?.Invoke();
            }
            else
            {
                failCallback?.Invoke(InitializationFailureReason.NoProductsAvailable);
            }
        }

        private string TestReceipt(Product product)
        {
            var purchase = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", product.transactionID },
                { "packageName", TestBillingSwitch.PackageName },
                { "productId", product.definition.storeSpecificId },
                { "purchaseState", 0 },
                { "purchaseToken", "test-token." + product.transactionID }
            }, receiptOptions);
            // The signature is empty, where a Google Play receipt carries the store's signature of
            // the json.
            var payload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "json", purchase },
                { "signature", string.Empty }
            }, receiptOptions);
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "Store", "GooglePlay" },
                { "TransactionID", product.transactionID },
                { "Payload", payload }
            }, receiptOptions);
        }
    }
}
