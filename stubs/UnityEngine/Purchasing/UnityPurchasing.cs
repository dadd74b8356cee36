// Stand-in for Unity IAP (UnityEngine.Purchasing): the store. Initialize answers, a frame later,
// with the products of the configuration, priced from the price list the store was given
// (StandardPurchasingModule.SetProductPrice; a product missing from it has no price and cannot be
// bought). Every purchase answers unpaid (OnPurchaseFailed with PaymentDeclined), except a
// purchase that a test's own call has set paid (StandardPurchasingModule.SetNextPurchasePaid):
// that one is handed to ProcessPurchase with a transaction id and a receipt, and, until it is
// confirmed, handed again after every later Initialize. A new engine session (EngineHost.Init)
// drops the unconfirmed purchases and those set paid; the price list stays.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private struct Price
        {
            public decimal amount;
            public string currencyCode;
        }

        private static StandardPurchasingModule s_Instance;
        private readonly Dictionary<string, Price> _prices = new Dictionary<string, Price>();
        private readonly HashSet<string> _paidNext = new HashSet<string>();

        private StandardPurchasingModule()
        {
            // A purchase set paid belongs to the engine session it was set in; the price list stays.
            EngineHost.Initializing += _paidNext.Clear;
        }

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new StandardPurchasingModule();
            }
            return s_Instance;
        }

        /// <summary>Adds a product to the store's price list (for the host and tests; Unity IAP takes
        /// prices from the app store).</summary>
        public void SetProductPrice(string productId, decimal price, string isoCurrencyCode)
        {
            _prices[productId] = new Price { amount = price, currencyCode = isoCurrencyCode };
        }

        /// <summary>Test hook: the next purchase of the product is paid. Only tests call it.</summary>
        public void SetNextPurchasePaid(string productId)
        {
            _paidNext.Add(productId);
        }

        internal bool TakePaid(string productId)
        {
            return _paidNext.Remove(productId);
        }

        internal ProductMetadata MetadataOf(string productId)
        {
            Price price;
            if (!_prices.TryGetValue(productId, out price))
            {
                return new ProductMetadata(string.Empty, string.Empty, 0m);
            }
            return new ProductMetadata(FormatPrice(price.amount, price.currencyCode), price.currencyCode, price.amount);
        }

        internal bool HasPrice(string productId)
        {
            return _prices.ContainsKey(productId);
        }

        /// <summary>
        /// Prices get a fixed symbol (or the code and a space) and invariant digits, where Unity
        /// shows the string the app store localizes. For example, 4.99 USD gives "$4.99", 500 JPY
        /// gives "¥500", and 4.99 SEK, which has no listed symbol, gives "SEK 4.99". Amounts round
        /// to two places, or to none for JPY.
        /// </summary>
        private static string FormatPrice(decimal amount, string currencyCode)
        {
            string symbol;
            switch (currencyCode)
            {
                case "USD": symbol = "$"; break;
                case "EUR": symbol = "€"; break;
                case "GBP": symbol = "£"; break;
                case "JPY": symbol = "¥"; break;
                case "CNY": symbol = "￥"; break;
                default: symbol = currencyCode + " "; break;
            }
            return symbol + amount.ToString(currencyCode == "JPY" ? "0" : "0.00", CultureInfo.InvariantCulture);
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly StandardPurchasingModule module;
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder(StandardPurchasingModule module)
        {
            this.module = module;
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            // Only first is used, and a module that is not a StandardPurchasingModule is swapped
            // for the shared instance. rest is ignored, whereas Unity builds its configuration
            // from all the modules given.
            return new ConfigurationBuilder(first as StandardPurchasingModule ?? StandardPurchasingModule.Instance());
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            foreach (ProductDefinition product in products)
            {
                if (product.id == id)
                {
                    return this;
                }
            }
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Paid purchases not yet confirmed, by product id; they outlive one initialization.
        internal static readonly Dictionary<string, KeyValuePair<string, string>> s_Unconfirmed = new Dictionary<string, KeyValuePair<string, string>>();

        static UnityPurchasing()
        {
            EngineHost.Initializing += s_Unconfirmed.Clear;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
            {
                throw new ArgumentNullException("listener");
            }
            StandInStore store = new StandInStore(listener, builder);
            StandInRunner.After(0f, store.Answer);
        }
    }

    internal class StandInStore : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener _listener;
        private readonly StandardPurchasingModule _module;
        private readonly List<Product> _products = new List<Product>();
        private readonly ProductCollection _collection;
        private Product _purchasing;

        public StandInStore(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            _module = builder.module;
            foreach (ProductDefinition definition in builder.products)
            {
                _products.Add(new Product(definition, _module.MetadataOf(definition.id), _module.HasPrice(definition.id)));
            }
            _collection = new ProductCollection(_products);
        }

        public ProductCollection products
        {
            get { return _collection; }
        }

        public void Answer()
        {
            if (_products.Count == 0)
            {
                _listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            _listener.OnInitialized(this, this);
            foreach (Product product in _products)
            {
                KeyValuePair<string, string> unconfirmed;
                if (UnityPurchasing.s_Unconfirmed.TryGetValue(product.definition.id, out unconfirmed))
                {
                    product.transactionID = unconfirmed.Key;
                    product.receipt = unconfirmed.Value;
                    Process(product);
                }
            }
        }

        public void InitiatePurchase(string productId)
        {
            Product product = _collection.WithID(productId);
            if (product == null)
            {
                product = new Product(new ProductDefinition(productId, ProductType.Consumable), _module.MetadataOf(productId), false);
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
            {
                Debug.LogError("[UnityIAP] Trying to purchase a null product.");
                return;
            }
            if (_purchasing != null)
            {
                StandInRunner.After(0f, () => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                return;
            }
            if (!product.availableToPurchase || _collection.WithID(product.definition.id) != product)
            {
                StandInRunner.After(0f, () => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
                return;
            }
            _purchasing = product;
            bool paid = _module.TakePaid(product.definition.id);
            StandInRunner.After(0f, () =>
            {
                _purchasing = null;
                if (!paid)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                string transactionId = Guid.NewGuid().ToString("N");
                product.transactionID = transactionId;
                // The receipt is a fixed JSON with Store "fake", this purchase's transaction id
                // and an empty Payload, where Unity's receipt carries the app store's own receipt
                // data in Payload.
                product.receipt = "{\"Store\":\"fake\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"\"}";
                UnityPurchasing.s_Unconfirmed[product.definition.id] = new KeyValuePair<string, string>(product.transactionID, product.receipt);
                Process(product);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null)
            {
                return;
            }
            UnityPurchasing.s_Unconfirmed.Remove(product.definition.id);
        }

        private void Process(Product product)
        {
            if (_listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
            {
                UnityPurchasing.s_Unconfirmed.Remove(product.definition.id);
            }
        }
    }
}
