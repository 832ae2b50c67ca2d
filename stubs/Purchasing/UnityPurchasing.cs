// Stand-in for Unity IAP (UnityEngine.Purchasing): a headless billing store. It initialises with the products
// it is given and answers every purchase unpaid, through IStoreListener.OnPurchaseFailed with PaymentDeclined.
// Only a test may make it answer paid, with TestBillingSwitch.AnswerPaid.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            if (!store.Add(builder.products))
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            listener.OnInitialized(store, store);
        }
    }
}
