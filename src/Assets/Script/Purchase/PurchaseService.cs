// The store wrapper TAStoreService uses: initialises the Unity IAP store with the game's products, buys through it,
// and has each paid purchase's receipt validated by the game server (PurchaseRequestManager) before it completes.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace TaltaTix.Purchase
{
    public class PurchaseService : IStoreListener
    {
        public event Action ProductLoaded;
        public event Action PurchaseReady;
        public event Action<PurchaseResult> PurchaseDone;

        public PurchaseRequestManager RequestManager { get; } = new PurchaseRequestManager();

        public bool IsInitialized { get; private set; }
        public bool IsProductLoaded { get; private set; }
        /// <summary>
        /// Purchasing needs three things, reached in any order: the store's products loaded,
        /// SetGameReady(true), and a non-empty player ID. Each setter records the state before the
        /// change and hands it to RaisePurchaseReady.
        /// </summary>
        public bool IsPurchaseReady => IsProductLoaded && isGameReady && !string.IsNullOrEmpty(playerID);

        private IStoreController controller;
        private string playerID;
        private bool isGameReady;

        public void Init(HashSet<string> productIDs)
        {
            // This is set when initialisation starts, not when it succeeds. OnInitializeFailed
            // sets it back to false.
            IsInitialized = true;

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (var productID in productIDs)
            {
                // Every product is registered as consumable.
                builder.AddProduct(productID, ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
        }

        public void SetPlayerID(string playerID)
        {
            var wasReady = IsPurchaseReady;
            this.playerID = playerID;
            RaisePurchaseReady(wasReady);
        }

        public void SetGameReady(bool isGameReady)
        {
            var wasReady = IsPurchaseReady;
            this.isGameReady = isGameReady;
            RaisePurchaseReady(wasReady);
        }

        public Product GetProduct(string productID)
        {
            return controller?.products.WithID(productID);
        }

        public void Purchase(string productID)
        {
            if (!IsPurchaseReady)
            {
                // A purchase attempted before the service is ready is reported as failed through
                // PurchaseDone, the same event that real purchase results come through.
                PurchaseDone?.Invoke(CreateFailedResult(productID, PurchaseFailureReason.PurchasingUnavailable));
                return;
            }

            controller.InitiatePurchase(productID);
        }

        public void FetchAdditionalProducts(HashSet<string> productIDs, Action<bool> callback)
        {
            var definitions = new HashSet<ProductDefinition>();
            foreach (var productID in productIDs)
            {
                definitions.Add(new ProductDefinition(productID, ProductType.Consumable));
            }

            // This needs the store to be initialised, because controller is set only in
            // OnInitialized. The callback gets true on success and false on failure, and the
            // failure reason is dropped.
            controller.FetchAdditionalProducts(definitions, () => callback(true), reason => callback(false));
        }

        void IStoreListener.OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            var wasReady = IsPurchaseReady;
            this.controller = controller;
            IsProductLoaded = true;

            ProductLoaded?.Invoke();
            RaisePurchaseReady(wasReady);
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarningFormat("Store initialisation failed: {0}", error);
            IsInitialized = false;
        }

        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
        {
            RequestManager.SendToBackend(playerID, e, OnTransactionProcessed);
            // Pending keeps the transaction open in the store. The server's verdict arrives later
            // in OnTransactionProcessed.
            return PurchaseProcessingResult.Pending;
        }

        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            PurchaseDone?.Invoke(CreateFailedResult(product.definition.id, reason));
        }

        private void OnTransactionProcessed(PurchaseEventArgs e, PurchaseResult result)
        {
            if (result.success)
            {
                // Only a purchase the server validated is confirmed, and a failed one stays
                // pending in the store. PurchaseDone is raised in both cases.
                controller.ConfirmPendingPurchase(e.purchasedProduct);
            }

            PurchaseDone?.Invoke(result);
        }

        private PurchaseResult CreateFailedResult(string productID, PurchaseFailureReason reason)
        {
            return new PurchaseResult
            {
                productID = productID,
                playerID = playerID,
                success = false,
                errorReason = reason,
                errorMessage = reason.ToString()
            };
        }

        private void RaisePurchaseReady(bool wasReady)
        {
            // PurchaseReady is raised only when readiness changes from false to true. For example,
            // if the game is ready and the player ID is set while products are still loading,
            // OnInitialized raises it. Setting the player ID again afterwards raises nothing.
            if (!wasReady && IsPurchaseReady)
            {
                PurchaseReady?.Invoke();
            }
        }
    }
}
