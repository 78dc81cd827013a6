// Part of the stand-in of the Unity engine: AndroidJavaObject and AndroidJavaClass. This desktop host has no Java VM:
// src reaches them only on the Android platform, and making one here fails as it would off Android.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new NotSupportedException("AndroidJavaObject " + className + ": there is no Java VM on this platform.");
        }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return default(T); }

        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

        public T GetStatic<T>(string fieldName) { return default(T); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
