// A stand-in for Unity IAP (UnityEngine.Purchasing), a billing service, not the real thing. Its store answers
// unpaid: every purchase ends in OnPurchaseFailed, unless a test's own call sets takesPayment. A product's price is
// what the store's catalogue (prices) holds for it, empty unless a test sets one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseFailureReason { PurchasingUnavailable, ProductUnavailable, PaymentDeclined, UserCancelledPurchase, Unknown }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule { public static StandardPurchasingModule Instance() => new(); }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new();
        public static ConfigurationBuilder Instance(IPurchasingModule first) => new();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { ids.Add(id); return this; }
    }

    public class ProductDefinition { public string id, storeSpecificId; }
    public class ProductMetadata { public string localizedPriceString; }
    public class PurchaseEventArgs { public Product purchasedProduct; }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase = true;
        public ProductMetadata metadata => new() { localizedPriceString = UnityPurchasing.prices.GetValueOrDefault(definition.id, "") };
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public static class UnityPurchasing
    {
        /// tests: the store's catalogue, a price by product id
        public static readonly Dictionary<string, string> prices = new();
        /// tests only: the store takes payment instead of refusing it
        public static bool takesPayment;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.ids);
            // Unlike Unity IAP, which finishes initialization asynchronously after the store
            // answers, this stub calls OnInitialized before Initialize returns. It passes the same
            // object as both controller and extension provider.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; }

            public Store(IStoreListener listener, List<string> ids)
            {
                this.listener = listener;
                products = new() { all = ids.Select(id => new Product { definition = new() { id = id, storeSpecificId = id } }).ToList() };
            }

            public void InitiatePurchase(Product product)
            {
                // The value ProcessPurchase returns is ignored here, so Pending leaves nothing
                // waiting, whereas Unity IAP keeps a pending purchase open until it is confirmed.
                if (takesPayment) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
