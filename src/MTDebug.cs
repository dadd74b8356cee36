/// <summary>
/// The game's log: every line goes to UnityEngine.Debug.
/// </summary>
public static class MTDebug
{
    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogErrorFormat(string format, params object[] args)
    {
        UnityEngine.Debug.LogErrorFormat(format, args);
    }

    /// <summary>
    /// The line in the given colour, as the console's rich text shows it.
    /// </summary>
    public static void LogErrorFormat(UnityEngine.Color color, string format, params object[] args)
    {
        UnityEngine.Color32 c = color;
        UnityEngine.Debug.LogErrorFormat(string.Format("<color=#{0:X2}{1:X2}{2:X2}>{3}</color>", c.r, c.g, c.b, format), args);
    }
}
