// Stand-in for Unity IAP (UnityEngine.Purchasing): a store product, its definition and its store metadata.
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP compares definitions by id, but this stub keeps reference equality, so a HashSet
    /// may hold two definitions with one id.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; private set; }

        public string storeSpecificId { get; private set; }

        public ProductType type { get; private set; }
    }

    // The stand-in store prices every product as Unity IAP's fake store does: 0.01 US dollars.
    public class ProductMetadata
    {
        public ProductMetadata(string title)
        {
            localizedTitle = title;
            localizedDescription = string.Empty;
            localizedPrice = 0.01m;
            localizedPriceString = "$0.01";
            isoCurrencyCode = "USD";
        }

        public string localizedPriceString { get; private set; }

        public string localizedTitle { get; private set; }

        public string localizedDescription { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata(definition.id);
            // Every product is purchasable here, where Unity IAP takes availability from the
            // store.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public bool availableToPurchase { get; private set; }

        public string transactionID { get; internal set; }

        public string receipt { get; internal set; }

        public bool hasReceipt
        {
            get { return !string.IsNullOrEmpty(receipt); }
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }
}
