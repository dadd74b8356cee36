/*
 * A persistent singleton that listens to Unity's log stream and reports errors and exceptions to
 * the crash tracker. A log is skipped when its message and trace both equal the previous report's,
 * and a log with an empty message or trace is ignored. ParseMessage first pulls a crash type and
 * the most useful class and method from the trace. In cheat mode the full text is also shown in
 * the error box, which is loaded from Resources when none exists.
 */
using UnityEngine;

/**
 * 性能辅助类
 */
public class UnityPerformanceHelper: MonoBehaviour
{
    /// <summary>
    /// The first instance survives scene loads; any later copy destroys its game object in Awake.
    /// </summary>
    private static UnityPerformanceHelper _unityPerformanceHelper = null;
    
    
    // Unity Project ID
    public string UPID;

    /// <summary>
    /// Only the last reported pair is kept, so a sequence A, B, A reports A twice.
    /// </summary>
    private string _lastLogCondition;
    private string _lastLogStackTrace;
    /// <summary>
    /// Delimiters that end the exception type at the start of the message, e.g.
    /// "NullReferenceException: ..." gives "NullReferenceException".
    /// </summary>
    private readonly char[] typeEndChars = new char[]{ ':', '\n', ' ' };
    /// <summary>
    /// Delimiters that end the method name within a trace frame.
    /// </summary>
    private readonly char[] methodEndChars = new char[]{ ' ', '\n', '(' };
    
    #region override
    private void Awake()
    {
        if (_unityPerformanceHelper != null && _unityPerformanceHelper != this)
        {
            Destroy(this.gameObject);
            return;
        }
        
        _unityPerformanceHelper = this;
        
        DontDestroyOnLoad(this.gameObject);
        
		Init();
    }
    
	void Init() {
	}

    void OnEnable()
    {
        // Subscribed only while enabled, matching the removal in OnDisable.
        Application.logMessageReceived += OnLogMessageReceived;
    }

    void OnDisable()
    {
        Application.logMessageReceived -= OnLogMessageReceived;
    }

    void OnLogMessageReceived(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Exception)
        {
            if (string.IsNullOrEmpty(condition) || string.IsNullOrEmpty(stackTrace))
            {
                return;
            }

            if (condition != _lastLogCondition || stackTrace != _lastLogStackTrace)
            {
                string crashType = null;
                string className = null;
                string methodName = null;
                ParseMessage(condition, stackTrace, type, out crashType, out className, out methodName);

                string exceptionString = condition + "\n" + stackTrace;

                Tracker.Instance.TrackCrashReport(crashType, className, methodName, exceptionString);

                if (QuabeRex.Singleton<GameManager>.Instance.IsCheat)
                {
                    if (ErrorBox.current == null)
                    {
                        GameObject errorBoxPrefab = Resources.Load<GameObject>("ErrorBox");
                        GameObject.Instantiate(errorBoxPrefab);
                    }

                    // Relies on the new box's Awake having set ErrorBox.current during
                    // Instantiate.
                    ErrorBox.current.Show(exceptionString);
                }

                // Stored after reporting, so an identical log right after this one is skipped.
                _lastLogCondition = condition;
                _lastLogStackTrace = stackTrace;
            }
        }
    }

    private void ParseMessage(string condition, string stackTrace, LogType type, out string crashType, out string className, out string methodName)
    {
        // These "null" strings remain for any part that cannot be parsed.
        crashType = "null";
        className = "null";
        methodName = "null";

        int typeEndIndex = -1;
        int methodEndIndex = -1;
        char classNameEndChar = '.';
        if (type == LogType.Error)
        {
            crashType = "Error";

            // Drops the LogError frame so that the first frame parsed is the caller.
            if (stackTrace.StartsWith("UnityEngine.Debug:LogError"))
            {
                typeEndIndex = stackTrace.IndexOf('\n') + 1;
                stackTrace = stackTrace.Substring(typeEndIndex);
            }

            // Error frames read like "Class:Method", so the class ends at the colon. Exception
            // frames keep '.', splitting at the last dot before the method.
            classNameEndChar = ':';
        }
        else if (type == LogType.Exception)
        {
            typeEndIndex = condition.IndexOfAny(typeEndChars);
            if (typeEndIndex != -1)
            {
                crashType = condition.Substring(0, typeEndIndex);
            }
            else
            {
                crashType = "Exception";
            }
        }

        int index = 0;

        while (index < stackTrace.Length)
        {
            methodEndIndex = stackTrace.IndexOfAny(methodEndChars, index);
            if (methodEndIndex != -1)
            {
                // The class ends at the last separator before the method end. Example: in "Foo:Bar
                // ()" the method ends at index 7 and the colon is at 3, giving "Foo" and "Bar".
                typeEndIndex = stackTrace.LastIndexOf(classNameEndChar, methodEndIndex);
                // A separator at or before the frame start means this frame has no class, and
                // parsing stops.
                if (typeEndIndex > index)
                {
                    string bufferName = stackTrace.Substring(index, typeEndIndex - index);
                    string bufferMethod = stackTrace.Substring(typeEndIndex + 1, methodEndIndex - typeEndIndex - 1);

                    // The first frame parsed becomes the fallback choice.
                    if (className == "null")
                    {
                        className = bufferName;
                        methodName = bufferMethod;
                    }

                    bool parseNextLine = true;

                    // A System frame, or any dotted class, moves the scan on to the next line, and
                    // a dotted class replaces the choice only while that choice is still a System
                    // one. A class without a dot is taken and ends the scan.
                    if (bufferName.StartsWith("System."))
                    {
                        parseNextLine = false;
                    }
                    else if (bufferName.IndexOf('.') != -1)
                    {
                        if (className.StartsWith("System."))
                        {
                            className = bufferName;
                            methodName = bufferMethod;
                        }

                        parseNextLine = false;
                    }
                    else
                    {
                        className = bufferName;
                        methodName = bufferMethod;
                    }

                    if (parseNextLine == false)
                    {
                        // When no newline remains, IndexOf gives -1, so index becomes 0 and the
                        // loop ends through the break below.
                        index = stackTrace.IndexOf('\n', index) + 1;
                        if (index > 0)
                        {
                            continue;
                        }
                    }
                }
            }

            // Reached when a frame has no delimiter or no class, or after a dotless class was
            // taken; the current choice stands.
            break;
        }
    }

    #endregion
} // End of class UnityPerformanceHelper
