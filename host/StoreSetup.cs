using System.IO;
using System.Text.Json.Nodes;
using UnityEngine.Purchasing;

namespace Host
{
    /// <summary>
    /// The store's product list, as the store console holds it: each product of the game's IAP
    /// tables (IAP.conf, SRIAP.conf) at its listed price in US dollars.
    /// </summary>
    public static class StoreSetup
    {
        public static void Start(string configDir)
        {
            StandardPurchasingModule store = StandardPurchasingModule.Instance();
            foreach (string table in new[] { "IAP", "SRIAP" })
            {
                JsonObject rows = JsonNode.Parse(File.ReadAllText(Path.Combine(configDir, table + ".conf")))[table] as JsonObject;
                foreach (var row in rows)
                {
                    store.SetProductPrice((string)row.Value["GooglePlayIapId"], (decimal)row.Value["value"], "USD");
                }
            }
        }
    }
}
