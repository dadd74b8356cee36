// Stand-in for Unity's engine: UnityEngine.Assertions (a script imports the namespace and calls nothing in it).
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
