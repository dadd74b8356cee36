using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace QuabeRex
{
    /// <summary>
    /// Billing check of store purchases. Each purchase the store reports is queued as a billing item
    /// and checked with the billing server until the server gives a definite answer; every answer
    /// becomes a purchase result that waits (kept in a file across launches) until the game removes
    /// it. The server call itself is the subclass's.
    /// </summary>
    public abstract class MTPurchaseBillingHelper : MonoBehaviour
    {
        public const string PurchaseBillingItem_AddEvent = "MTPurchaseBillingHelper.PurchaseBillingItem_AddEvent";
        public const string PurchaseBillingItem_CheckStartEvent = "MTPurchaseBillingHelper.PurchaseBillingItem_CheckStartEvent";
        public const string PurchaseBillingItem_CheckEndEvent = "MTPurchaseBillingHelper.PurchaseBillingItem_CheckEndEvent";
        public const string PurchaseResultEvent = "MTPurchaseBillingHelper.PurchaseResultEvent";

        /// <summary>
        /// Code a check ends with when the server gave no answer; the item is checked again later.
        /// </summary>
        public const int CHECK_NO_ANSWER = -1;

        private const string RESULTS_FILE = "purchase_results.dat";
        private const float RECHECK_INTERVAL = 30f;

        private static MTPurchaseBillingHelper _current;
        public static MTPurchaseBillingHelper Current
        {
            get { return _current; }
        }

        private class PendingItem
        {
            public PurchaseBillingItem item;
            public Action<PurchaseBillingItem, int> onChecked;
            public float nextCheckTime;
            public bool checking;
        }

        private List<PendingItem> _pendingItems = new List<PendingItem>();
        private List<PurchaseResult> _results = null;

        protected virtual void Awake()
        {
            _current = this;
        }

        protected virtual void OnDestroy()
        {
            if (_current == this)
            {
                _current = null;
            }
        }

        private string ResultsPath
        {
            get { return Application.persistentDataPath + "/" + RESULTS_FILE; }
        }

        private List<PurchaseResult> Results
        {
            get
            {
                if (_results == null)
                {
                    _results = new List<PurchaseResult>();
                    string text = FileUtil.ReadAllText(ResultsPath, null);
                    MTJSONObject json = string.IsNullOrEmpty(text) ? null : StringUtil.DeserializeFromStringToMTJson(text);
                    if (json != null && json.list != null)
                    {
                        foreach (MTJSONObject resultJson in json.list)
                        {
                            _results.Add(new PurchaseResult(resultJson.GetInt("code", 0), resultJson.GetString("iapKey", string.Empty)));
                        }
                    }
                }
                return _results;
            }
        }

        private void SaveResults()
        {
            MTJSONObject json = MTJSONObject.CreateList();
            foreach (PurchaseResult result in Results)
            {
                MTJSONObject resultJson = MTJSONObject.CreateDict();
                resultJson.Add("code", result.code);
                resultJson.Add("iapKey", result.iapKey);
                json.Add(resultJson);
            }
            FileUtil.SafeWriteAllText(ResultsPath, json.ToString());
        }

        /// <summary>
        /// Queues a store purchase for the check; onChecked hears every check's code.
        /// </summary>
        public void AddBillingItem(PurchaseBillingItem item, Action<PurchaseBillingItem, int> onChecked)
        {
            PendingItem pending = new PendingItem();
            pending.item = item;
            pending.onChecked = onChecked;
            pending.nextCheckTime = 0f;
            _pendingItems.Add(pending);
            EventManager.ExecuteEvent<PurchaseBillingItem>(PurchaseBillingItem_AddEvent, item);
        }

        /// <summary>
        /// Adds a result that needs no server check and announces it.
        /// </summary>
        public void AddPurchaseResult(PurchaseResult result)
        {
            Results.Add(result);
            SaveResults();
            EventManager.ExecuteEvent<PurchaseResult>(PurchaseResultEvent, result);
        }

        /// <summary>
        /// The oldest result not yet removed, or null; taken out of the queue when remove is set.
        /// </summary>
        public PurchaseResult GetFristPurchaseResult(bool remove)
        {
            if (Results.Count == 0)
            {
                return null;
            }
            PurchaseResult result = Results[0];
            if (remove)
            {
                RemovePurchaseResult(result);
            }
            return result;
        }

        public void RemovePurchaseResult(PurchaseResult result)
        {
            if (Results.Remove(result))
            {
                SaveResults();
            }
        }

        private void Update()
        {
            float now = Time.realtimeSinceStartup;
            foreach (PendingItem pending in _pendingItems.ToArray())
            {
                if (!pending.checking && now >= pending.nextCheckTime)
                {
                    StartCoroutine(Check(pending));
                }
            }
        }

        private IEnumerator Check(PendingItem pending)
        {
            pending.checking = true;
            pending.item.checkCount++;
            EventManager.ExecuteEvent<PurchaseBillingItem>(PurchaseBillingItem_CheckStartEvent, pending.item);

            int code = CHECK_NO_ANSWER;
            yield return StartCoroutine(CheckBillingItem(pending.item, (int answer) => { code = answer; }));

            pending.checking = false;
            EventManager.ExecuteEvent<PurchaseBillingItem, int>(PurchaseBillingItem_CheckEndEvent, pending.item, code);
            if (code == CHECK_NO_ANSWER)
            {
                pending.nextCheckTime = Time.realtimeSinceStartup + RECHECK_INTERVAL;
            }
            else
            {
                _pendingItems.Remove(pending);
                AddPurchaseResult(new PurchaseResult(code, pending.item.iapId));
            }
            if (pending.onChecked != null)
            {
                pending.onChecked(pending.item, code);
            }
        }

        /// <summary>
        /// Asks the billing server about the item and reports its code, or CHECK_NO_ANSWER.
        /// </summary>
        protected abstract IEnumerator CheckBillingItem(PurchaseBillingItem item, Action<int> done);
    }
}
