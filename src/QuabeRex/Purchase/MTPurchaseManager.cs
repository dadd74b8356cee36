/*
 * Runs store purchases one at a time. Init registers every platform item with Unity IAP and raises
 * Start; the store later answers through OnInitialized or OnInitializeFailed. PurchaseItem records
 * the single purchase in flight with its listener and asks the store to buy. ProcessPurchase hands
 * each paid product to the billing helper and starts a timeout, and OnBillingItemChecked confirms
 * the product to the store once the server gives a code. Every outcome ends in Finish, which
 * clears the in-flight state when the id matches, stops the timeout, raises PurchaseFinished and
 * tells the listener.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuabeRex.Purchase
{
    /// <summary>
    /// In-app purchases over the store (Unity IAP). The products of the platform info are registered
    /// with the store; a purchase the store reports as paid is handed to the billing helper, and only
    /// the billing server's answer makes it a success. Listeners hear the start and the outcome of the
    /// purchase they asked for; every step is also raised as an event.
    /// </summary>
    public class MTPurchaseManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// These are the names EventManager raises; their argument types match the ExecuteEvent
        /// calls in RaiseInitEvent, RaisePurchaseEvent and Finish.
        /// </summary>
        public const string InitEvent = "MTPurchaseManager.InitEvent";
        public const string PurchaseEvent = "MTPurchaseManager.PurchaseEvent";
        public const string PurchaseFinished = "MTPurchaseManager.PurchaseFinished";

        private static MTPurchaseManager _instance;
        public static MTPurchaseManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Seconds a purchase waits for the billing server before its listener hears ServerError.
        /// </summary>
        public int waitServerCheckTimeLength = 30;
        public bool debugInfo = false;

        private MTIPurchasePlatformInfo _platformInfo;
        private IStoreController _controller;
        /// <summary>
        /// Holds the last sourceVia per item id and is never cleared, so PurchaseSourceVia still
        /// reports it after the purchase has ended.
        /// </summary>
        private Dictionary<string, string> _sourceVias = new Dictionary<string, string>();

        /// <summary>
        /// Non-null while a purchase is in flight; PurchaseItem refuses every new purchase until
        /// Finish clears it.
        /// </summary>
        private string _purchasingId = null;
        private MTPurchaseManagerPurchaseListener _purchasingListener = null;
        /// <summary>
        /// The timeout coroutine of the in-flight purchase, or null.
        /// </summary>
        private Coroutine _serverCheckWait = null;

        private void Awake()
        {
            // The last manager to wake becomes Instance; OnDestroy clears it only when it is still
            // this one.
            _instance = this;
        }

        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        public void Init(MTIPurchasePlatformInfo platformInfo)
        {
            _platformInfo = platformInfo;
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            foreach (KeyValuePair<string, MTIPurchasePlatformItem> pair in platformInfo.items)
            {
                // The store is given each item's id, while PurchaseItem checks the dictionary key
                // and then asks the store by that same string, so a key is expected to equal its
                // item's id.
                builder.AddProduct(pair.Value.id, ToProductType(pair.Value.type));
            }
            RaiseInitEvent(MTPurchaseInitEvent.Start, string.Empty);
            // The store answers later through OnInitialized or OnInitializeFailed, which is why
            // Start is raised first.
            UnityPurchasing.Initialize(this, builder);
        }

        private static ProductType ToProductType(MTIPurchasePlatformItemType type)
        {
            switch (type)
            {
                case MTIPurchasePlatformItemType.NonConsumable:
                    return ProductType.NonConsumable;
                case MTIPurchasePlatformItemType.Subscription:
                    return ProductType.Subscription;
                // Consumable, and any number outside the enum, map to Consumable.
                default:
                    return ProductType.Consumable;
            }
        }

        private Product GetProduct(string iapId)
        {
            if (_controller == null || string.IsNullOrEmpty(iapId))
            {
                // The controller stays null until OnInitialized, so every lookup made before then,
                // or after a failed init, yields null.
                return null;
            }
            return _controller.products.WithID(iapId);
        }

        /// <summary>
        /// The store's price text of the item, or an empty string while the store has none.
        /// </summary>
        public string PriceStringOfItem(string iapId)
        {
            Product product = GetProduct(iapId);
            if (product == null || product.metadata == null)
            {
                return string.Empty;
            }
            return product.metadata.localizedPriceString;
        }

        /// <summary>
        /// The store's price of the item, or 0 while the store has none.
        /// </summary>
        public double PriceDoubleOfItem(string iapId)
        {
            Product product = GetProduct(iapId);
            if (product == null || product.metadata == null)
            {
                return 0;
            }
            return (double)product.metadata.localizedPrice;
        }

        /// <summary>
        /// The item's price in cents and its currency; the config's price in USD while the store has
        /// none.
        /// </summary>
        public void PriceCentsAndCurrencyOfItem(string iapId, out int priceCents, out string currency)
        {
            Product product = GetProduct(iapId);
            if (product != null && product.metadata != null && !string.IsNullOrEmpty(product.metadata.isoCurrencyCode))
            {
                // Example: a localized price of 0.99 gives 99 cents in the store's currency code.
                priceCents = (int)Math.Round(product.metadata.localizedPrice * 100);
                currency = product.metadata.isoCurrencyCode;
                return;
            }
            MTIPurchasePlatformItem item;
            // The fallback finds items by dictionary key. A config price of 4.99 gives 499 cents
            // in USD, and an unknown item or no platform info gives 0.
            priceCents = (_platformInfo != null && _platformInfo.items.TryGetValue(iapId, out item)) ? Mathf.RoundToInt(item.defaultPrice * 100) : 0;
            currency = "USD";
        }

        /// <summary>
        /// Where the last purchase of the item was started from.
        /// </summary>
        public string PurchaseSourceVia(string iapId)
        {
            string sourceVia;
            // The null check is needed because Dictionary throws on a null key.
            if (iapId != null && _sourceVias.TryGetValue(iapId, out sourceVia))
            {
                return sourceVia;
            }
            return string.Empty;
        }

        public void PurchaseItem(string iapId, MTPurchaseResult result)
        {
            PurchaseItem(iapId, string.Empty, null, result);
        }

        /// <summary>
        /// Starts a purchase. Items the store sells always go through the store and the billing check.
        /// An item the store does not sell (a free item) can only end with the given result: with Succ
        /// it is granted as a paid result at once.
        /// </summary>
        public void PurchaseItem(string iapId, string sourceVia, MTPurchaseManagerPurchaseListener listener, MTPurchaseResult result = MTPurchaseResult.None)
        {
            if (_purchasingId != null)
            {
                // A refused call tells only its own listener Failed; it raises no event and leaves
                // the purchase in flight untouched.
                LogInfo("PurchaseItem: " + _purchasingId + " is still being purchased, " + iapId + " refused");
                if (listener != null)
                {
                    listener.OnPurchaseFinished(iapId, MTPurchaseResult.Failed);
                }
                return;
            }

            // The slot is taken before the checks below, so every path from here must reach
            // Finish, directly or through a store callback.
            _sourceVias[iapId] = sourceVia;
            _purchasingId = iapId;
            _purchasingListener = listener;
            if (listener != null)
            {
                listener.OnPurchaseStarted(iapId);
            }
            RaisePurchaseEvent(MTPurchasePurchaseEvent.Start, iapId, sourceVia);

            // Items outside the platform info never reach the store. None ends as Invalid. Succ
            // also records a successful PurchaseResult with the billing helper. Any other given
            // result is passed through as it is.
            if (_platformInfo == null || !_platformInfo.items.ContainsKey(iapId))
            {
                if (result == MTPurchaseResult.None)
                {
                    Finish(iapId, MTPurchaseResult.Invalid, "not a store item");
                    return;
                }
                if (result == MTPurchaseResult.Succ && MTPurchaseBillingHelper.Current != null)
                {
                    MTPurchaseBillingHelper.Current.AddPurchaseResult(new PurchaseResult((int)PurchaseResultCode.SUCCESS, iapId));
                }
                Finish(iapId, result, "free item");
                return;
            }

            Product product = GetProduct(iapId);
            if (product == null)
            {
                Finish(iapId, MTPurchaseResult.Failed, "store not initialized");
                return;
            }
            if (!product.availableToPurchase)
            {
                Finish(iapId, MTPurchaseResult.Invalid, "product not available");
                return;
            }
            // No outcome is set here; the store answers later through ProcessPurchase or
            // OnPurchaseFailed.
            _controller.InitiatePurchase(product);
        }

        private void Finish(string iapId, MTPurchaseResult result, string message)
        {
            LogInfo("Finish: " + iapId + " " + result + " " + message);
            MTPurchaseManagerPurchaseListener listener = null;
            // Any other id, such as a late billing answer or a restored purchase, still raises
            // PurchaseFinished but clears nothing and tells no listener.
            if (iapId == _purchasingId)
            {
                listener = _purchasingListener;
                _purchasingId = null;
                _purchasingListener = null;
                if (_serverCheckWait != null)
                {
                    // Stopping the timeout keeps it from finishing the purchase a second time with
                    // ServerError.
                    StopCoroutine(_serverCheckWait);
                    _serverCheckWait = null;
                }
            }
            EventManager.ExecuteEvent<string, MTPurchaseResult, string>(PurchaseFinished, iapId, result, message);
            if (listener != null)
            {
                listener.OnPurchaseFinished(iapId, result);
            }
        }

        private IEnumerator WaitServerCheck(string iapId)
        {
            // Realtime, so a Time.timeScale of 0 does not hold the timeout back.
            yield return new WaitForSecondsRealtime(waitServerCheckTimeLength);
            // The field is cleared first, so Finish does not try to stop the coroutine that is
            // calling it.
            _serverCheckWait = null;
            RaisePurchaseEvent(MTPurchasePurchaseEvent.ServerCheckTimeout, iapId, string.Empty);
            Finish(iapId, MTPurchaseResult.ServerError, "billing check timeout");
        }

        private void OnBillingItemChecked(Product product, PurchaseBillingItem item, int code)
        {
            if (code == MTPurchaseBillingHelper.CHECK_NO_ANSWER)
            {
                // With no decision, the purchase stays pending in the store and the in-flight
                // purchase keeps waiting for its timeout.
                return;
            }
            // The server has decided: the store may forget the purchase.
            if (_controller != null)
            {
                _controller.ConfirmPendingPurchase(product);
            }
            RaisePurchaseEvent(MTPurchasePurchaseEvent.ServerChecked, item.iapId, code.ToString());
            // An answer for an id no longer in flight, for example one arriving after the timeout,
            // is still confirmed and raised but finishes nothing.
            if (item.iapId == _purchasingId)
            {
                MTPurchaseResult result = MTPurchaseResult.Failed;
                // SUCCESS maps to Succ, INVALID to Invalid, and any other code, such as UNPAID, to
                // Failed.
                if (code == (int)PurchaseResultCode.SUCCESS)
                {
                    result = MTPurchaseResult.Succ;
                }
                else if (code == (int)PurchaseResultCode.INVALID)
                {
                    result = MTPurchaseResult.Invalid;
                }
                Finish(item.iapId, result, "billing code " + code);
            }
        }

        #region IStoreListener
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            RaiseInitEvent(MTPurchaseInitEvent.Succ, string.Empty);
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            RaiseInitEvent(MTPurchaseInitEvent.Failed, error.ToString());
        }

        /// <summary>
        /// The store reports a paid purchase (also one left over from an earlier launch); it stays
        /// pending in the store until the billing server has answered.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            string iapId = product.definition.id;
            RaisePurchaseEvent(MTPurchasePurchaseEvent.StorePaid, iapId, product.transactionID);

            MTPurchaseBillingHelper billingHelper = MTPurchaseBillingHelper.Current;
            if (billingHelper == null)
            {
                if (iapId == _purchasingId)
                {
                    Finish(iapId, MTPurchaseResult.ServerError, "no billing helper");
                }
                return PurchaseProcessingResult.Pending;
            }

            PurchaseBillingItem item = new PurchaseBillingItem(iapId, product.transactionID, product.receipt);
            // The callback captures the store's Product so that this same product can be confirmed
            // once the server answers.
            billingHelper.AddBillingItem(item, (PurchaseBillingItem checkedItem, int code) =>
            {
                OnBillingItemChecked(product, checkedItem, code);
            });
            // A restored purchase nobody is waiting for gets no timeout, and a second report of
            // the in-flight product does not start a second timer.
            if (iapId == _purchasingId && _serverCheckWait == null)
            {
                _serverCheckWait = StartCoroutine(WaitServerCheck(iapId));
            }
            // Pending keeps the purchase in the store until ConfirmPendingPurchase runs in
            // OnBillingItemChecked.
            return PurchaseProcessingResult.Pending;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            // The store may pass no product, in which case the in-flight id is used.
            string iapId = product != null ? product.definition.id : _purchasingId;
            RaisePurchaseEvent(MTPurchasePurchaseEvent.StoreFailed, iapId, reason.ToString());
            // Only a user cancel becomes Cancel; every other reason becomes Failed.
            Finish(iapId, reason == PurchaseFailureReason.UserCancelled ? MTPurchaseResult.Cancel : MTPurchaseResult.Failed, reason.ToString());
        }
        #endregion

        private void RaiseInitEvent(MTPurchaseInitEvent e, string message)
        {
            LogInfo("Init: " + e + " " + message);
            EventManager.ExecuteEvent<MTPurchaseInitEvent, string>(InitEvent, e, message);
        }

        private void RaisePurchaseEvent(MTPurchasePurchaseEvent e, string iapId, string message)
        {
            LogInfo("Purchase: " + e + " " + iapId + " " + message);
            EventManager.ExecuteEvent<MTPurchasePurchaseEvent, string, string>(PurchaseEvent, e, iapId, message);
        }

        private void LogInfo(string info)
        {
            if (debugInfo)
            {
                Debug.Log("[MTPurchaseManager]" + info);
            }
        }
    }
}
