/*
 * Cycles through a list of text keys taken from the current language config. The first TestBubbles
 * call collects the matching keys, and each call then advances a test index that is shown on a
 * label. Other code reads the active key through static accessors, which go through the instance
 * registered in Awake. An index of -1 means no test key is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TestSpeechBubble : MonoBehaviour
{
    public Text text;
    /// <summary>
    /// The last instance to run Awake. The static accessors read through it and report no test key
    /// while it is null.
    /// </summary>
    static TestSpeechBubble _curr;

    /// <summary>
    /// -1 marks testing as off; other values index testBubbles.
    /// </summary>
    int testBubbleIndex = -1;
    List<string> testBubbles = new List<string>();

    /// <summary>
    /// Keys in this set are included by TestBubbles, even though other keys starting with
    /// "sb.default" are left out.
    /// </summary>
    HashSet<string> testDefaultBubbles= new HashSet<string>() {
        "sb.default.1_1_1",
        "sb.default.1_1_2",
        "sb.default.1_1_3",
        "sb.default.1_1_4",
        "sb.default.1_1_5",
        "sb.default.1_1_6",
        "sb.default.1_6_1",
        "sb.default.1_6_2",
        "sb.default.1_6_3",
        "sb.default.1_6_4",
        "sb.default.1_6_5",
        "sb.default.1_7_1",
        "sb.default.1_7_2",
        "sb.default.1_7_3",
        "sb.default.1_7_4",
        "sb.default.1_7_5",
        "sb.default.1_8_1",
        "sb.default.1_8_2",
        "sb.default.1_8_3",
        "sb.default.1_8_4",
        "sb.default.1_8_5",
        "sb.default.1_9_1",
        "sb.default.1_9_2",
        "sb.default.1_9_3",
        "sb.default.1_9_4",
        "sb.default.1_9_5",
        "sb.default.1_9_6",
        "sb.default.1_10_1",
        "sb.default.1_10_2",
        "sb.default.1_10_3",
        "sb.default.1_10_4",
        "sb.default.1_10_5",
        "sb.default.1_11_1",
        "sb.default.1_11_2",
        "sb.default.1_11_3",
        "sb.default.1_11_4",
        "sb.default.1_11_5",
        "sb.default.1_12_1",
        "sb.default.1_12_2",
        "sb.default.1_12_3",
        "sb.default.1_12_4",
        "sb.default.1_12_5",
        "sb.default.1_17_1",
        "sb.default.1_17_2",
        "sb.default.1_17_3",
        "sb.default.1_17_4",
        "sb.default.1_17_5",
        "sb.default.1_18_1",
        "sb.default.1_18_2",
        "sb.default.1_18_3",
        "sb.default.1_18_4",
        "sb.default.1_18_5",
        "sb.default.1_19_1",
        "sb.default.1_19_2",
        "sb.default.1_19_3",
        "sb.default.1_20_1",
        "sb.default.1_20_2",
        "sb.default.1_21_1",
        "sb.default.1_21_2",
        "sb.default.1_21_3",
        "sb.default.1_21_4",
        "sb.default.1_21_5",
        "sb.default.2_1_1",
        "sb.default.2_1_2",
        "sb.default.2_1_3",
        "sb.default.2_3_1",
        "sb.default.2_3_2",
        "sb.default.2_3_3",
        "sb.default.2_3_4",
        "sb.default.2_3_5",
        "sb.default.2_4_1",
        "sb.default.2_4_2",
        "sb.default.2_4_3",
        "sb.default.2_4_4",
        "sb.default.2_4_5",
        "sb.default.2_9_1",
        "sb.default.2_9_2",
        "sb.default.2_9_3",
        "sb.default.2_9_4",
        "sb.default.2_9_5",
        "sb.default.2_9_6",
        "sb.default.2_10_1",
        "sb.default.2_10_2",
        "sb.default.2_10_3",
        "sb.default.2_10_4",
        "sb.default.2_11_1",
        "sb.default.2_11_2",
        "sb.default.2_11_3",
        "sb.default.2_11_4",
        "sb.default.2_11_5",
        "sb.default.2_12_1",
        "sb.default.2_12_2",
        "sb.default.2_12_3",
        "sb.default.2_12_4",
        "sb.default.2_12_5",
        "sb.default.2_12_6",
        "sb.default.2_12_7",
        "sb.default.2_12_8",
        "sb.default.2_13_1",
        "sb.default.2_13_2",
        "sb.default.2_13_3",
        "sb.default.2_13_4",
        "sb.default.2_13_5",
        "sb.default.2_13_6",
        "sb.default.2_13_7",
        "sb.default.2_13_8",
        "sb.default.2_14_1",
        "sb.default.2_14_2",
        "sb.default.2_14_3",
        "sb.default.2_14_4",
        "sb.default.2_14_5",
        "sb.default.2_15_1",
        "sb.default.2_15_2",
        "sb.default.2_15_3",
        "sb.default.2_15_4",
        "sb.default.2_15_5",
        "sb.default.2_16_1",
        "sb.default.2_16_2",
        "sb.default.2_16_3",
        "sb.default.2_16_4",
        "sb.default.2_16_5",
        "sb.default.2_17_1",
        "sb.default.2_17_2",
        "sb.default.2_17_3",
        "sb.default.2_17_4",
        "sb.default.2_17_5",
        "sb.default.2_18_1",
        "sb.default.2_18_2",
        "sb.default.2_18_3",
        "sb.default.2_18_4",
        "sb.default.2_18_5",
        "sb.default.2_19_1",
        "sb.default.2_19_2",
        "sb.default.2_19_3",
        "sb.default.2_19_4",
        "sb.default.2_19_5",
        "sb.default.2_19_6",
        "sb.default.2_20_1",
        "sb.default.2_20_2",
        "sb.default.2_20_3",
        "sb.default.2_20_4",
        "sb.default.2_20_5",
        "sb.default.2_21_1",
        "sb.default.2_21_2",
        "sb.default.2_21_3",
        "sb.default.2_21_4",
        "sb.default.2_21_5",
        "sb.default.2_22_1",
        "sb.default.2_22_2",
        "sb.default.2_22_3",
        "sb.default.2_22_4",
        "sb.default.2_23_1",
        "sb.default.2_23_2",
        "sb.default.2_23_3",
        "sb.default.2_23_4",
        "sb.default.2_23_5",
        "sb.default.2_24_1",
        "sb.default.2_24_2",
        "sb.default.2_24_3",
        "sb.default.2_24_4",
        "sb.default.2_24_5",
        "sb.default.1_2_1",
        "sb.default.1_2_2",
        "sb.default.1_2_3",
        "sb.default.1_2_4",
        "sb.default.1_2_5",
        "sb.default.1_2_6",
        "sb.default.1_3_1",
        "sb.default.1_3_2",
        "sb.default.1_3_3",
        "sb.default.1_3_4",
        "sb.default.1_3_5",
        "sb.default.1_4_1",
        "sb.default.1_4_2",
        "sb.default.1_4_3",
        "sb.default.1_4_4",
        "sb.default.1_4_5",
        "sb.default.1_4_6",
        "sb.default.1_5_1",
        "sb.default.1_5_2",
        "sb.default.1_5_3",
        "sb.default.1_5_4",
        "sb.default.1_5_5",
        "sb.default.2_5_1",
        "sb.default.2_5_2",
        "sb.default.2_5_3"
    };

    public static TestSpeechBubble Curr
    {
        get
        {
            return _curr;
        }
    }

    public static bool IsTestBubbleKey()
    {
        // A test key exists only when an instance has registered and its index is not -1.
        return _curr != null && _curr.testBubbleIndex > -1;
    }

    public static string TestBubbleKey()
    {
        if (!IsTestBubbleKey())
        {
            // Callers get String.Empty instead of a key while testing is off.
            return String.Empty;
        }
        return _curr.testBubbles[_curr.testBubbleIndex];
    }

    public void SetTestIndex(int value)
    {
        testBubbleIndex = value;
        // Running past the end turns testing off instead of wrapping to 0; the next TestBubbles
        // call then restarts at 0. With three keys, successive calls give 0, 1, 2, -1, 0.
        if (testBubbleIndex >= testBubbles.Count)
        {
            testBubbleIndex = -1;
        }
        // The label shows the raw index, so the off state reads as -1, for example "Bubble:-1/3".
        text.text = string.Format("Bubble:{0}/{1}", testBubbleIndex, testBubbles.Count);
    }

    public void TestBubbles()
    {
        // The key list is built only once, so keys added to the language config later are not
        // picked up.
        if (testBubbles.Count == 0)
        {
            Dictionary<string, QuabeRex.Utils.MTJSONObject> dict = LangConfig.Current.LangKeys;
            foreach (var kv in dict)
            {
                // && binds tighter than ||, so a key is taken if it is in the default set, or
                // starts with "P_", or starts with "sb." while either not starting with
                // "sb.default" or the default set is empty. So "sb.default.1_1_1" is taken through
                // the set, and other "sb.default" keys are skipped while the set has entries.
                if (testDefaultBubbles.Contains(kv.Key) || kv.Key.StartsWith("P_") || kv.Key.StartsWith("sb.") && (!kv.Key.StartsWith("sb.default") || testDefaultBubbles.Count == 0))
                {
                    // Keys follow the dictionary's enumeration order, which fixes the stepping
                    // order.
                    testBubbles.Add(kv.Key);
                }
            }
        }
        if (testBubbleIndex < 0)
        {
            // From the off state, the next call selects the first key.
            SetTestIndex(0);
        }
        else
        {
            SetTestIndex(testBubbleIndex + 1);
        }
    }

    void Awake()
    {
        _curr = this;
        // -1 is below any list count, so this only sets testing to off and writes the label, which
        // reads "Bubble:-1/0" before any keys are collected.
        SetTestIndex(-1);
    }
}
