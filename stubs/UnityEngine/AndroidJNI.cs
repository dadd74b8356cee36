// Stand-in for Unity's engine: AndroidJavaObject / AndroidJavaClass. The host has no Java VM, so,
// as in a Unity player that is not on an Android device, making one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new UnityException("AndroidJavaObject " + className + ": no Java VM on this host (Android only)");
        }

        protected AndroidJavaObject() { }

        public void Call(string methodName, params object[] args) { throw NoJava(); }
        public T Call<T>(string methodName, params object[] args) { throw NoJava(); }
        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(); }
        public T GetStatic<T>(string fieldName) { throw NoJava(); }
        public void Dispose() { }

        private static UnityException NoJava() { return new UnityException("no Java VM on this host (Android only)"); }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
            throw new UnityException("AndroidJavaClass " + className + ": no Java VM on this host (Android only)");
        }
    }
}
