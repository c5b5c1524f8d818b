// Stand-in for UnityEngine.Purchasing (Unity IAP, codeless): billing answers unpaid. The store is
// initialised by the host with its products; products carry no receipt unless a test's own call
// gives one. SubscriptionManager reads such a receipt (store wrapper with a JSON payload).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum Result { True, False, Unsupported }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, bool availableToPurchase = true)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; }
        public bool availableToPurchase { get; }
        /// <summary>The store's receipt JSON; null until a test's call gives one.</summary>
        public string receipt { get; set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) => this.all = all;

        public Product[] all { get; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class CodelessIAPStoreListener
    {
        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public ProductCollection products { get; set; }
            public T GetExtension<T>() where T : IStoreExtension => this is T e ? e : default;
            // No Apple store here: no product has an introductory price.
            public Dictionary<string, string> GetIntroductoryPriceDictionary() => new Dictionary<string, string>();
        }

        private static CodelessIAPStoreListener _Instance;

        public static CodelessIAPStoreListener Instance => _Instance ?? (_Instance = new CodelessIAPStoreListener());

        public IStoreController StoreController { get; private set; }
        public IExtensionProvider ExtensionProvider { get; private set; }

        public bool IsInitialized() => StoreController != null;

        /// <summary>Host-only: the store answers initialisation with these products.</summary>
        public void Initialize(params Product[] products)
        {
            var store = new Store { products = new ProductCollection(products) };
            StoreController = store;
            ExtensionProvider = store;
        }

        /// <summary>Host-only: forgets the listener (an uninitialised one is made on next use).</summary>
        public static void Reset() => _Instance = null;
    }

    public class IAPListener : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
    }

    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class GooglePlay { public const string Name = "GooglePlay"; }
    public class AmazonApps { public const string Name = "AmazonApps"; }
    public class MacAppStore { public const string Name = "MacAppStore"; }

    /// <summary>JSON to Dictionary&lt;string, object&gt;, List&lt;object&gt;, string, long, double, bool or null; null when invalid.</summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            if (json == null) return null;
            try
            {
                using var doc = JsonDocument.Parse(json);
                return Convert(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out var l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    public class SubscriptionInfo
    {
        internal string ProductId, IntroPrice;
        internal DateTime PurchaseDate, ExpireDate;
        internal bool AutoRenewing, FreeTrial, Intro;
        internal TimeSpan IntroPeriod;
        internal long IntroCycles;

        private static Result Of(bool value) => value ? Result.True : Result.False;

        public string getProductId() => ProductId;
        public DateTime getPurchaseDate() => PurchaseDate;
        public DateTime getExpireDate() => ExpireDate;
        public Result isSubscribed() => Of(DateTime.UtcNow < ExpireDate);
        public Result isExpired() => Of(DateTime.UtcNow >= ExpireDate);
        public Result isCancelled() => Of(!AutoRenewing);
        public Result isFreeTrial() => Of(FreeTrial);
        public Result isAutoRenewing() => Of(AutoRenewing);
        public TimeSpan getRemainingTime() => ExpireDate > DateTime.UtcNow ? ExpireDate - DateTime.UtcNow : TimeSpan.Zero;
        public Result isIntroductoryPricePeriod() => Of(Intro);
        public string getIntroductoryPrice() => IntroPrice ?? "not available";
        public TimeSpan getIntroductoryPricePeriod() => IntroPeriod;
        public long getIntroductoryPricePeriodCycles() => IntroCycles;
    }

    /// <summary>
    /// Reads a receipt {"Store", "Payload"}: for GooglePlay the payload's "json" purchase
    /// (productId, purchaseTime ms, autoRenewing, developerPayload {is_free_trial,
    /// has_introductory_price_trial}) and "skuDetails" (subscriptionPeriod, e.g. "P1M");
    /// for other stores the payload itself is such a purchase. The expiry is the purchase time
    /// plus the period, renewed up to now while auto-renewing.
    /// </summary>
    public class SubscriptionManager
    {
        private readonly Product _Product;
        private readonly string _IntroJson;

        public SubscriptionManager(Product product, string intro_json)
        {
            _Product = product;
            _IntroJson = intro_json;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            // A product without a receipt makes this null, so the indexer below throws
            // NullReferenceException, where Unity throws its NullReceiptException.
            var receipt = Dict(_Product.receipt);
            var payload = Dict(receipt["Payload"] as string);
            var google = (string)receipt["Store"] == GooglePlay.Name;
            // For stores other than GooglePlay the payload is read as the same JSON purchase,
            // whereas Unity decodes an Apple receipt from its signed binary payload.
            var purchase = google ? Dict(payload["json"] as string) : payload;
            var sku = google ? Dict(Get(payload, "skuDetails") as string) : payload;
            var dev = Dict(Get(purchase, "developerPayload") as string);
            var intro = Dict(_IntroJson) ?? sku;

            var info = new SubscriptionInfo
            {
                ProductId = Get(purchase, "productId") as string ?? _Product.definition.storeSpecificId,
                PurchaseDate = DateTimeOffset.FromUnixTimeMilliseconds(System.Convert.ToInt64(Get(purchase, "purchaseTime") ?? 0L)).UtcDateTime,
                AutoRenewing = Flag(Get(purchase, "autoRenewing")),
                FreeTrial = Flag(Get(dev, "is_free_trial")),
                Intro = Flag(Get(dev, "has_introductory_price_trial")),
                IntroPrice = Get(intro, "introductoryPrice") as string,
                IntroPeriod = Period(Get(intro, "introductoryPricePeriod") as string, TimeSpan.Zero),
                IntroCycles = System.Convert.ToInt64(Get(intro, "introductoryPriceCycles") ?? 0L),
            };
            var period = Period(Get(sku, "subscriptionPeriod") as string, TimeSpan.FromDays(30));
            info.ExpireDate = info.PurchaseDate + period;
            while (info.AutoRenewing && period > TimeSpan.Zero && info.ExpireDate <= DateTime.UtcNow) info.ExpireDate += period;
            return info;
        }

        private static Dictionary<string, object> Dict(string json) => MiniJson.JsonDecode(json) as Dictionary<string, object>;

        private static object Get(Dictionary<string, object> d, string key) =>
            d != null && d.TryGetValue(key, out var v) ? v : null;

        private static bool Flag(object v) => v is bool b ? b : string.Equals(v as string, "true", StringComparison.OrdinalIgnoreCase);

        /// <summary>An ISO 8601 period such as "P1W", "P1M", "P3D", "P1Y".</summary>
        private static TimeSpan Period(string iso, TimeSpan fallback)
        {
            if (string.IsNullOrEmpty(iso) || iso.Length < 3) return fallback;
            if (!int.TryParse(iso.Substring(1, iso.Length - 2), out var n)) return fallback;
            switch (iso[iso.Length - 1])
            {
                case 'D': return TimeSpan.FromDays(n);
                case 'W': return TimeSpan.FromDays(7 * n);
                case 'M': return TimeSpan.FromDays(30 * n);
                case 'Y': return TimeSpan.FromDays(365 * n);
                default: return fallback;
            }
        }
    }
}
