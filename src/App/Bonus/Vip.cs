/*
 * Tracks whether the player holds an active subscription and publishes it as a boolean stream.
 * Products come from two sources: store initialization and completed purchases. Both feed one
 * pipeline that keeps only purchasable subscription products with a receipt, and those whose
 * receipt passes a format check are read with SubscriptionManager. Once a product reads as
 * subscribed, the flag turns true and a check on Update repeats about once a minute, stopping
 * itself when the subscription lapses. The first instance to wake is kept and later copies destroy
 * their GameObject; the kept one is detached from its parent and survives scene loads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Purchasing;
using LansaNo.App.Manager;
using LansaNo.App.Master;

namespace LansaNo.App.Bonus
{
    public class Vip : MonoBehaviour
    {
        /// <summary>
        /// Holds the first instance whose Awake ran; it is used only to decide whether a later copy
        /// removes itself.
        /// </summary>
        static Vip _Instance;
        public Vip() {
            // Starts the flag at false, so subscribers see non-VIP until a receipt proves
            // otherwise; a ReactiveProperty replays its current value to each new subscriber.
            _StreamVip = new ReactiveProperty<bool>(false);
        }
        void Awake() {
            if (_Instance == null) {
                _Instance = this;
            } else if (_Instance != this) {
                Destroy(gameObject);
            }
        }
        void Start() {
            // Handle of the current periodic re-check, shared across every product that passes the
            // pipeline. A newly confirmed subscription disposes the old timer before starting its
            // own, so timers never stack.
            IDisposable dispose = null;
            IAPListener l = GetComponent<IAPListener>();
            // Funnels products from store initialization and from purchases into the same filter
            // chain.
            Subject<Product> streamSubscription = new Subject<Product>();
            streamSubscription
                .Where(x => x != null)
                .Where(x => x.availableToPurchase)
                .Where(x => x.receipt != null)
                .Where(x => x.definition.type == ProductType.Subscription)
                .Subscribe(product => {
                    // Rejects receipts whose layout lacks the fields SubscriptionManager needs, so
                    // it is only built for receipts that passed this check.
                    if(checkIfProductIsAvailableForSubscriptionManager(product.receipt)) {
                        var extensions = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
                        var dict = extensions.GetIntroductoryPriceDictionary();
                        // Yields null when the dictionary is missing or has no entry for this
                        // product's store id; otherwise it yields that product's introductory
                        // price JSON.
                        string intro_json = null == dict || !dict.ContainsKey(product.definition.storeSpecificId) ? null : dict[product.definition.storeSpecificId];

                        SubscriptionManager p = new SubscriptionManager(product , intro_json);
                        SubscriptionInfo info = p.getSubscriptionInfo ();
                        Log("product id is: " + info.getProductId());
                        Log("purchase date is: " + info.getPurchaseDate());
                        Log("subscription next billing date is: " + info.getExpireDate());
                        Log("is subscribed? " + info.isSubscribed().ToString());
                        Log("is expired? " + info.isExpired().ToString());
                        Log("is cancelled? " + info.isCancelled());
                        Log("product is in free trial peroid? " + info.isFreeTrial());
                        Log("product is auto renewing? " + info.isAutoRenewing());
                        Log("subscription remaining valid time until next billing date is: " + info.getRemainingTime());
                        Log("is this product in introductory price period? " + info.isIntroductoryPricePeriod());
                        Log("the product introductory localized price is: " + info.getIntroductoryPrice());
                        Log("the product introductory price period is: " + info.getIntroductoryPricePeriod());
                        Log("the number of product introductory price period cycles is: " + info.getIntroductoryPricePeriodCycles());
                        // Only Result.True changes anything here. False or any other result leaves
                        // the flag as it was, so this first check can turn VIP on but never off.
                        if (info.isSubscribed() == Result.True) {
                            _StreamVip.Value = true;
                            dispose?.Dispose();
                            dispose = null;
                            // Example: a subscription confirmed at 10 s is checked again on the
                            // first frame after 70 s, and the baseline then moves to that frame's
                            // time.
                            var time = Time.realtimeSinceStartup;
                            dispose = this
                                .UpdateAsObservable()
                                .Where(_ => Time.realtimeSinceStartup - time > 60f)
                                .Subscribe(_ => {
                                    // Resets the baseline before the check, so the next tick is
                                    // measured from now and not from the first confirmation.
                                    time = Time.realtimeSinceStartup;

                                    extensions = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
                                    dict = extensions.GetIntroductoryPriceDictionary();
                                    intro_json = null == dict || !dict.ContainsKey(product.definition.storeSpecificId) ? null : dict[product.definition.storeSpecificId];

                                    // Rebuilds the subscription info from the captured product and
                                    // a fresh introductory price lookup on each tick.
                                    p = new SubscriptionManager(product, intro_json);
                                    info = p.getSubscriptionInfo();
                                    Log(string.Format("check info.isSubscribed : {0}", info.isSubscribed()));
                                    // The flag follows the latest result. When it drops to false
                                    // the loop disposes itself, and only a new product event can
                                    // start it again.
                                    _StreamVip.Value = (info.isSubscribed() == Result.True);
                                    if (!_StreamVip.Value) {
                                        dispose?.Dispose();
                                        dispose = null;
                                    }
                                })
                                .AddTo(this);
                        }
                    } else {
                        Log(@"This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                    }
                });
            // On store initialization every known product is pushed through the pipeline, so an
            // existing subscription is picked up at startup and not only after a purchase.
            CodelessIAPStoreListener
                .Instance
                .OnInitializeStream()
                .Subscribe(x => {
                    x.products.all
                        .ToList()
                        .ForEach(product => streamSubscription.OnNext(product));
                })
                .AddTo(this);

            // Requires an IAPListener on the same GameObject; purchases it reports take the same
            // path as products from initialization.
            l.onPurchaseComplete.AddListener(x => streamSubscription.OnNext(x));

            // DontDestroyOnLoad acts on root objects, so the object is detached first. An object
            // that starts as a root is not marked here.
            if(transform.parent != null) {
                transform.parent = null;
                DontDestroyOnLoad(this.gameObject);
            }
        }
        /// <summary>
        /// Decodes the receipt wrapper and needs both Store and Payload. Apple, Amazon and Mac
        /// stores are accepted as they are. Google Play must carry three nested JSON strings whose
        /// innermost level has is_free_trial and has_introductory_price_trial. An unknown store or
        /// a null payload gives false.
        /// </summary>
        bool checkIfProductIsAvailableForSubscriptionManager(string receipt) {
            var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload")) {
                Log("The product receipt does not contain enough information");
                return false;
            }
            var store = (string)receipt_wrapper["Store"];
            var payload = (string)receipt_wrapper["Payload"];

            if (payload != null) {
                switch (store) {
                    case GooglePlay.Name:
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json")) {
                            Log("The product receipt does not contain enough information, the 'json' field is missing");
                            return false;
                        }
                        // The json field is itself a JSON string and is decoded a second time.
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload")) {
                            Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                            return false;
                        }
                        var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                        // developerPayload is a third level of JSON text; both trial keys must be
                        // present to accept the receipt.
                        var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                        if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial")) {
                            Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                            return false;
                        }
                        return true;

                    case AppleAppStore.Name:
                    case AmazonApps.Name:
                    case MacAppStore.Name:
                        return true;

                    default:
                        return false;
                }
            }
            return false;
        }
        void Log(string str) {
            Debug.Log(str);
        }
        /// <summary>
        /// Exposes the flag read-only as an observable, creating it at false if it does not exist
        /// yet.
        /// </summary>
        public IObservable<bool> OnStreamVip() => _StreamVip ?? (_StreamVip = new ReactiveProperty<bool>());
        ReactiveProperty<bool> _StreamVip;
    }
}
