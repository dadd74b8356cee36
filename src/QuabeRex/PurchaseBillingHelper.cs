/*
 * Checks a store purchase with the billing server. CheckBillingItem posts the app id, item id,
 * transaction id and receipt as JSON to baseUrl + "/check" with a sign header. It then reads the
 * reply's "code" and passes it to done. A network error, an unparsable reply or a reply without a
 * code all give CHECK_NO_ANSWER.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace QuabeRex
{
    /// <summary>
    /// The billing check against the game's billing server: the purchase's receipt is posted, signed,
    /// to baseUrl/check and the server answers with the purchase's code.
    /// </summary>
    public class PurchaseBillingHelper : MTPurchaseBillingHelper
    {
        public static PurchaseBillingHelper Instance
        {
            // This is null when the current helper is of another type.
            get { return Current as PurchaseBillingHelper; }
        }

        public string appId;
        public string signKey;
        public string baseUrl;

        protected override IEnumerator CheckBillingItem(PurchaseBillingItem item, Action<int> done)
        {
            MTJSONObject body = MTJSONObject.CreateDict();
            body.Add("appId", appId);
            body.Add("iapId", item.iapId);
            body.Add("transactionId", item.transactionId);
            body.Add("receipt", item.receipt);
            string jsonStr = body.ToString();
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["Content-Type"] = "application/json";
            // The sign is the MD5 of the exact JSON text plus signKey, and those same text bytes
            // are sent, so the server can recompute it.
            headers["sign"] = MTSecurity.Md5Sum(jsonStr + signKey);

            int code = CHECK_NO_ANSWER;
            using (WWW www = new WWW(baseUrl + "/check", FileUtil.utf8NoBOM.GetBytes(jsonStr), headers))
            {
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    MTJSONObject res = StringUtil.DeserializeFromStringToMTJson(www.text);
                    if (res != null)
                    {
                        code = res.GetInt("code", CHECK_NO_ANSWER);
                    }
                }
            }
            // done is called once, after the request is disposed, whatever the outcome.
            done(code);
        }
    }
}
