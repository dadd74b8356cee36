// Stand-in for the Helpshift SDK (namespace Helpshift): the support SDK's entry point. No support
// screen opens and nothing is sent: every call is recorded in RecordedCalls, one line each (the
// method name and its arguments).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Helpshift
{
    /// <summary>
    /// Each method only appends one formatted line to RecordedCalls, so unlike the SDK, nothing is
    /// installed, no support screen opens and no user data or metadata is stored.
    /// </summary>
    public class HelpshiftSdk
    {
        /// <summary>Every call made to the SDK, in order.</summary>
        public static readonly List<string> RecordedCalls = new List<string>();

        private static HelpshiftSdk s_Instance;

        static HelpshiftSdk()
        {
            UnityEngine.EngineHost.Initializing += Reset;
        }

        // A new engine session starts with a new SDK instance.
        private static void Reset()
        {
            RecordedCalls.Clear();
            s_Instance = null;
        }

        private HelpshiftSdk()
        {
        }

        public static HelpshiftSdk getInstance()
        {
            if (s_Instance == null)
            {
                s_Instance = new HelpshiftSdk();
            }
            return s_Instance;
        }

        public void install(string apiKey, string domainName, string appId, Dictionary<string, object> config)
        {
            Record("install", apiKey, domainName, appId, config);
        }

        public void registerDelegates()
        {
            Record("registerDelegates");
        }

        /// <summary>
        /// No count is ever delivered here, whereas the SDK answers this request through the
        /// delegates hooked up by registerDelegates.
        /// </summary>
        public void requestUnreadMessagesCount(bool isAsync)
        {
            Record("requestUnreadMessagesCount", isAsync);
        }

        public void onApplicationQuit()
        {
            Record("onApplicationQuit");
        }

        public void setSDKLanguage(string locale)
        {
            Record("setSDKLanguage", locale);
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            Record("showFAQs", configMap);
        }

        public void showSingleFAQ(string questionPublishId, Dictionary<string, object> configMap)
        {
            Record("showSingleFAQ", questionPublishId, configMap);
        }

        public void showFAQSection(string sectionPublishId, Dictionary<string, object> configMap)
        {
            Record("showFAQSection", sectionPublishId, configMap);
        }

        public void showConversation(Dictionary<string, object> configMap)
        {
            Record("showConversation", configMap);
        }

        public void setNameAndEmail(string userName, string email)
        {
            Record("setNameAndEmail", userName, email);
        }

        public void setUserIdentifier(string identifier)
        {
            Record("setUserIdentifier", identifier);
        }

        public void updateMetaData(Dictionary<string, object> metaData)
        {
            Record("updateMetaData", metaData);
        }

        private static void Record(string method, params object[] args)
        {
            RecordedCalls.Add(args.Length == 0 ? method : method + " " + string.Join(" ", args.Select(Format)));
        }

        // Maps as {key=value, ...} and arrays as [a, b], so a recorded line shows what was passed.
        private static string Format(object value)
        {
            if (value == null)
            {
                return "null";
            }
            IDictionary map = value as IDictionary;
            if (map != null)
            {
                List<string> pairs = new List<string>();
                foreach (DictionaryEntry entry in map)
                {
                    pairs.Add(entry.Key + "=" + Format(entry.Value));
                }
                return "{" + string.Join(", ", pairs) + "}";
            }
            if (value is IEnumerable && !(value is string))
            {
                return "[" + string.Join(", ", ((IEnumerable)value).Cast<object>().Select(Format)) + "]";
            }
            return value.ToString();
        }
    }
}
