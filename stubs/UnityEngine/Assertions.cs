// Stand-in for Unity's engine: UnityEngine.Assertions (failed assertions are logged, as in a Unity player build).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition) { if (!condition) Debug.LogError("Assertion failed. Value was False"); }
        public static void IsTrue(bool condition, string message) { if (!condition) Debug.LogError("Assertion failed. " + message); }
    }
}
