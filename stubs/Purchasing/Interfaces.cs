// Stand-in for Unity IAP (UnityEngine.Purchasing): the listener a game gives the store, and the controller
// and extensions the store hands back.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);

        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void InitiatePurchase(Product product);

        void ConfirmPendingPurchase(Product product);

        void FetchAdditionalProducts(HashSet<ProductDefinition> additionalProducts, Action successCallback, Action<InitializationFailureReason> failCallback);
    }

    public interface IExtensionProvider
    {
    }

    public interface IPurchasingModule
    {
    }
}
