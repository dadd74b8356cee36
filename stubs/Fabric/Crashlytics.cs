// Stand-in for the Fabric Crashlytics SDK (Fabric.Crashlytics). No crash is made and nothing is
// reported: every call is recorded in RecordedCalls and logged.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        /// <summary>Every call made to the SDK, in order.</summary>
        public static readonly List<string> RecordedCalls = new List<string>();

        static Crashlytics()
        {
            EngineHost.Initializing += RecordedCalls.Clear;
        }

        /// <summary>Would raise a C# exception for Crashlytics to report as non-fatal.</summary>
        public static void ThrowNonFatal()
        {
            RecordedCalls.Add("ThrowNonFatal");
            Debug.Log("[Crashlytics] ThrowNonFatal recorded.");
        }

        /// <summary>Would crash the app natively for Crashlytics to report.</summary>
        public static void Crash()
        {
            RecordedCalls.Add("Crash");
            Debug.Log("[Crashlytics] Crash recorded.");
        }
    }
}
