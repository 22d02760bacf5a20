// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt here.
// The store answers every purchase unpaid; only a caller's own ProcessPurchase call makes one paid.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Imitates Unity IAP with no store behind it: the products the builder collects become a
    /// collection that EngineHost.Post hands to the listener's OnInitialized on a later frame.
    /// Purchases and restores answer through the same queue, so each answer arrives after the call
    /// returns rather than inside it.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    // A product's id in each store, filled by a collection initializer.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, string storeName)
        {
            ids[storeName] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return ids.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// storeIDs is ignored in this stub, so each product's store-specific id is its own id,
        /// whereas Unity maps it to the id given for the running store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }

        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }
    }

    public class Product
    {
        // The store's catalogue: its price of each product id.
        static readonly Dictionary<string, string> Prices = new Dictionary<string, string>
        {
            { "starterpackage", "$0.99" },
            { "gold_200", "$1.99" },
            { "gold_400", "$3.99" },
            { "gold_1600", "$14.99" },
            { "gold_3800", "$29.99" },
            { "gold_7700", "$49.99" }
        };

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub, whereas Unity reports what the store returned for the product.
        /// </summary>
        public bool availableToPurchase { get { return true; } }

        // Public so that a test can hand one to the listener's ProcessPurchase.
        public Product(string id, ProductType type)
        {
            string price;
            Prices.TryGetValue(id, out price);
            definition = new ProductDefinition(id, id, type);
            // An id missing from Prices gets an empty price string here, whereas Unity fills
            // localizedPriceString from the store's answer.
            metadata = new ProductMetadata(price ?? "");
        }
    }

    public class ProductCollection
    {
        readonly List<Product> products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition definition in definitions)
            {
                products.Add(new Product(definition.id, definition.type));
            }
        }

        // A product the builder did not add is not found.
        public Product WithID(string id)
        {
            return products.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        // Initialises on the next frame.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, new ProductCollection(builder.products));
            ExtensionProvider extensions = new ExtensionProvider();
            EngineHost.Post(() => listener.OnInitialized(controller, extensions));
        }
    }

    class StoreController : IStoreController
    {
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        public StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        // Nobody pays here: the answer on the next frame is a declined payment.
        public void InitiatePurchase(Product product)
        {
            EngineHost.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }
    }

    class ExtensionProvider : IExtensionProvider
    {
        readonly AppleExtensions apple = new AppleExtensions();

        public T GetExtension<T>() where T : IStoreExtension
        {
            return apple is T extension ? extension : default(T);
        }
    }

    class AppleExtensions : IAppleExtensions
    {
        // Nothing to restore: answers false on the next frame.
        public void RestoreTransactions(Action<bool> callback)
        {
            EngineHost.Post(() => callback(false));
        }
    }
}
